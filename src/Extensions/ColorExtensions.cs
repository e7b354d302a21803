/*
 * Brush helpers that return a new opaque brush whose RGB channels are each 255 minus the source's,
 * so red (255,0,0) becomes cyan (0,255,255).
 */
namespace CarTracking.Extensions
{
    using System.Windows.Media;

    public static class ColorExtensions
    {
        public static SolidColorBrush InvertColor(this SolidColorBrush c)
        {
            byte r = (byte)(255 - c.Color.R);
            byte g = (byte)(255 - c.Color.G);
            byte b = (byte)(255 - c.Color.B);
            return new SolidColorBrush(Color.FromArgb(255,r, g, b));
        }

        public static SolidColorBrush InvertColor(this Brush b)
        {
            // The cast throws InvalidCastException for any brush other than a SolidColorBrush,
            // such as a gradient.
            return ((SolidColorBrush)b).InvertColor();
        }
    }
}
