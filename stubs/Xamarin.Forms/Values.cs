// Stand-in for Xamarin.Forms' value types and small helpers used by the project's C# and XAML: Color, Thickness,
// GridLength, LayoutOptions, Easing, ImageSource, Keyboard, OnPlatform<T>, OnIdiom<T>, SolidColorBrush, the enums
// of the properties the XAML sets, ContentPropertyAttribute and XamlCompilationAttribute. Written from the callers.
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public readonly struct Color : IEquatable<Color>
    {
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color WhiteSmoke = FromRgb(245, 245, 245);
        public static readonly Color LightGray = FromRgb(211, 211, 211);

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        /// <summary>#RGB, #ARGB, #RRGGBB or #AARRGGBB.</summary>
        public static Color FromHex(string hex)
        {
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "FF" + hex;
            // Text that is not hex makes uint.Parse throw, and a null string throws on Trim.
            // Xamarin.Forms instead returns Color.Default for text it cannot read.
            uint v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, (int)(v >> 24));
        }

        public static implicit operator Color(System.Drawing.Color c) => FromRgba(c.R, c.G, c.B, c.A);

        public bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => $"[Color: A={A}, R={R}, G={G}, B={B}]";
    }

    public readonly struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
        public static implicit operator Thickness(double uniform) => new Thickness(uniform);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public readonly struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double value) => new GridLength(value);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public readonly struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    /// <summary>The animations complete at once, so an easing is only a name here.</summary>
    public class Easing
    {
        public static readonly Easing Linear = new Easing(), CubicIn = new Easing(), CubicOut = new Easing();
    }

    /// <summary>An embedded image by name. There are no pixels: the text host shows its name.</summary>
    public class ImageSource
    {
        internal string Name;
        /// <summary>
        /// Only the resource name is kept. The assembly argument is ignored, and nothing is loaded
        /// from it, unlike Xamarin.Forms, which reads the named embedded stream from that assembly.
        /// </summary>
        public static ImageSource FromResource(string resource, Assembly sourceAssembly = null) => new ImageSource { Name = resource };
        public override string ToString() => Name;
    }

    public sealed class Keyboard
    {
        readonly string _name;
        Keyboard(string name) { _name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public override string ToString() => _name;
    }

    /// <summary>A value per platform; the platform here is UWP (Windows), which takes WinPhone's value, else Default.</summary>
    public class OnPlatform<T>
    {
        readonly Dictionary<string, T> _values = new Dictionary<string, T>();
        T Get(string p) => _values.TryGetValue(p, out var v) ? v : default;
        public T Default { get => Get("Default"); set => _values["Default"] = value; }
        public T Android { get => Get("Android"); set => _values["Android"] = value; }
        public T iOS { get => Get("iOS"); set => _values["iOS"] = value; }
        public T WinPhone { get => Get("WinPhone"); set => _values["WinPhone"] = value; }

        public static implicit operator T(OnPlatform<T> p)
        {
            foreach (var key in new[] { "WinPhone", "Default" })
                if (p._values.TryGetValue(key, out var v)) return v;
            return default;
        }
    }

    /// <summary>A value per device idiom; the idiom here is Desktop, which falls back to Default.</summary>
    public class OnIdiom<T>
    {
        readonly Dictionary<TargetIdiom, T> _values = new Dictionary<TargetIdiom, T>();
        T _default;
        bool _hasDefault;
        T Get(TargetIdiom i) => _values.TryGetValue(i, out var v) ? v : default;
        public T Phone { get => Get(TargetIdiom.Phone); set => _values[TargetIdiom.Phone] = value; }
        public T Tablet { get => Get(TargetIdiom.Tablet); set => _values[TargetIdiom.Tablet] = value; }
        public T Desktop { get => Get(TargetIdiom.Desktop); set => _values[TargetIdiom.Desktop] = value; }
        public T Default { get => _default; set { _default = value; _hasDefault = true; } }

        public static implicit operator T(OnIdiom<T> o)
            => o._values.TryGetValue(Device.Idiom, out var v) ? v : o._hasDefault ? o._default : default;
    }

    public class SolidColorBrush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum StackOrientation { Vertical, Horizontal }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum SelectionMode { None, Single, Multiple }
    public enum ItemSizingStrategy { MeasureAllItems, MeasureFirstItem }
    public enum ItemsUpdatingScrollMode { KeepItemsInView, KeepScrollOffset, KeepLastItemInView }
    public enum ItemsLayoutOrientation { Vertical, Horizontal }
    public enum FlexDirection { Column, ColumnReverse, Row, RowReverse }
    public enum FlexWrap { NoWrap, Wrap, Reverse }
    public enum FlexJustify { Start = 1, Center, End, SpaceBetween, SpaceAround, SpaceEvenly }
    public enum FlexAlignItems { Stretch, Center, Start, End }
    public enum FlexAlignContent { Stretch, Center, Start, End, SpaceBetween, SpaceAround, SpaceEvenly }
}

namespace Xamarin.Forms.Xaml
{
    [Flags] public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }
}
