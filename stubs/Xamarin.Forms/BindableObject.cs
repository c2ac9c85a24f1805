// Stand-in for Xamarin.Forms' bindable property system: BindableObject, BindableProperty, Binding (dotted Path, Mode,
// Converter, StringFormat, Source, RelativeSource), the binding expressions that follow INotifyPropertyChanged and
// write input values back, Command and IValueConverter. Written from the project's C# and XAML callers.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    /// <summary>
    /// Each object stores its bindable property values, and values set by a style rank below local
    /// ones. A binding expression walks a dotted path from the binding context, from a given source
    /// or from a relative ancestor, and listens for changes along that path. It pushes converted
    /// values into the target and, for two-way bindings, writes target changes back to the last
    /// object on the path.
    /// </summary>
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    internal enum SetOrigin { Local, Binding, Style }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
        {
            if (defaultValue == null && returnType.IsValueType) defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                Changed = propertyChanged
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        readonly HashSet<BindableProperty> _styled = new HashSet<BindableProperty>();
        internal readonly Dictionary<BindableProperty, BindingExpression> Bindings = new Dictionary<BindableProperty, BindingExpression>();
        object _context;
        bool _contextSet;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => _context;
            set { _contextSet = true; SetContext(value); }
        }

        internal void InheritContext(object context) { if (!_contextSet) SetContext(context); }

        void SetContext(object context)
        {
            if (ReferenceEquals(_context, context)) return;
            _context = context;
            foreach (var b in Bindings.Values.ToList()) b.Apply();
            OnBindingContextChanged();
            OnPropertyChanged(nameof(BindingContext));
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        public object GetValue(BindableProperty property)
            => _values.TryGetValue(property, out var v) ? v : property.DefaultValue;

        /// <summary>
        /// Xamarin converts the value to the property's return type and, when it cannot, logs a
        /// warning and keeps the old value; this stub stores any value unchecked, so a wrongly
        /// typed one fails only later, in a typed getter's cast.
        /// </summary>
        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, SetOrigin.Local);

        internal bool IsSet(BindableProperty property) => _values.ContainsKey(property);

        internal void SetValueCore(BindableProperty property, object value, SetOrigin origin)
        {
            if (origin == SetOrigin.Style && _values.ContainsKey(property) && !_styled.Contains(property)) return;
            Bindings.TryGetValue(property, out var binding);
            if (origin == SetOrigin.Local && binding != null && binding.Mode != BindingMode.TwoWay && binding.Mode != BindingMode.OneWayToSource)
            {
                binding.Detach();
                Bindings.Remove(property);
                binding = null;
            }
            var old = GetValue(property);
            _values[property] = value;
            if (origin == SetOrigin.Style) _styled.Add(property); else _styled.Remove(property);
            if (Equals(old, value)) return;
            if (origin != SetOrigin.Binding && binding != null) binding.WriteBack(value); // as Xamarin: the source first, then the change handlers
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            RemoveBinding(targetProperty);
            // Xamarin accepts any BindingBase here; this stub casts to Binding, so any other
            // binding type throws InvalidCastException.
            var expression = new BindingExpression(this, targetProperty, (Binding)binding);
            Bindings[targetProperty] = expression;
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (Bindings.TryGetValue(property, out var old)) { old.Detach(); Bindings.Remove(property); }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path,
            BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter;
            StringFormat = stringFormat; Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    /// <summary>The nearest ancestor of a type; when the type is no element, the nearest ancestor's binding context of that type.</summary>
    public sealed class RelativeBindingSource
    {
        /// <summary>
        /// Xamarin's RelativeBindingSource also takes a mode and an ancestor level; this stub has
        /// only the ancestor type and always takes the nearest match.
        /// </summary>
        public RelativeBindingSource(Type ancestorType) { AncestorType = ancestorType; }
        public Type AncestorType { get; }
    }

    /// <summary>A binding applied to one target property: walks the dotted path from its source, listens to every
    /// object along it, pushes the converted value to the target and, two-way, writes target changes back.</summary>
    internal sealed class BindingExpression
    {
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> Props = new ConcurrentDictionary<(Type, string), PropertyInfo>();
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly Binding _binding;
        readonly string[] _parts;
        readonly List<(INotifyPropertyChanged Source, int Part)> _listened = new List<(INotifyPropertyChanged, int)>();
        object _leaf;
        PropertyInfo _leafProperty;
        bool _applied;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            _target = target; _property = property; _binding = binding;
            var path = (binding.Path ?? "").Trim();
            _parts = path == "" || path == "." ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
        }

        public BindingMode Mode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;

        public bool IsRelative => _binding.Source is RelativeBindingSource;

        internal static PropertyInfo FindProperty(Type type, string name) => Props.GetOrAdd((type, name), k =>
        {
            for (var t = k.Item1; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(k.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            foreach (var i in k.Item1.GetInterfaces())
            {
                var p = i.GetProperty(k.Item2);
                if (p != null) return p;
            }
            return null;
        });

        object Source()
        {
            if (_binding.Source is RelativeBindingSource rel)
            {
                bool context = !typeof(Element).IsAssignableFrom(rel.AncestorType);
                for (var e = (_target as Element)?.Parent; e != null; e = e.Parent)
                {
                    var candidate = context ? e.BindingContext : e;
                    if (rel.AncestorType.IsInstanceOfType(candidate)) return candidate;
                }
                return null;
            }
            return _binding.Source ?? _target.BindingContext;
        }

        public void Apply()
        {
            Detach();
            var source = Source();
            if (source == null && !_applied) return;
            object value = source;
            _leaf = null; _leafProperty = null;
            for (int i = 0; i < _parts.Length && value != null; i++)
            {
                if (Mode != BindingMode.OneTime && value is INotifyPropertyChanged npc)
                {
                    npc.PropertyChanged += OnSourceChanged;
                    _listened.Add((npc, i));
                }
                var prop = FindProperty(value.GetType(), _parts[i]);
                if (i == _parts.Length - 1) { _leaf = value; _leafProperty = prop; }
                value = prop?.GetValue(value);
            }
            _applied = true;
            if (Mode == BindingMode.OneWayToSource) return;
            if (_binding.Converter != null)
                value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentCulture);
            if (_binding.StringFormat != null && value != null) value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, value);
            // Xamarin falls back to the binding's TargetNullValue or FallbackValue first; this
            // stub's Binding has neither, so a null or unconvertible value always gives the
            // property's default.
            if (value == null || !XamlConvert.TryConvert(value, _property.ReturnType, null, null, out value)) value = _property.DefaultValue;
            _target.SetValueCore(_property, value, SetOrigin.Binding);
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_listened.Any(l => ReferenceEquals(l.Source, sender) && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _parts[l.Part]))) return;
            if (Device.IsInvokeRequired) Device.BeginInvokeOnMainThread(Apply); else Apply();
        }

        public void WriteBack(object value)
        {
            if (_leaf == null || _leafProperty == null || !_leafProperty.CanWrite) return;
            if (_binding.Converter != null)
                value = _binding.Converter.ConvertBack(value, _leafProperty.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentCulture);
            if (!XamlConvert.TryConvert(value, _leafProperty.PropertyType, null, null, out value)) return;
            _leafProperty.SetValue(_leaf, value);
        }

        public void Detach()
        {
            foreach (var l in _listened) l.Source.PropertyChanged -= OnSourceChanged;
            _listened.Clear();
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute; }

        /// <summary>
        /// Xamarin's Command keeps these handlers and raises them from ChangeCanExecute; this stub
        /// drops every handler.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } } // the project never asks a command to re-check
        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => _execute(parameter);
    }
}
