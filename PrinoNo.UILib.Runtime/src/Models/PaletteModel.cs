/*
 * Global color substitution table. Components register key-to-value pairs, and anything asking for
 * a color gets the mapped value, or its own color when no entry matches. Matching uses exact color
 * equality, so a slightly different shade passes through unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.UILib.Runtime.Models
{
    public static class PaletteModel
    {
        private static readonly Dictionary<Color, Color> Palette = new Dictionary<Color, Color>();

        public static Color GetColor(Color key)
        {
            return Palette.TryGetValue(key, out var color) ? color : key;
        }

        public static void RegisterColor(Color key, Color value)
        {
            Palette[key] = value;
        }

        /// <summary>
        /// Writes the gradient's mode, alpha keys and color keys into paletteGradient, passing each
        /// color key through the palette when toOverride is true. Key times and alpha keys are kept
        /// as they are.
        /// </summary>
        public static void SetPaletteGradient(Gradient gradient, Gradient paletteGradient, bool toOverride = true)
        {
            var colorKeys = gradient.colorKeys;
            for (var i = 0; i < colorKeys.Length; i++)
            {
                var color = colorKeys[i].color;
                color = toOverride ? GetColor(color) : color;
                colorKeys[i] = new GradientColorKey(color, colorKeys[i].time);
            }

            paletteGradient.mode = gradient.mode;
            paletteGradient.alphaKeys = gradient.alphaKeys;
            paletteGradient.colorKeys = colorKeys;
        }
    }
}
