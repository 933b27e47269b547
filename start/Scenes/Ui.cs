// Helpers for the scene builders: UI objects as the editor makes them (RectTransform, Image, label).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameStart
{
    static class Ui
    {
        // A UI object under parent (a root when parent is null).
        public static GameObject Node(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent) where T : Component
        {
            return Node(name, parent).AddComponent<T>();
        }

        // Art is a blank placeholder: an Image with no sprite.
        public static Image Image(string name, Transform parent)
        {
            return Add<Image>(name, parent);
        }

        // A Text localized from UIDictionary by key; without a key the code sets its text.
        public static Text Label(string name, Transform parent, string key = null)
        {
            var text = Add<Text>(name, parent);
            if (key != null) text.gameObject.AddComponent<LocalizationTextUI>().textKey = key;
            return text;
        }

        public static Button Button(string name, Transform parent, UnityAction onClick, string key = null)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            if (key != null) Label("Text", go.transform, key);
            return button;
        }

        public static Toggle Toggle(string name, Transform parent, string key, UnityAction<bool> onChanged,
            ToggleGroup group = null, bool isOn = false)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var toggle = go.AddComponent<Toggle>();
            toggle.isOn = isOn;
            toggle.group = group;
            if (onChanged != null) toggle.onValueChanged.AddListener(onChanged);
            if (key != null) Label("Label", go.transform, key);
            return toggle;
        }

        public static Slider Slider(string name, Transform parent, string key, float value)
        {
            var go = Node(name, parent);
            ((RectTransform)go.transform).sizeDelta = new Vector2(160f, 20f);   // the editor's new slider
            var slider = go.AddComponent<Slider>();
            slider.value = value;
            if (key != null) Label("Label", go.transform, key);
            return slider;
        }

        public static Dropdown Dropdown(string name, Transform parent, UnityAction<int> onChanged)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var dropdown = go.AddComponent<Dropdown>();
            dropdown.captionText = Label("Label", go.transform);
            dropdown.onValueChanged.AddListener(onChanged);
            // The editor's template, hidden: the list a click opens copies it, an item per option.
            var template = Node("Template", go.transform, false);
            var content = Node("Content", Node("Viewport", template.transform).transform);
            Toggle("Item", content.transform, null, null);
            Label("Item Label", content.transform.GetChild(0));
            dropdown.template = (RectTransform)template.transform;
            return dropdown;
        }
    }
}
