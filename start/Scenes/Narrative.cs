// The narrative scenes NAR_EP01_SEQ07c (episode 1's story sequence) and NAR_ADVENTURE_SEQ01 (the
// Adventure button): UNarrativeViewer and CutsceneViewer with a panel graph
// Panel1 -> Panel2 -> Decider -> Consequence0 | Consequence1 -> Loader. The code holds nothing else
// for either, so both are built alike; their lines are placeholders. The panels hold the English
// lines as authored (the English table, Localization/en/<scene>.txt keyed by panel name, gives them
// here); the viewer shows the table of the chosen language.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameStart
{
    public static class Narrative
    {
        public const string Episode1 = "NAR_EP01_SEQ07c";
        public const string Adventure = "NAR_ADVENTURE_SEQ01";

        public static void Build(string sceneName)
        {
            // Its Start loads the scene's table and sets the current scene the loader saves.
            new GameObject("GameManager").AddComponent<GameManager>().buildConfig = Scenes.buildConfig;
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            Viewer();

            var cutscene = new GameObject("CutsceneViewer").AddComponent<CutsceneViewer>();
            var c = cutscene.transform;
            var lines = English(sceneName);
            cutscene.musicAudioSource = cutscene.gameObject.AddComponent<AudioSource>();
            cutscene.ambienceAudioSource = cutscene.gameObject.AddComponent<AudioSource>();
            cutscene.voiceOverAudioSource = cutscene.gameObject.AddComponent<AudioSource>();
            cutscene.soundFxAudioSource = cutscene.gameObject.AddComponent<AudioSource>();
            // The sceneToLoad stays empty: the next scene of the episode, or the menu after its last.
            var loader = Panel<CutsceneLoader>("Loader", c, lines);
            var decider = Panel<CutsceneDecider>("Decider", c, lines,
                Panel<CutsceneConsequence>("Consequence0", c, lines, loader),
                Panel<CutsceneConsequence>("Consequence1", c, lines, loader));
            // The choice is saved under the scene's name; the XP are placeholders.
            decider.CutsceneChoices = new List<CutsceneChoice>
            {
                new CutsceneChoice { ButtonText = lines["Decider-0"], Key = sceneName, Value = 0, HardXP = 10 },
                new CutsceneChoice { ButtonText = lines["Decider-1"], Key = sceneName, Value = 1, SoftXP = 20 },
            };
            // The opening panel is art only: the table is read a frame after the scene starts,
            // when the first panel is already up.
            cutscene.entryPoint = Panel<CutscenePanel>("Panel1", c, lines, Panel<CutscenePanel>("Panel2", c, lines, decider));
        }

        // The scene's English table, "key:=line" a line.
        static Dictionary<string, string> English(string sceneName)
        {
            var lines = new Dictionary<string, string>();
            foreach (var entry in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Localization", "en", sceneName + ".txt")))
            {
                var pair = entry.Split(":=");
                if (pair.Length == 2) lines[pair[0]] = pair[1].Replace("\\n", "\n");
            }
            return lines;
        }

        // The canvas with the viewer: a parallax layer, the narrative box, the Next button and two
        // decision buttons.
        static void Viewer()
        {
            var canvas = Ui.Node("NarrativeCanvas", null);
            canvas.AddComponent<Canvas>();
            var go = Ui.Node("NarrativeViewer", canvas.transform);
            go.AddComponent<Image>();   // a tap anywhere shows the Next button
            var viewer = go.AddComponent<UNarrativeViewer>();
            var v = go.transform;
            var layer = new GameObject("Layer0").AddComponent<SpriteRenderer>();
            layer.transform.SetParent(v, false);
            viewer.ParallaxLayers = new[] { new UNarrativeViewer.ParallaxLayer { ParallaxSpriteRenderer = layer } };
            viewer.NextButton = Ui.Button("NextButton", v, viewer.NextButtonPressed);
            viewer.NextButton.gameObject.AddComponent<Animator>();   // the "Show" flag (no clips)
            var box = Ui.Add<CanvasGroup>("NarrativeBox", v);
            box.alpha = 0f;
            viewer.NarrativeBox = new UNarrativeViewer.DialogGroup { DialogTextGroup = box, DialogText = Ui.Label("NarrativeText", box.transform) };
            viewer.DialogGroups = new UNarrativeViewer.DialogGroup[0];
            viewer.ThinkGroups = new UNarrativeViewer.DialogGroup[0];
            viewer.DecisionCanvasGroup = Ui.Add<CanvasGroup>("Decisions", v);
            viewer.DecisionButtonsGroup = new UNarrativeViewer.DecisionGroup[2];
            for (int i = 0; i < 2; i++)
            {
                int choice = i;
                var button = Ui.Button("Choice" + i, viewer.DecisionCanvasGroup.transform, () => viewer.DecisionButtonPressed(choice));
                viewer.DecisionButtonsGroup[i] = new UNarrativeViewer.DecisionGroup
                {
                    DecisionButton = button,
                    DecisionButtonLabel = Ui.Label("Label", button.transform),
                    DecisionButtonCanvasGroup = button.gameObject.AddComponent<CanvasGroup>(),
                };
            }
        }

        // A panel under the cutscene viewer, with its line (none where the table has none).
        static T Panel<T>(string name, Transform parent, Dictionary<string, string> lines, params CutscenePanel[] next) where T : CutscenePanel
        {
            var panel = new GameObject(name).AddComponent<T>();
            panel.transform.SetParent(parent, false);
            panel.line = lines.GetValueOrDefault(name, "");
            panel.next = next;
            panel.voiceClips = new CutscenePanel.VoiceClip[0];
            panel.spriteImages = new SpritePanel[0];
            return panel;
        }
    }
}
