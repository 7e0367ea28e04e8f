using UnityEngine;

namespace ColorBlender
{
    /// <summary>
    /// Mixes colours the way paint mixes (blue and yellow give green), by averaging them in the
    /// red-yellow-blue model instead of in RGB.
    /// </summary>
    public static class ColorBlender
    {
        /// <summary>
        /// The RYB average is scaled back to the stronger of the two colours, so a mix is not paler
        /// than its paints. Alpha is averaged.
        /// </summary>
        public static Color Blend(Color first, Color second)
        {
            Vector3 a = RgbToRyb(first), b = RgbToRyb(second);
            Vector3 mix = (a + b) / 2;
            float strength = Mathf.Max(Max(a), Max(b));
            if (Max(mix) > 0)
                mix *= strength / Max(mix);

            Color result = RybToRgb(mix);
            result.a = (first.a + second.a) / 2;
            return result;
        }

        private static float Max(Vector3 v)
        {
            return Mathf.Max(v.x, Mathf.Max(v.y, v.z));
        }

        private static Vector3 RgbToRyb(Color c)
        {
            float white = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
            float black = Mathf.Min(1 - c.r, Mathf.Min(1 - c.g, 1 - c.b));
            float r = c.r - white, g = c.g - white, b = c.b - white;
            float maxG = Mathf.Max(r, Mathf.Max(g, b));

            float y = Mathf.Min(r, g);
            r -= y;
            g -= y;
            if (b > 0 && g > 0)
            {
                b /= 2;
                g /= 2;
            }
            y += g;
            b += g;

            var ryb = new Vector3(r, y, b);
            if (Max(ryb) > 0)
                ryb *= maxG / Max(ryb);
            return ryb + Vector3.one * black;
        }

        private static Color RybToRgb(Vector3 c)
        {
            float black = Mathf.Min(c.x, Mathf.Min(c.y, c.z));
            float white = Mathf.Min(1 - c.x, Mathf.Min(1 - c.y, 1 - c.z));
            float r = c.x - black, y = c.y - black, b = c.z - black;
            float maxY = Mathf.Max(r, Mathf.Max(y, b));

            float g = Mathf.Min(y, b);
            y -= g;
            b -= g;
            if (b > 0 && g > 0)
            {
                b *= 2;
                g *= 2;
            }
            r += y;
            g += y;

            float maxG = Mathf.Max(r, Mathf.Max(g, b));
            if (maxG > 0)
            {
                r *= maxY / maxG;
                g *= maxY / maxG;
                b *= maxY / maxG;
            }
            return new Color(r + white, g + white, b + white);
        }
    }
}
