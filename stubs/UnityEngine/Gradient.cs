// Stand-in for UnityEngine's Gradient: colour and alpha keys blended linearly (no engine here).
namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        // A new gradient is plain opaque white, as in Unity.
        GradientColorKey[] colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])colors.Clone();
            set { colors = (GradientColorKey[])value.Clone(); System.Array.Sort(colors, (p, q) => p.time.CompareTo(q.time)); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])alphas.Clone();
            set { alphas = (GradientAlphaKey[])value.Clone(); System.Array.Sort(alphas, (p, q) => p.time.CompareTo(q.time)); }
        }

        /// <summary>
        /// Always blends linearly between keys; Unity's GradientMode.Fixed, which steps from key to
        /// key, has no counterpart here.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = colors.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && colors[i].time < time) i++;
                if (i == 0) c = colors[0].color;
                else if (i == n) c = colors[n - 1].color;
                else
                {
                    GradientColorKey a = colors[i - 1], b = colors[i];
                    c = Color.Lerp(a.color, b.color, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
                }
            }
            float alpha = 1f;
            n = alphas.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && alphas[i].time < time) i++;
                if (i == 0) alpha = alphas[0].alpha;
                else if (i == n) alpha = alphas[n - 1].alpha;
                else
                {
                    GradientAlphaKey a = alphas[i - 1], b = alphas[i];
                    alpha = Mathf.Lerp(a.alpha, b.alpha, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
