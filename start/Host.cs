// The engine's part: builds the first scene, runs frames of 1/60 s game time and feeds Input and the
// EventSystem from text commands, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameStart
{
    public class Host
    {
        public const float FrameTime = 1f / 60f;
        public const string Commands = "wait S | key K [K ...] | click NAME | press NAME | release NAME | drag NAME DX DY | show | quit";

        readonly TextWriter output;

        // Set by quit, by Application.Quit, and by the end of input (in Program).
        public bool Finished { get; private set; }

        public Host(TextWriter output)
        {
            this.output = output;
        }

        // What the player does at launch: the scenes are known and the first one loads.
        public void Boot()
        {
            Scenes.Register();
            EngineHost.LoadScene(Scenes.First);
        }

        public void Execute(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || Finished) return;
            try
            {
                switch (words[0])
                {
                    case "wait": Wait(Number(words[1])); break;
                    case "key": Key(words.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray()); break;
                    case "click": Send<IPointerClickHandler>(words[1], (h, e) => h.OnPointerClick(e)); break;
                    case "press": Send<IPointerDownHandler>(words[1], (h, e) => h.OnPointerDown(e)); break;
                    case "release": Send<IPointerUpHandler>(words[1], (h, e) => h.OnPointerUp(e)); break;
                    case "drag": Drag(words[1], new Vector2(Number(words[2]), Number(words[3]))); break;
                    case "show": Show(); break;
                    case "quit": Finished = true; break;
                    default: output.WriteLine("unknown command '" + words[0] + "': " + Commands); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                output.WriteLine("bad command '" + line.Trim() + "': " + Commands);
            }
        }

        static float Number(string s)
        {
            return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public void Frame()
        {
            EngineHost.RunFrame(FrameTime);
            if (EngineHost.QuitRequested) Finished = true;
        }

        public void Wait(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames && !Finished; i++) Frame();
        }

        // Held together for one frame: GetKey and GetKeyDown are true in it.
        void Key(KeyCode[] keys)
        {
            if (keys.Length == 0) throw new ArgumentException("no key");
            foreach (var key in keys) Input.SetKey(key, true);
            Frame();
            foreach (var key in keys) Input.SetKey(key, false);
        }

        // The first active object of that name in the loaded scenes, depth first.
        public static GameObject FindActive(string name)
        {
            foreach (var root in EngineHost.RootObjects)
            {
                var found = FindActive(root.transform, name);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindActive(Transform t, string name)
        {
            if (!t.gameObject.activeInHierarchy) return null;
            if (t.name == name) return t.gameObject;
            foreach (Transform child in t)
            {
                var found = FindActive(child, name);
                if (found != null) return found;
            }
            return null;
        }

        // The components of that object alone, in order.
        static T[] On<T>(GameObject go)
        {
            return go.GetComponentsInChildren<T>(true).Where(c => (c as Component).gameObject == go).ToArray();
        }

        static PointerEventData Pointer(GameObject target)
        {
            var center = new Vector2(Screen.width / 2, Screen.height / 2);
            return new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = center,
                pressPosition = center,
                pointerPress = target,
                pointerEnter = target,
                clickCount = 1,
            };
        }

        // As the event system does: the nearest object from the target up that handles the event gets
        // it, on each of its enabled handlers. An exception is logged, as in the editor.
        static bool Dispatch<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = On<T>(t.gameObject).Where(h => h is Behaviour b && b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers)
                {
                    try { call(h, data); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return true;
            }
            return false;
        }

        void Send<T>(string name, Action<T, PointerEventData> call)
        {
            var target = FindActive(name);
            if (target == null) { output.WriteLine("no active object named " + name); return; }
            if (!Dispatch(target, Pointer(target), call)) output.WriteLine(name + " has no " + typeof(T).Name);
            Frame();
        }

        // Begin, one move by (dx, dy), end: a frame after each.
        void Drag(string name, Vector2 delta)
        {
            var target = FindActive(name);
            if (target == null) { output.WriteLine("no active object named " + name); return; }
            var data = Pointer(target);
            bool began = Dispatch<IBeginDragHandler>(target, data, (h, e) => h.OnBeginDrag(e));
            Frame();
            data.delta = delta;
            data.position += delta;
            if (!Dispatch<IDragHandler>(target, data, (h, e) => h.OnDrag(e)) && !began)
                output.WriteLine(name + " has no " + nameof(IDragHandler));
            Frame();
            data.delta = Vector2.zero;
            Dispatch<IEndDragHandler>(target, data, (h, e) => h.OnEndDrag(e));
            Frame();
        }

        // The active objects of the loaded scenes as an indented tree, with what the UI shows and what
        // the bodies show: the state an Animator plays, the shader a renderer draws with, and where a
        // body (a collider or an Animator outside the UI) stands on the ground, in world metres.
        public void Show()
        {
            output.WriteLine("scene " + SceneManager.GetActiveScene().name);
            foreach (var root in EngineHost.RootObjects)
                if (root.activeSelf) Show(root.transform, 1);
        }

        void Show(Transform t, int depth)
        {
            string line = new string(' ', 2 * depth) + t.name;
            foreach (var c in On<Component>(t.gameObject))
            {
                if (c is Text text) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
                else if (c is Slider slider) line += " slider=" + slider.value.ToString(CultureInfo.InvariantCulture);
                else if (c is Toggle toggle) line += " toggle=" + (toggle.isOn ? "on" : "off");
                else if (c is Dropdown dropdown)
                    line += " dropdown=" + dropdown.value + (dropdown.value < dropdown.options.Count ? " \"" + dropdown.options[dropdown.value].text + "\"" : "");
                else if (c is Animator animator && animator.runtimeAnimatorController is AnimatorController controller)
                {
                    int state = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
                    line += " state=" + controller.layers[0].states.Find(s => Animator.StringToHash(s.name) == state)?.name;
                }
                else if (c is Renderer renderer && renderer.sharedMaterial != null)
                    line += " shader=" + renderer.sharedMaterial.shader.name;
            }
            if (!(t is RectTransform) && (t.GetComponent<Collider>() != null || t.GetComponent<Animator>() != null))
                line += FormattableString.Invariant($" at={t.position.x:0.0},{t.position.z:0.0}");
            output.WriteLine(line);
            foreach (Transform child in t)
                if (child.gameObject.activeSelf) Show(child, depth + 1);
        }

        // The shipped data: the folder holding data/StreamingAssets, from the program's folder up.
        public static string FindStreamingAssets()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "data", "StreamingAssets");
                if (Directory.Exists(path)) return path;
            }
            return null;
        }
    }
}
