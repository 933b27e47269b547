// Scene "splash" (build index 0): the splash screen with LoadIntroScene, the loading screen, and the
// managers that live on across scenes and must exist before any code reads them.
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameStart
{
    static class Splash
    {
        public const string Name = "splash";

        public static void Build()
        {
            // Wakes first: LocalizationManager (made by LoadIntroScene) reads its options in Awake.
            var sceneManager = new GameObject("ShuyanSceneManager").AddComponent<ShuyanSceneManager>();
            sceneManager.buildConfig = Scenes.buildConfig;
            // Episode 1: the fight scenes stand in for its levels, then the demo's last scene
            // (GameManager.FinalDemoScene).
            var episode1 = new ShuyanSceneManager.EpisodeEntry();
            foreach (var scene in new[] { Arena.Name, Arena.DuelName, Narrative.Episode1 })
                episode1.scenes.Add(new ShuyanSceneManager.SceneEntry { sceneName = scene });
            sceneManager.episodes.Add(episode1);

            // Plays the splash music; the menu keeps it playing when it comes straight from here.
            var music = Object.Instantiate(Resources.Load<GameObject>("MusicManager")).GetComponent<MusicManager>();
            music.bFromIntro = true;

            BuildLoadingScreen();
            // The debug keys (DebugManager's Update), alive in every scene after this one.
            new GameObject("DebugManager").AddComponent<DebugManager>();

            new GameObject("EventSystem").AddComponent<EventSystem>();

            var splash = Ui.Node("Splash", null);
            splash.AddComponent<Canvas>();
            splash.AddComponent<Animator>();   // the "fadeout" parameter (no clips)
            var intro = splash.AddComponent<LoadIntroScene>();
            intro.delay = 3f;
            intro.musicclip = new AudioClip { name = "SplashMusic" };
            intro.buildConfig = Scenes.buildConfig;
            Ui.Image("Logo", splash.transform);
            // A tap anywhere skips the splash once allowskipafter has passed.
            Ui.Button("SkipButton", splash.transform, intro.Load);
        }

        static void BuildLoadingScreen()
        {
            var root = Ui.Node("LoadingScreen", null);
            root.AddComponent<Canvas>();
            var screen = root.AddComponent<LoadingScreen>();
            var t = root.transform;
            screen.BlackBackgroundImage = Ui.Image("BlackBackground", t);
            screen.LoadingImage = Ui.Image("LoadingImage", t);
            screen.LoadingSpin = Ui.Image("LoadingSpin", t);
            screen.LoadingText = Ui.Label("LoadingText", t, "LOADING").gameObject;
            screen.LoadingSlider = Ui.Slider("LoadingSlider", t, null, 0f);
            screen.LoadingLocationNameText = Ui.Label("LoadingLocationName", t);
            screen.LoadingNameSeparator = Ui.Image("LoadingNameSeparator", t).gameObject;
            screen.LoadingSceneNameText = Ui.Label("LoadingSceneName", t);
            // One slot per LoadingSceneIndex after None; the pictures are art (blank here).
            screen.LoadingSceneImages = new Sprite[16];
        }
    }
}
