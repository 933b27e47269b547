using System;
using System.Collections.Generic;
using System.IO;
using GameStart;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// The engine, the game's statics and the saves are shared by every test: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the start program does, with the saves in a fresh folder; below, the few
// steps the tests' scenes and checks share.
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

    // A child object as a scene file holds it (a root where parent is null).
    public static GameObject Child(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    // A button whose click the inspector wires to its handler.
    public static Button Button(string name, Transform parent, UnityAction click, bool active = true)
    {
        var button = Child(name, parent, active).AddComponent<Button>();
        button.onClick.AddListener(click);
        return button;
    }

    // Runs steps with a listener on the game's events of type T; steps read the list of those sent.
    public static void Listening<T>(Action<List<T>> steps) where T : Events.Event
    {
        var sent = new List<T>();
        Events.EventManager.EventListenerDelegate<T> listener = sent.Add;
        Events.EventManager.Instance.AddListener(listener);
        try { steps(sent); }
        finally { Events.EventManager.Instance.RemoveListener(listener); }
    }

    // The animator's current state (layer 0) carries the tag.
    public static bool InState(Animator animator, string tag) => animator.GetCurrentAnimatorStateInfo(0).IsTag(tag);

    // The seconds of its clip the animator's current state has played.
    public static float PlayedFor(Animator animator)
    {
        var state = animator.GetCurrentAnimatorStateInfo(0);
        return state.normalizedTime * state.length;
    }

    // The animator's flag is not yet `to` after the first wait, and is after the second.
    public void FlagTurns(Animator animator, string flag, bool to, float before, float after = 0.2f)
    {
        Host.Wait(before);
        Assert.Equal(!to, animator.GetBool(flag));
        Host.Wait(after);
        Assert.Equal(to, animator.GetBool(flag));
    }
}
