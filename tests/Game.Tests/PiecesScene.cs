using System;
using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The arena scene (ArenaMode_TestScene) as a new game on episode 1 enters it, with the level pieces
// beside its fight (LevelPieces), for the pieces' tests. Unless the fight is wanted, a level script of
// the test's holds it (its enemies' AI off), so only the pieces act on Shuyan. The test puts her where
// a walk takes her; the camera follows her, looking at her feet, where a tap at the screen centre lands.
public sealed class PiecesScene
{
    readonly TestGame game;
    public readonly GameObject Shuyan;
    public readonly Animator ShuyanAnimator;
    public readonly Slider ShuyanHealth;

    public PiecesScene(TestGame game, bool fight = false)
    {
        this.game = game;
        game.Host.Execute("click Ep1PlayButton");
        game.Host.Execute("wait 0.5");
        game.Host.Execute("click ContinueButton");
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != Arena.Name; i++) game.Host.Frame();
        Shuyan = Arena.Current.Shuyan;
        ShuyanAnimator = Shuyan.GetComponent<Animator>();
        ShuyanHealth = GameObject.Find("ShuyanHealthBar").GetComponent<Slider>();
        if (!fight)
            new GameObject("Truce").AddComponent<PlayMakerFSM>().Fsm
                .AddState("Truce", new ToggleEnemyArenaAI { enemies = Arena.Current.Enemies.ToArray() });
        game.Host.Execute("wait 0.1");
    }

    public static T Piece<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    // Shuyan stands there facing north; the camera catches up with her.
    public void Stand(Vector3 at)
    {
        Shuyan.transform.position = at;
        Shuyan.transform.rotation = Quaternion.identity;
        game.Host.Execute("wait 1");
    }

    // She stands on the piece's south side, the player taps (on it), and her interaction or blow plays.
    public void Use(Component piece)
    {
        Stand(piece.transform.position + new Vector3(0, 0, -0.4f));
        Tap();
        game.Host.Execute("wait 1.2");
    }

    // The arena input chosen in the pause menu's options: the joystick (unlocked the first time, to
    // move freely), or the tap.
    bool unlocked;
    public void Joystick()
    {
        if (unlocked) Options("click JoystickInputToggle");
        else Options("click JoystickInputToggle", "click LockJoystickToggle");
        unlocked = true;
    }

    public void TapInput() { Options("click TapInputToggle"); }

    void Options(params string[] clicks)
    {
        game.Host.Execute("click PauseButton");
        game.Host.Execute("click OptionsButton");
        foreach (var click in clicks) game.Host.Execute(click);
        game.Host.Execute("click CloseButton");
        game.Host.Execute("click ResumeButton");
    }

    // The joystick pressed, then (past the moment when a flick would roll her) pushed (dx, dy) px and
    // held for that long: she runs that way (100 px: full speed, about 4 m a second).
    public void Walk(int dx, int dy, float seconds)
    {
        game.Host.Execute("press FreeJoystick");
        game.Host.Execute("wait 0.2");
        game.Host.Execute(FormattableString.Invariant($"drag FreeJoystick {dx} {dy}"));
        game.Host.Wait(seconds);
        game.Host.Execute("release FreeJoystick");
    }

    public void Tap()
    {
        game.Host.Execute("press TapInput");
        game.Host.Execute("release TapInput");
    }
}
