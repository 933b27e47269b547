// Scenes "COM_TournamentIntro" (the main menu's Tournament button) and "COM_TournamentArena" (the
// arena of the later rounds): focus duels, one opponent a round. Each arena's GameManager opens in
// focus with tournament set, so TournamentModeManager shows its ladder menu and spawns the round's
// opponent. The intro scene also holds the TournamentModeManager with its enemy list and ladder
// menu, which lives on through the rounds.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Trophy = TournamentModeManager.eTrophyColor;

namespace GameStart
{
    public static class Tournament
    {
        public const string Name = "COM_TournamentIntro", ArenaName = "COM_TournamentArena";

        public static void Build()
        {
            BuildArena();
            BuildManager();
        }

        // The fight level of the story's arenas, with no enemy of its own: opening in focus in the
        // tournament, its kill objective's one slot left for each round's opponent, the package
        // whose camera root the manager places on Shuyan. The level's script wins the round on the
        // objective and loses it on her death; a second script gives her control once the ladder
        // menu is done.
        public static void BuildArena()
        {
            var arena = Arena.Fight();
            arena.Game.GameMode = GameManager.GameModes.Focus;
            arena.Game.tournament = true;
            arena.Objective.enemiesToKill = new EnemyBase[1];
            Ui.Node("TournamentCamRoot", new GameObject("TournamentPackage").transform);
            var script = arena.AddScript("TournamentFSM").Fsm;
            script.AddState("Menu", new WaitForEvent { eventToListen = "MenuComplete", eventToTrigger = new FsmEvent("GO") })
                .AddTransition("GO", "Controls");
            script.AddState("Controls", new EnablePlayerInput { enable = true });
        }

        // The manager with its opponents, one a round, each with the trophy its defeat wins, and the
        // ladder menu that shows them before each round.
        static void BuildManager()
        {
            var manager = new GameObject("TournamentModeManager").AddComponent<TournamentModeManager>();
            manager.enemyList = new List<TournamentModeManager.EnemyInfo>
            {
                Opponent("Brawler", "TOURNAMENT_BRAWLER", Trophy.BRONZE),
                Opponent("Duelist", "TOURNAMENT_DUELIST", Trophy.SILVER),
                Opponent("Champion", "TOURNAMENT_CHAMPION", Trophy.GOLD),
            };
            manager.levels = new List<string> { ArenaName };
            manager.MenuMusic = new AudioClip { name = "TournamentMenuMusic" };
            manager.Music = new AudioClip { name = "TournamentMusic" };
            manager.Music2 = new AudioClip { name = "TournamentMusic2" };
            manager.Victory = new AudioClip { name = "TournamentVictory" };
            manager.Defeat = new AudioClip { name = "TournamentDefeat" };

            var canvas = Ui.Node("TournamentMenu", manager.transform);
            canvas.AddComponent<Canvas>();
            var menu = canvas.AddComponent<TournamentModeMenu>();
            menu.ladder = Ui.Add<TournamentLadder>("Ladder", menu.transform);
            var profile = EngineHost.CreatePrefab("EnemyProfile");
            profile.AddComponent<RectTransform>();
            profile.AddComponent<Animator>();   // "Open" on the round's opponent
            EngineHost.CreatePrefab("Profile", profile.transform).AddComponent<Image>();
            EngineHost.CreatePrefab("Text", profile.transform).AddComponent<Text>();
            menu.ladder.ProfilePrefab = profile;
        }

        // An opponent's prefab: a fighter of wave 0, the one GameManager's focus start registers;
        // its volleys outlast the duel, which ends when one falls.
        static TournamentModeManager.EnemyInfo Opponent(string prefab, string name, Trophy trophy)
        {
            var body = LevelParts.Fighter(EngineHost.CreatePrefab(prefab), "Enemies", Vector3.zero, 180);
            var enemy = LevelParts.EnemyParts(body, 0);
            body.GetComponent<EnemyFocusController>().Volley = 99;
            return new TournamentModeManager.EnemyInfo { enemyPrefab = enemy, enemyName = name, trophy = trophy };
        }
    }
}
