using System.Windows.Media;

namespace Launcher.Extension.Utils
{
    public static class ColorExt
    {
        /// <summary>
        /// Input must be a form BrushConverter accepts, such as "#FF0000" or a colour name. No "#"
        /// is added here, and bad input throws.
        /// </summary>
        public static SolidColorBrush GetBrushFromHex(this string hex)
        {
            return (SolidColorBrush)(new BrushConverter().ConvertFrom(hex));
        }

        /// <summary>
        /// Prepends "#" when absent, so "FF0000" and "#FF0000" give the same colour. Malformed
        /// input throws from the converter.
        /// </summary>
        public static Color GetColorFromHex(this string hex)
        {
            if(!hex.Contains("#"))
                hex = "#" + hex;
            return (Color)ColorConverter.ConvertFromString(hex);
        }
    }
}
