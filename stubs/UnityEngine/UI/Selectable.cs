// Stand-in for UnityEngine.UI's controls: Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, Dropdown keep state and fire their events (no rendering here).
// A click on a Dropdown opens its list from its template; a click on an item picks it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public Selectable selectOnUp;
        public Selectable selectOnDown;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public Transition transition = Transition.ColorTint;
        public Navigation navigation;
        bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        // False when this or a parent CanvasGroup (up to one that ignores its parents) blocks interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponentsInChildren<CanvasGroup>().Where(g => g.transform == t))
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        protected bool Pressable(PointerEventData e) => e.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable();
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData) { if (Pressable(eventData)) onClick.Invoke(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        ToggleGroup m_Group;

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null) m_Group.RegisterToggle(this);
                if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        // A toggle in a group that forbids all-off stays on; turning one on turns the others off.
        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()
                && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData) { if (Pressable(eventData)) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        readonly List<Toggle> toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }
        public bool AnyTogglesOn() { return toggles.Exists(t => t.isOn); }

        /// <summary>
        /// Unity's NotifyToggleOn throws an ArgumentException for a toggle that is not registered
        /// in the group; this stub turns the others off either way.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }
    }

    // Pointer down and drags set the value from the pointer's place along its rect, left to right.
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float m_Min, m_Max = 1f, m_Value;

        public float minValue { get { return m_Min; } set { m_Min = value; Set(m_Value); } }
        public float maxValue { get { return m_Max; } set { m_Max = value; Set(m_Value); } }
        public virtual float value { get { return m_Value; } set { Set(value); } }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_Min, m_Max);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { if (Pressable(eventData)) SetFromPointer(eventData.position); }
        public virtual void OnDrag(PointerEventData eventData) { if (Pressable(eventData)) SetFromPointer(eventData.position); }

        // The root canvas is a screen overlay: its origin sits on the screen centre, a unit a pixel.
        void SetFromPointer(Vector2 screen)
        {
            if (!(transform is RectTransform rt) || rt.rect.width <= 0f) return;
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var local = rt.InverseTransformPoint(transform.root.position + (Vector3)(screen - centre));
            value = Mathf.Lerp(m_Min, m_Max, (local.x - rt.rect.xMin) / rt.rect.width);
        }
    }

    /// <summary>
    /// Unlike Unity's Scrollbar, which takes pointer and drag input, this stub changes value only
    /// when it is set from code.
    /// </summary>
    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        float m_Value, m_Size = 0.2f;

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>
    /// Unity's Dropdown also handles submit and cancel events; this stub implements only the click
    /// handler, so a submit does not open it.
    /// </summary>
    public class Dropdown : Selectable, IPointerClickHandler
    {
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public RectTransform template;
        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        int m_Value;

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { foreach (var s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

        GameObject m_List;

        public virtual void OnPointerClick(PointerEventData eventData) { if (Pressable(eventData)) Show(); }

        // A copy of the template beside it, "Dropdown List", holds one copy of the template's Toggle
        // per option, named Item0, Item1, ..., with the option's text, on for the chosen one.
        public void Show()
        {
            // Unity's Show also returns when the dropdown is inactive or not interactable, and
            // adds a blocker that closes the list on an outside click; this stub does neither.
            if (m_List != null) return;
            var itemTemplate = template != null ? template.GetComponentInChildren<Toggle>(true) : null;
            if (itemTemplate == null) { Debug.LogError("The dropdown template is not valid: it needs a child with a Toggle as the item."); return; }
            m_List = Instantiate(template.gameObject);
            m_List.name = "Dropdown List";
            m_List.transform.SetParent(template.parent, false);
            m_List.SetActive(true);
            var listItem = m_List.GetComponentInChildren<Toggle>(true);
            for (int i = 0; i < options.Count; i++)
            {
                var item = Instantiate(listItem);
                // Unity names an item with a space, its index, a colon and the option's text; here
                // the name is "Item" and the index only.
                item.name = "Item" + i;
                item.transform.SetParent(listItem.transform.parent, false);
                item.gameObject.SetActive(true);
                var label = item.GetComponentInChildren<Text>(true);
                if (label != null) label.text = options[i].text;
                item.isOn = i == m_Value;
                int index = i;
                item.onValueChanged.AddListener(on => { value = index; Hide(); });
            }
            listItem.gameObject.SetActive(false);
        }

        public void Hide()
        {
            if (m_List == null) return;
            // Unity fades the list out and destroys it after a short delay; this stub destroys it
            // at once.
            Destroy(m_List);
            m_List = null;
            Select();
        }

        // Shows the chosen option's text on the caption.
        public void RefreshShownValue()
        {
            // Unity clamps the index into the options, so a value past the end shows the last
            // option; here that caption goes empty.
            if (captionText != null) captionText.text = m_Value < options.Count ? options[m_Value].text ?? "" : "";
        }
    }
}
