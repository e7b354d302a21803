// Stand-in for the phone's colours, brushes, shapes, gestures and value converters: values only, nothing drawn.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public override string ToString() => string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    public class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get; set; }

        public override string ToString() => Color.ToString();
    }
}

namespace System.Windows.Shapes
{
    public class Ellipse : FrameworkElement
    {
        public Media.Brush Fill { get; set; }
    }
}

namespace System.Windows.Controls
{
    // The app names this namespace; none of its controls run here.
    public enum Orientation { Vertical, Horizontal }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : EventArgs
    {
        public GestureEventArgs(Point position) { Position = position; }

        public Point Position { get; private set; }

        /// <summary>
        /// The relativeTo argument is ignored and the stored position is returned as is, whereas
        /// the phone's GestureEventArgs gives the position relative to that element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) => Position;
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}
