// Stand-in for UnityEngine's Canvas, CanvasGroup and RectOffset: hold their values (no rendering here).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    // alpha is kept in 0..1; interactable=false blocks every Selectable below it (see Selectable.IsInteractable).
    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable = true;
        public bool ignoreParentGroups;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}
