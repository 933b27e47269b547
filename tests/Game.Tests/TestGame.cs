using System;
using System.IO;
using GameStart;
using UnityEngine;
using Xunit;

// The engine, the game's statics and the saves are shared by every test: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the start program does, with the saves in a fresh folder.
public sealed class TestGame : IDisposable
{
    public readonly StringWriter Output = new StringWriter();
    public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public readonly Host Host;

    public TestGame(bool boot = true)
    {
        EngineHost.Reset();
        Application.persistentDataPath = SaveFolder;
        Application.streamingAssetsPath = Host.FindStreamingAssets();
        Host = new Host(Output);
        if (boot)
        {
            Host.Boot();
            Host.Execute("wait 5");
        }
    }

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
    }
}
