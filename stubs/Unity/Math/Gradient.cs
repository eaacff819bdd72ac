// Stand-in for the Unity engine's Gradient (UnityEngine): colour and alpha keys, evaluated for real.
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
        PerceptualBlend = 2
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; } = GradientMode.Blend;

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])_colorKeys.Clone();
            set
            {
                var keys = (GradientColorKey[])(value ?? Array.Empty<GradientColorKey>()).Clone();
                Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
                _colorKeys = keys;
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set
            {
                var keys = (GradientAlphaKey[])(value ?? Array.Empty<GradientAlphaKey>()).Clone();
                Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
                _alphaKeys = keys;
            }
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            int n = _colorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && _colorKeys[i].time < time) i++;
                if (i == 0) c = _colorKeys[0].color;
                else if (i == n) c = _colorKeys[n - 1].color;
                else if (mode == GradientMode.Fixed) c = _colorKeys[i].color;
                else
                {
                    var a = _colorKeys[i - 1];
                    var b = _colorKeys[i];
                    // PerceptualBlend also takes this straight RGB blend in this stub, unlike
                    // Unity, which blends that mode in a perceptual colour space, so the two modes
                    // give the same colours here.
                    c = Color.LerpUnclamped(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
                }
            }
            float alpha = 1f;
            int m = _alphaKeys.Length;
            if (m > 0)
            {
                int j = 0;
                while (j < m && _alphaKeys[j].time < time) j++;
                if (j == 0) alpha = _alphaKeys[0].alpha;
                else if (j == m) alpha = _alphaKeys[m - 1].alpha;
                else if (mode == GradientMode.Fixed) alpha = _alphaKeys[j].alpha;
                else
                {
                    var a = _alphaKeys[j - 1];
                    var b = _alphaKeys[j];
                    alpha = Mathf.LerpUnclamped(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, time));
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
