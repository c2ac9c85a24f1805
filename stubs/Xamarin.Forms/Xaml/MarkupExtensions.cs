// Stand-in for the markup extensions Xamarin.Forms' XAML offers and the project's XAML uses: Binding, StaticResource,
// DynamicResource, x:Reference, x:Type, OnPlatform, OnIdiom and RelativeSource. Written from the .xaml files.
namespace Xamarin.Forms.Xaml
{
    [ContentProperty(nameof(Path))]
    public sealed class BindingExtension : IMarkupExtension
    {
        /// <summary>
        /// Xamarin.Forms' BindingExtension also has TargetNullValue, FallbackValue and
        /// UpdateSourceEventName. This stub has none of them.
        /// </summary>
        public string Path { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
            => new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source);
    }

    /// <summary>A resource of the enclosing elements or the application; a key defined nowhere throws.</summary>
    [ContentProperty(nameof(Key))]
    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
            => ((XamlServiceProvider)serviceProvider).Loader.FindResource(Key)
               ?? throw new XamlParseException($"StaticResource not found for key {Key}");
    }

    [ContentProperty(nameof(Key))]
    public sealed class DynamicResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) => new DynamicResourceValue(Key);
    }

    [ContentProperty(nameof(Name))]
    public sealed class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
            => ((XamlServiceProvider)serviceProvider).Loader.FindName(Name)
               ?? throw new XamlParseException($"x:Reference: no element named {Name}");
    }

    [ContentProperty(nameof(TypeName))]
    public sealed class TypeExtension : IMarkupExtension
    {
        public string TypeName { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var sp = (XamlServiceProvider)serviceProvider;
            return sp.Loader.ResolveTypeName(TypeName, sp.Context);
        }
    }

    /// <summary>
    /// This stub has no Mode, no AncestorLevel and no content property, so a positional form such
    /// as {RelativeSource Self} throws when parsed. Xamarin.Forms' RelativeSourceExtension has both
    /// properties and takes Mode as its content property.
    /// </summary>
    public sealed class RelativeSourceExtension : IMarkupExtension
    {
        public Type AncestorType { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) => new RelativeBindingSource(AncestorType);
    }

    /// <summary>The platform here is UWP (Windows): WinPhone's value, else Default, converted to the target's type.</summary>
    public sealed class OnPlatformExtension : IMarkupExtension
    {
        public object Default { get; set; }
        public object Android { get; set; }
        public object iOS { get; set; }
        public object WinPhone { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) => Target.Convert(serviceProvider, WinPhone ?? Default);
    }

    /// <summary>The idiom here is Desktop: its value, else Default, converted to the target's type.</summary>
    public sealed class OnIdiomExtension : IMarkupExtension
    {
        public object Default { get; set; }
        public object Phone { get; set; }
        public object Tablet { get; set; }
        public object Desktop { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) => Target.Convert(serviceProvider, Desktop ?? Default);
    }

    internal static class Target
    {
        public static object Convert(IServiceProvider serviceProvider, object value)
        {
            var sp = (XamlServiceProvider)serviceProvider;
            if (sp.TargetType == null || value == null) return value;
            var member = (sp.TargetProperty as BindableProperty)?.PropertyName ?? (sp.TargetProperty as System.Reflection.PropertyInfo)?.Name;
            return sp.Loader.Convert(value, sp.TargetType, member, sp.Context);
        }
    }
}
