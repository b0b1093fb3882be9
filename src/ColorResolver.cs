using UnityEngine;

namespace Melretec
{
    public static class ColorResolver
    {
        /// <summary>
        /// Moves the colour toward black by amount (0 to 1), keeping its alpha.
        /// </summary>
        public static Color DarkenColor(Color color, float amount)
        {
            var darkened = Color.Lerp(color, Color.black, amount);
            darkened.a = color.a;
            return darkened;
        }
    }
}
