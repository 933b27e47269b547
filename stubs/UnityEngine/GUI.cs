// Stand-in for UnityEngine's immediate-mode GUI: OnGUI draws nothing here (no engine here).
namespace UnityEngine
{
    public class GUI
    {
        public static void DrawTexture(Rect position, Texture image) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }

    public class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }
}
