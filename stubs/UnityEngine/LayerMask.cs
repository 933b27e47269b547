// Stand-in for UnityEngine's LayerMask: a bit mask of layers, with Unity's default layer names; a game's
// own layer names (project settings, not here) get the free user layers 8-31 as they are first asked for.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers; the others are unnamed.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

        int mask;

        public int value { get => mask; set => mask = value; }

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int v) => new LayerMask { mask = v };

        // A new name takes the next free user layer; -1 for an empty name or when all are taken.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
                if (names[i] != null && names[i] == layerName) return i;
            for (int i = 8; i < names.Length && !string.IsNullOrEmpty(layerName); i++)
                if (names[i] == null) { names[i] = layerName; return i; }
            return -1;
        }
    }
}
