// Stand-in for Silverlight's System.Windows.Media (brushes and colours), and one type for each
// namespace that the app's files import without using.
using System.ComponentModel;
using System.Globalization;

namespace System.Windows.Media
{
    public abstract class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    [TypeConverter(typeof(ColorConverter))]
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
    }

    /// <summary>XAML text "#AARRGGBB", "#RRGGBB" or a Colors name.</summary>
    public class ColorConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = (string)value;
            if (!text.StartsWith("#"))
                return typeof(Colors).GetProperty(text).GetValue(null);
            uint argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            return Color.FromArgb(text.Length == 9 ? (byte)(argb >> 24) : (byte)255, (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}

namespace System.Windows.Documents
{
    public class Run { }
}

namespace System.Windows.Ink
{
    public class Stroke { }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard { }
}
