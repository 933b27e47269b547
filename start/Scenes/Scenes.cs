// The build's scene list: one builder per scene the game loads by name, and the assets they share.
using UnityEngine;

namespace GameStart
{
    public static class Scenes
    {
        // Build index 0: the scene the player starts in.
        public const string First = Splash.Name;

        // The project's build options asset (BuildConfig), shared by every scene that is handed it.
        internal static BuildConfig buildConfig;

        public static void Register()
        {
            buildConfig = ScriptableObject.CreateInstance<BuildConfig>();
            Resources.Register("MusicManager", MusicManagerPrefab());
            EngineHost.RegisterScene(Splash.Name, Splash.Build);
            EngineHost.RegisterScene(Intro.Name, Intro.Build);
            EngineHost.RegisterScene(Arena.Name, Arena.Build);
            EngineHost.RegisterScene(Arena.DuelName, Arena.BuildDuel);
            EngineHost.RegisterScene(Narrative.Episode1, () => Narrative.Build(Narrative.Episode1));
            EngineHost.RegisterScene(Narrative.Adventure, () => Narrative.Build(Narrative.Adventure));
            EngineHost.RegisterScene(Tournament.Name, Tournament.Build);
            EngineHost.RegisterScene(Tournament.ArenaName, Tournament.BuildArena);
        }

        // Resources/MusicManager: GameManager makes one from it when a scene starts without one.
        static GameObject MusicManagerPrefab()
        {
            var prefab = EngineHost.CreatePrefab("MusicManager");
            var music = prefab.AddComponent<MusicManager>();
            // Two sources per music category: the manager cross-fades between them.
            music.backgroundAudioSources = Sources(prefab);
            music.actionAudioSources = Sources(prefab);
            music.relaxAudioSources = Sources(prefab);
            music.ambienceAudioSources = Sources(prefab);
            return prefab;
        }

        static AudioSource[] Sources(GameObject go)
        {
            return new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
        }
    }
}
