/*
 * Maps each AccentColor value to a ready-made solid brush. The brushes are built once, when the
 * class is first used, from packed 32-bit ARGB literals through two private uint extension
 * methods.
 */
namespace CarTracking.Extensions
{
    using CarTracking.ViewModel;
    using GalaSoft.MvvmLight.Ioc;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/windows/apps/hh202915.aspx
    /// </summary>
    public static class AccentColorsExtensions
    {
        /// <summary>
        /// Public, static and mutable, so each brush here is a single instance shared by every user
        /// of the table. A duplicate key in this initializer would make Dictionary.Add throw while
        /// the type initializes.
        /// </summary>
        public static Dictionary<AccentColor, SolidColorBrush> Colors=new Dictionary<AccentColor, SolidColorBrush>(){
            {
              AccentColor.Black,  0xff000000.ToSolidColorBrush()
            },
            {
              AccentColor.Lime,  0xffa4c400.ToSolidColorBrush()
            },
            {
              AccentColor.Green,  0xff60a917.ToSolidColorBrush()
            },
            {
              AccentColor.Emerald,  0xff008a00.ToSolidColorBrush()
            },
            {
              AccentColor.Teal,  0xff00aba9.ToSolidColorBrush()
            },
            {
              AccentColor.Cyan,  0xff1ba1e2.ToSolidColorBrush()
            },
            {
              AccentColor.Cobalt,  0xff0050ef.ToSolidColorBrush()
            },
            {
              AccentColor.Indigo,  0xff6a00ff.ToSolidColorBrush()
            },
            {
              AccentColor.Violet,  0xffaa00ff.ToSolidColorBrush()
            },
            {
              AccentColor.Pink,  0xfff472d0.ToSolidColorBrush()
            },
            {
              AccentColor.Magenta,  0xffd80073.ToSolidColorBrush()
            },
            {
              AccentColor.Crimson,  0xffa20025.ToSolidColorBrush()
            },
            {
              AccentColor.Red,  0xffe51400.ToSolidColorBrush()
            },
            {
              AccentColor.Orange,  0xfffa6800.ToSolidColorBrush()
            },
            {
              AccentColor.Amber,  0xfff0a30a.ToSolidColorBrush()
            },
            {
              AccentColor.Yellow,  0xffe3c800.ToSolidColorBrush()
            },
            {
              AccentColor.Brown,  0xff825a2c.ToSolidColorBrush()
            },
            {
              AccentColor.Olive,  0xff6d8764.ToSolidColorBrush()
            },
            {
              AccentColor.Stell,  0xff647687.ToSolidColorBrush()
            },
            {
              AccentColor.Mauve,  0xff76608a.ToSolidColorBrush()
            },
            {
              AccentColor.Taupe,  0xff87794e.ToSolidColorBrush()
            },
        };

        /// <summary>
        /// Splits a packed 0xAARRGGBB value by masking each byte and shifting it down; for example,
        /// 0x80112233 gives alpha 0x80, red 0x11, green 0x22 and blue 0x33. The top byte is alpha,
        /// so a literal written without it, as 0x00RRGGBB, would give a fully transparent colour.
        /// </summary>
        private static Color ToColor(this uint argb)
        {
            return Color.FromArgb((byte)((argb & 0xff000000) >> 0x18),
                          (byte)((argb & 0xff0000) >> 0x10),
                          (byte)((argb & 0xff00) >> 8),
                          (byte)(argb & 0xff));
        }

        /// <summary>
        /// Private, so these conversions can only be reached from inside this class, such as the
        /// table's initializer.
        /// </summary>
        private static SolidColorBrush ToSolidColorBrush(this uint argb)
        {
            return new SolidColorBrush(argb.ToColor());
        }
    }
}
