// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey: a colour ramp of
// colour and alpha keys, evaluated by blending linearly between neighbouring keys (white,
// opaque by default, as Unity's).
using System;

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

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = Sorted(value); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = Sorted(value); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = Sorted(colorKeys);
            m_AlphaKeys = Sorted(alphaKeys);
        }

        static GradientColorKey[] Sorted(GradientColorKey[] keys)
        {
            GradientColorKey[] copy = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
            return copy;
        }

        static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] copy = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
            return copy;
        }

        /// <summary>
        /// Evaluate always blends linearly between neighbouring keys, while Unity's Gradient also
        /// has a mode property whose Fixed setting holds each key's colour until the next key; this
        /// stub has no such setting.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
                else if (time >= m_ColorKeys[n - 1].time) c = m_ColorKeys[n - 1].color;
                else
                {
                    int i = 0;
                    while (time > m_ColorKeys[i + 1].time) i++;
                    GradientColorKey k0 = m_ColorKeys[i], k1 = m_ColorKeys[i + 1];
                    c = Color.LerpUnclamped(k0.color, k1.color, Mathf.InverseLerp(k0.time, k1.time, time));
                }
            }
            float alpha = 1f;
            int m = m_AlphaKeys.Length;
            if (m > 0)
            {
                if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
                else if (time >= m_AlphaKeys[m - 1].time) alpha = m_AlphaKeys[m - 1].alpha;
                else
                {
                    int i = 0;
                    while (time > m_AlphaKeys[i + 1].time) i++;
                    GradientAlphaKey k0 = m_AlphaKeys[i], k1 = m_AlphaKeys[i + 1];
                    alpha = Mathf.LerpUnclamped(k0.alpha, k1.alpha, Mathf.InverseLerp(k0.time, k1.time, time));
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
