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
            EngineHost.RegisterScene(Splash.Name, Splash.Build);
            EngineHost.RegisterScene(Intro.Name, Intro.Build);
        }
    }
}
