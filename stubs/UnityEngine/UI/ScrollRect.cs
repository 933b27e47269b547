// Stand-in for UnityEngine.UI's ScrollRect: keeps a 0..1 scroll position per axis, moved by drags and fling velocity (no layout or rendering here).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        const float decelerationRate = 0.135f;
        public Vector2 velocity;
        Vector2 m_Pos = new Vector2(0f, 1f);
        bool m_Dragging;

        public Vector2 normalizedPosition
        {
            get { return m_Pos; }
            set
            {
                var p = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (p == m_Pos) return;
                m_Pos = p;
                onValueChanged.Invoke(p);
            }
        }
        public float horizontalNormalizedPosition { get { return m_Pos.x; } set { normalizedPosition = new Vector2(value, m_Pos.y); } }
        public float verticalNormalizedPosition { get { return m_Pos.y; } set { normalizedPosition = new Vector2(m_Pos.x, value); } }

        public void StopMovement() { velocity = Vector2.zero; }

        // Content size beyond the view along an axis, in the content's units; 0 when it all fits.
        float Hidden(int axis)
        {
            var view = viewport != null ? viewport : GetComponent<RectTransform>();
            if (content == null || view == null) return 0f;
            float c = axis == 0 ? content.rect.width : content.rect.height;
            float v = axis == 0 ? view.rect.width : view.rect.height;
            return Mathf.Max(0f, c - v);
        }

        // Moving content by delta: right/up drags lower the position (0 = left edge, 1 = top edge).
        void MoveBy(Vector2 delta)
        {
            float hx = Hidden(0), hy = Hidden(1);
            var p = m_Pos;
            if (horizontal && hx > 0f) p.x -= delta.x / hx;
            if (vertical && hy > 0f) p.y -= delta.y / hy;
            normalizedPosition = p;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { velocity = Vector2.zero; m_Dragging = true; }
        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive()) return;
            MoveBy(eventData.delta);
            if (Time.deltaTime > 0f) velocity = eventData.delta / Time.deltaTime;
        }

        // Fling: keeps moving after a drag, slowing by decelerationRate per second.
        protected virtual void LateUpdate()
        {
            float dt = Time.deltaTime;
            if (m_Dragging || dt <= 0f || velocity == Vector2.zero) return;
            velocity *= Mathf.Pow(decelerationRate, dt);
            if (velocity.magnitude < 1f) velocity = Vector2.zero;
            MoveBy(velocity * dt);
        }
    }
}
