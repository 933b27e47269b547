// Stand-in for UnityEngine.EventSystems: event data, handler interfaces, UIBehaviour and the selection-keeping EventSystem (no engine here).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public GameObject selectedObject
        {
            get { return system != null ? system.currentSelectedGameObject : null; }
            set { if (system != null) system.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public InputButton button;
        public int clickCount;
        public GameObject pointerPress;
        public GameObject pointerEnter;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    // Keeps the selected object; selecting sends OnDeselect to the old one and OnSelect to the new one.
    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// With no Update and no input modules, this system never raises pointer or submit events
        /// itself, unlike Unity's, which polls its input module each frame.
        /// </summary>
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;
        bool selecting;

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[systems.Count - 1] : null; }
            // Setting a system that is not in the list adds it here, while Unity ignores a system
            // it does not hold.
            set { if (value != null) { systems.Remove(value); systems.Add(value); } }
        }

        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject => selected;

        /// <summary>
        /// Each newly enabled system becomes current here; in Unity the first enabled one stays
        /// current until current is set.
        /// </summary>
        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { systems.Remove(this); }
        protected override void Start() { if (firstSelectedGameObject != null && selected == null) SetSelectedGameObject(firstSelectedGameObject); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject go, BaseEventData pointer)
        {
            // A nested call while selecting returns silently here, where Unity logs an error.
            if (selecting || go == selected) return;
            selecting = true;
            try
            {
                foreach (var h in Handlers<IDeselectHandler>(selected)) h.OnDeselect(pointer);
                selected = go;
                foreach (var h in Handlers<ISelectHandler>(selected)) h.OnSelect(pointer);
            }
            finally { selecting = false; }
        }

        // The components on go itself (not its children) that implement T and are active and enabled.
        internal static T[] Handlers<T>(GameObject go) where T : class
        {
            if (go == null) return new T[0];
            return go.GetComponentsInChildren<T>().Where(h => h is Component c && c.gameObject == go
                && (!(h is Behaviour b) || b.isActiveAndEnabled)).ToArray();
        }
    }
}
