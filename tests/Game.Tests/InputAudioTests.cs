using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Events;
using GameStart;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Input variants (virtual joystick, keyboard, the input options), music and sound effects at the
// options' volumes, and the level scripts' combat dialog, story decisions and facial expressions.
// Arena cases run on CombatScene; level scripts run in the story scene the build lists, entered
// from the booted menu as ShuyanSceneManager enters a level.
public class InputAudioTests
{
    const string Story = "NAR_EP01_SEQ07c";

    static GameObject Node(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    // A level of the story entered as ShuyanSceneManager enters one: GameManager, what build adds,
    // and the level script.
    static void Level(TestGame game, string name, Action<Fsm> script, Action build = null)
    {
        EngineHost.RegisterScene(name, () =>
        {
            new GameObject("GameManager").AddComponent<GameManager>().buildConfig = ShuyanSceneManager.Instance.buildConfig;
            build?.Invoke();
            script(new GameObject("LevelScript").AddComponent<PlayMakerFSM>().Fsm);
        });
        ShuyanSceneManager.Instance.LoadCustomScene(name);
        game.Host.Wait(0.05f);
    }

    static string ActiveState => Object.FindObjectOfType<PlayMakerFSM>().ActiveStateName;
    static FsmEvent E(string name) => new FsmEvent(name);

    // ---- Input ----

    [Fact]
    public void DraggingTheFreeJoystickRunsShuyanThatWayAsFastAsItIsFar()
    {
        using var game = new TestGame(boot: false);
        PlayerPrefs.SetInt("TapInputEnabled", 0);
        PlayerPrefs.SetInt("LockJoystickToggle", 0);
        var scene = CombatScene.Load(game, 4f);
        Assert.Null(Host.FindActive("LockedJoystick"));
        game.Host.Execute("press FreeJoystick");
        game.Host.Execute("drag FreeJoystick 31.64 0");   // half the radius (100 * (1080 / 768) * 0.45 px), to the right
        game.Host.Execute("wait 0.3");                    // past the roll window: a run
        Assert.InRange(scene.ShuyanAnimator.GetFloat("SpeedZ"), 2.05f, 2.15f);
        Assert.Equal(90f, scene.Shuyan.transform.eulerAngles.y, 1);
        game.Host.Execute("release FreeJoystick");
        Assert.Equal(0f, scene.ShuyanAnimator.GetFloat("SpeedZ"));
    }

    // Held past a tap's length the block button greets the way Shuyan faces, with no enemy about;
    // letting go still ends the block its press began.
    [Fact]
    public void ReleasingAHeldBlockButtonEndsTheBlock()
    {
        using var game = new TestGame(boot: false);
        PlayerPrefs.SetInt("TapInputEnabled", 0);
        var scene = CombatScene.Load(game, 4f, s => s.Enemy.SetActive(false));
        scene.Shuyan.transform.rotation = Quaternion.Euler(0, 90, 0);
        game.Host.Execute("press BlockButton");
        game.Host.Execute("wait 0.3");   // past the 0.2 s hold
        Assert.True(scene.ShuyanAnimator.GetBool("Block"));
        Assert.Equal(90f, scene.Shuyan.transform.eulerAngles.y, 1);
        game.Host.Execute("release BlockButton");
        Assert.False(scene.ShuyanAnimator.GetBool("Block"));
    }

    // Joystick on, stick locked in place and hidden: only the locked stick is there, shown while
    // pressed and faded back on release.
    [Fact]
    public void TheArenaShowsTheInputTheOptionsChose()
    {
        using var game = new TestGame(boot: false);
        PlayerPrefs.SetInt("TapInputEnabled", 0);
        PlayerPrefs.SetInt("HideJoystickToggle", 1);
        CombatScene.Load(game, 4f);
        Assert.Null(Host.FindActive("TapInput"));
        Assert.Null(Host.FindActive("FreeJoystick"));
        var stick = Host.FindActive("LockedJoystick").GetComponentInChildren<CanvasGroup>();
        game.Host.Execute("press LockedJoystick");
        game.Host.Execute("wait 1");
        Assert.Equal(1f, stick.alpha);
        game.Host.Execute("release LockedJoystick");
        game.Host.Execute("wait 1");
        Assert.Equal(0.3f, stick.alpha);
    }

    // Config.ini beside the data folder rebinds the magic key to E (a key named twice, as a hand
    // edit may leave it, takes its last line); a key that is no letter goes back to its default.
    // The key then uses the focus bar as its button does.
    [Fact]
    public void TheKeysConfigFileNamesWorkTheFocusBar()
    {
        using var game = new TestGame(boot: false);
        string dataPath = Application.dataPath, config = Path.Combine(Application.persistentDataPath, "Config.ini");
        File.WriteAllText(config, "ActivateMagic=w\nActivateMagic=e\nActivateMeter=5\n");
        Application.dataPath = game.SaveFolder + "/Game_Data";
        int magic = 0;
        EventManager.EventListenerDelegate<MagicPressedEvent> onMagic = e => magic++;
        EventManager.Instance.AddListener(onMagic);
        try
        {
            GameObject glow = null;
            var scene = CombatScene.Load(game, 4f, s =>
            {
                var shuyan = s.Shuyan.GetComponent<Shuyan>();
                shuyan.FocusGain = shuyan.InnerHealingPowerEnabled = true;
                glow = Arena.Current.FocusUi.FocusBar.FocusMeterGlow;
            });
            scene.Shuyan.GetComponent<Shuyan>().AddToFocus(100);
            game.Host.Frame();
            Assert.True(glow.activeSelf);
            game.Host.Execute("key W");
            Assert.Equal(0, magic);
            game.Host.Execute("key E");
            Assert.Equal((1, false), (magic, glow.activeSelf));
            Assert.Contains("ActivateMeter=Q", File.ReadAllText(config));
        }
        finally
        {
            Application.dataPath = dataPath;
            EventManager.Instance.RemoveListener(onMagic);
        }
    }

    // ---- Music and sound ----

    static AudioSource Playing(AudioSource[] sources, string clip) =>
        Array.Find(sources, s => s.clip != null && s.clip.name == clip && s.isPlaying);

    // Music at half in the options; a level whose audio system starts rain ambience and whose script
    // plays a calm track, then after 1.5 s the fight track, each with a 1 s fade.
    static MusicManager MusicLevel(TestGame game)
    {
        game.Host.Execute("click OptionsButton");
        Host.FindActive("MusicSlider").GetComponent<Slider>().value = 0.5f;   // a drag
        game.Host.Execute("click CloseButton");
        Level(game, Story, fsm =>
        {
            fsm.AddState("Calm", new ChangeMusic { music = new AudioClip { name = "Calm" }, volume = 1, fadeTime = 1 },
                new WaitForTick { Ticks = 90, eventToTrigger = E("FIGHT") }).AddTransition("FIGHT", "Fight");
            fsm.AddState("Fight", new ChangeMusic { music = new AudioClip { name = "Fight" }, volume = 1, fadeTime = 1 });
        }, () => new GameObject("LevelAudio").AddComponent<LevelAudioSystem>().levelAudioParameters = new[]
        {
            new AudioParameters { audioClip = new AudioClip { name = "Rain" }, audioCategory = MusicManager.MusicCategory.Ambience, audioVolume = 0.6f, fadeTime = 0 },
        });
        return MusicManager.Instance;
    }

    [Fact]
    public void LevelMusicCrossFadesAtTheOptionsVolumeAndItsAmbienceEndsWithIt()
    {
        using var game = new TestGame();
        var music = MusicManager.Instance;
        AudioSource[] background = music.backgroundAudioSources, ambience = music.ambienceAudioSources;
        Assert.Equal(0.8f, Playing(background, "SplashMusic").volume);
        MusicLevel(game);
        Assert.Equal(0.3f, Playing(ambience, "Rain").volume, 3);
        game.Host.Wait(1.2f);
        Assert.Equal((0.5f, 0f), (Playing(background, "Calm").volume, Playing(background, "SplashMusic").volume));
        game.Host.Wait(1.5f);
        Assert.Equal((0.5f, 0f), (Playing(background, "Fight").volume, Playing(background, "Calm").volume));

        EngineHost.RegisterScene("NextLevel", () => { });
        ShuyanSceneManager.Instance.LoadCustomScene("NextLevel");
        game.Host.Wait(1f);
        Assert.InRange(Playing(ambience, "Rain").volume, 0.05f, 0.25f);
        game.Host.Wait(1.1f);
        Assert.Equal(0f, Playing(ambience, "Rain").volume);
    }

    // A volume set at once while the calm track still fades in holds: the fade stops there.
    [Fact]
    public void AVolumeSetAtOnceStopsTheRunningFade()
    {
        using var game = new TestGame();
        var music = MusicLevel(game);
        game.Host.Wait(0.3f);
        music.ChangeVolume(MusicManager.MusicCategory.Background, 0.4f, 0);
        game.Host.Wait(0.9f);
        Assert.Equal(0.2f, Playing(music.backgroundAudioSources, "Calm").volume, 3);
    }

    static AudioSource[] Channels => AudioManager.Instance.GetComponentsInChildren<AudioSource>();   // loop, then 5 one-shot

    // Effects at half in the options: Shuyan's blow makes the enemy cry out (LightPain_Male1), on
    // the first free channel at that volume; an effect source scales its own volume by it.
    [Fact]
    public void EffectsPlayByTypeAtTheOptionsVolume()
    {
        using var game = new TestGame(boot: false);
        PlayerPrefs.SetFloat("SfxVolume", 0.5f);
        AudioSource hum = null;
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            AudioManager.Instance.sfx.Add(new SoundClip { Type = SfxType.LightPain_Male1, Clips = new[] { new AudioClip() } });
            hum = s.Enemy.AddComponent<AudioSource>();
            s.Enemy.AddComponent<SFXAudioSource>().myVolume = 0.6f;
        });
        Assert.Equal(1f, Channels[1].volume);
        scene.ShuyanStrikes(25);
        Assert.Equal(0.5f, Channels[1].volume);
        Assert.Equal(0.3f, hum.volume);
    }

    // ---- Combat dialog, decisions, faces ----

    static UNarrativeViewer.DialogGroup Group(string name, Transform parent)
    {
        var box = Node(name, parent);
        box.SetActive(false);
        return new UNarrativeViewer.DialogGroup { DialogTextGroup = box.AddComponent<CanvasGroup>(), DialogText = Node("Text", box.transform).AddComponent<Text>() };
    }

    // The HUD's dialog UI: two speech bubbles, a think bubble and the narration box, all hidden.
    static void DialogUI()
    {
        var ui = Node("CombatDialogUI", null).AddComponent<CombatDialogUI>();
        ui.DialogGroups = new[] { Group("Speech0", ui.transform), Group("Speech1", ui.transform) };
        ui.ThinkGroups = new[] { Group("Think0", ui.transform) };
        ui.NarrativeBox = Group("NarrativeBox", ui.transform);
    }

    static string Shown(string name) => Host.FindActive(name)?.GetComponentInChildren<Text>().text;

    // The speech line is looked up as <state>_ShowDialogDialog in the level's table (here, the
    // translation shipped for this level).
    [Fact]
    public void CombatDialogShowsTheLocalizedLineThenTheThoughtAndTheNarration()
    {
        using var game = new TestGame();
        string tables = Path.Combine(game.SaveFolder, "StreamingAssets");
        Directory.CreateDirectory(Path.Combine(tables, "Localization", "en"));
        File.WriteAllText(Path.Combine(tables, "Localization", "en", Story + ".txt"), "Taunt_ShowDialogDialog:=Not you again.\n");
        Application.streamingAssetsPath = tables;
        Level(game, Story, fsm =>
        {
            fsm.AddState("Enter", new WaitForTick { Ticks = 5, eventToTrigger = E("GO") }).AddTransition("GO", "Taunt");
            fsm.AddState("Taunt", new ShowDialogDialog { DialogText = "You again?", Duration = 1 }).AddTransition("FINISHED", "Think");
            fsm.AddState("Think", new ShowThinkBubble { ThinkText = "Stay calm.", Duration = 1, Position = new Vector2(10, 20) },
                new ShowNarrationBox { BoxText = "The fight begins.", Duration = 2 }).AddTransition("FINISHED", "Fight");
            fsm.AddState("Fight");
        }, DialogUI);
        game.Host.Wait(0.5f);
        Assert.Equal(("Taunt", "Not you again."), (ActiveState, Shown("Speech0")));
        game.Host.Wait(1f);
        Assert.Equal((null, "Stay calm.", "The fight begins."), (Shown("Speech0"), Shown("Think0"), Shown("NarrativeBox")));
        Assert.Equal(new Vector3(10, 20, 0), Host.FindActive("Think0").transform.localPosition);
        game.Host.Wait(1.2f);
        Assert.Equal((null, "The fight begins."), (Shown("Think0"), Shown("NarrativeBox")));
        game.Host.Wait(1f);
        Assert.Equal(("Fight", null), (ActiveState, Shown("NarrativeBox")));
    }

    // A choice the episode 1 story scene's script saves (Spared = 1) is met there; in an episode 2
    // level it is found only when the script looks in any episode.
    [Fact]
    public void AStoryDecisionSavedIsReadBackByLevelScripts()
    {
        using var game = new TestGame();
        Level(game, Story, fsm =>
        {
            fsm.AddState("Choose", new SaveNarrativeKey { narrativeKey = "Spared", narrativeValue = 1 }).AddTransition("FINISHED", "Check");
            fsm.AddState("Check", new LoadNarrativeKey { narrativeKey = "Spared", narrativeValueToCheck = 1, decisionMetEvent = E("MET"), decisionNotMetEvent = E("NOT") })
                .AddTransition("MET", "Spared").AddTransition("NOT", "Killed");
            fsm.AddState("Spared");
            fsm.AddState("Killed");
        });
        Assert.Equal("Spared", ActiveState);
        Assert.Equal("1", ShuyanSceneManager.Instance.PlayerData.GetDecision("Spared", 1));

        var episode2 = new ShuyanSceneManager.EpisodeEntry();
        episode2.scenes.Add(new ShuyanSceneManager.SceneEntry { sceneName = "NAR_EP02_SEQ01" });
        ShuyanSceneManager.Instance.episodes.Add(episode2);
        Level(game, "NAR_EP02_SEQ01", fsm =>
        {
            fsm.AddState("Any", new LoadNarrativeKey { narrativeKey = "Spared", narrativeValueToCheck = 1, AnyEpisode = true, decisionMetEvent = E("MET"), decisionNotMetEvent = E("NOT") })
                .AddTransition("MET", "ThisEpisode");
            fsm.AddState("ThisEpisode", new LoadNarrativeKey { narrativeKey = "Spared", narrativeValueToCheck = 1, decisionMetEvent = E("MET"), decisionNotMetEvent = E("NOT") })
                .AddTransition("NOT", "NotThisEpisode");
            fsm.AddState("NotThisEpisode");
        });
        Assert.Equal("NotThisEpisode", ActiveState);
    }

    // What the face's renderer holds for a blend shape (the stand-in has no getter for it).
    static float Weight(GameObject face, int shape)
    {
        var weights = (Dictionary<int, float>)typeof(SkinnedMeshRenderer).GetField("blendShapeWeights", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(face.GetComponentInChildren<SkinnedMeshRenderer>());
        return weights.TryGetValue(shape, out float w) ? w : 0f;
    }

    // Pain (shape 0) flashes with a blow and rests at half the health lost; the script's anger
    // (shape 1) blends in over 0.7 s, holds its 1 s and blends out.
    [Fact]
    public void FacesShowPainFromBlowsAndTheExpressionsScriptsSet()
    {
        using var game = new TestGame(boot: false);
        var scene = CombatScene.Load(game, 1.2f, s =>
        {
            var face = s.Enemy.AddComponent<FacialController>();
            new GameObject("Taunts").AddComponent<PlayMakerFSM>().Fsm.AddState("Angry", new SetFacialExpression
            {
                AffectType = SetFacialExpression.eCharacter.CUSTOM, character = face, expression = SetFacialExpression.eExpression.ANGER,
                expressionTime = 1, expressionIntensity = 80,
            });
        });
        scene.Tap();
        game.Host.Wait(0.45f);   // her light blow (10) lands at 0.25 s
        Assert.Equal(60f, Weight(scene.Enemy, 0));
        game.Host.Wait(0.6f);
        Assert.Equal((5f, 80f), (Weight(scene.Enemy, 0), Weight(scene.Enemy, 1)));
        game.Host.Wait(1.7f);
        Assert.Equal((5f, 0f), (Weight(scene.Enemy, 0), Weight(scene.Enemy, 1)));
    }

    // ---- Faults in the rules these rest on ----

    // A flick past 70% of the radius within 0.165 s rolls her the way it went, here left; a stick
    // the options hide is faded from the start, not only after its first touch.
    [Fact]
    public void TheJoystickRollsTheWayItIsFlickedAndStartsHiddenWhenHidden()
    {
        using var game = new TestGame(boot: false);
        PlayerPrefs.SetInt("TapInputEnabled", 0);
        PlayerPrefs.SetInt("LockJoystickToggle", 0);
        PlayerPrefs.SetInt("HideJoystickToggle", 1);
        var scene = CombatScene.Load(game, 4f);
        game.Host.Execute("wait 1");
        Assert.Equal(0.3f, Host.FindActive("FreeJoystick").GetComponentInChildren<CanvasGroup>().alpha);
        game.Host.Execute("press FreeJoystick");
        game.Host.Execute("drag FreeJoystick -120 0");
        Assert.True(TestGame.InState(scene.ShuyanAnimator, "CombatRoll"));
        Assert.Equal(270f, scene.Shuyan.transform.eulerAngles.y, 1);
    }

    // The calm track, at half volume, fades out as the fight track fades in: frame by frame each
    // moves steadily (0.5 / 60 a step, one or two steps a frame) and neither leaves 0..0.5.
    [Fact]
    public void AMusicCrossFadeMovesSteadilyBetweenItsLevels()
    {
        using var game = new TestGame();
        var music = MusicLevel(game);
        game.Host.Wait(1.45f);
        var calm = Playing(music.backgroundAudioSources, "Calm");
        var fight = Array.Find(music.backgroundAudioSources, s => s != calm);
        float calmBefore = calm.volume, fightBefore = 0f;
        for (int i = 0; i < 80; i++)
        {
            game.Host.Frame();
            Assert.InRange(calm.volume, 0f, 0.5f);
            Assert.InRange(fight.volume, 0f, 0.5f);
            Assert.InRange(calmBefore - calm.volume, 0f, 0.02f);
            Assert.InRange(fight.volume - fightBefore, 0f, 0.02f);
            (calmBefore, fightBefore) = (calm.volume, fight.volume);
        }
        Assert.Equal((0f, 0.5f), (calm.volume, fight.volume));
    }

    // Effects at half in the options: a level's registered effect source and the sound an object
    // plays when destroyed come out at half, as every other effect does.
    [Fact]
    public void EveryEffectFollowsTheEffectsVolume()
    {
        using var game = new TestGame();
        game.Host.Execute("click OptionsButton");
        Host.FindActive("SfxSlider").GetComponent<Slider>().value = 0.5f;   // a drag
        game.Host.Execute("click CloseButton");
        AudioSource fire = null;
        GameObject jar = null;
        Level(game, Story, fsm => fsm.AddState("Play"), () =>
        {
            new GameObject("AudioManager").AddComponent<AudioManager>().sfx = new List<SoundClip>();
            var torch = new GameObject("Torch");
            fire = torch.AddComponent<AudioSource>();
            fire.volume = 0.8f;
            torch.AddComponent<RegisterAudioSource>().isSoundFX = true;
            jar = new GameObject("Jar");
            jar.AddComponent<PlaySFXOnDestroy>().clip = new AudioClip();
        });
        Assert.Equal(0.4f, fire.volume, 3);
        Object.Destroy(jar);
        game.Host.Frame();
        Assert.Equal(0.5f, Channels[1].volume);
    }

    // A line kept up past its action (CloseDialogOnComplete off) stays when the script moves on,
    // until HideDialogDialog hides its bubble by the id the show action set.
    [Fact]
    public void ADialogKeptUpStaysUntilTheScriptHidesIt()
    {
        using var game = new TestGame();
        var id = new FsmInt { Value = -1 };
        Level(game, Story, fsm =>
        {
            fsm.AddState("Say", new ShowDialogDialog { DialogText = "Hm.", DialogId = id, CloseDialogOnComplete = false }).AddTransition("FINISHED", "Fight");
            fsm.AddState("Fight", new WaitForTick { Ticks = 30, eventToTrigger = E("DONE") }).AddTransition("DONE", "Quiet");
            fsm.AddState("Quiet", new HideDialogDialog { DialogId = id });
        }, DialogUI);
        Assert.Equal(("Fight", "Hm."), (ActiveState, Shown("Speech0")));
        game.Host.Wait(1f);
        Assert.Equal(("Quiet", null), (ActiveState, Shown("Speech0")));
    }
}
