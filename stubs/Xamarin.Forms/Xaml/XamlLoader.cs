// Stand-in for Xamarin.Forms.Xaml's run-time XAML loading: LoadFromXaml builds the element tree of an x:Class from its
// embedded .xaml (types by xmlns, attribute values converted to the property's type, content properties and
// collections, attached properties, events, x:Key/x:Name/x:TypeArguments, DataTemplates built on demand) and the markup
// extensions Binding, StaticResource, DynamicResource, x:Reference, x:Type, OnPlatform, OnIdiom, RelativeSource plus
// the project's own IMarkupExtension classes. Written from the project's .xaml files and their code-behind.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }

    /// <summary>
    /// This stub carries only a message and an inner exception. Xamarin.Forms' XamlParseException
    /// also reports the line and position of the failing XML node.
    /// </summary>
    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception inner = null) : base(message, inner) { }
    }

    public static class Extensions
    {
        static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> ByClass = new ConcurrentDictionary<Assembly, Dictionary<string, string>>();

        /// <summary>Loads the embedded .xaml whose x:Class is callingType into view (what InitializeComponent calls).</summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var asm = callingType.Assembly;
            var map = ByClass.GetOrAdd(asm, a =>
            {
                var found = new Dictionary<string, string>();
                foreach (var name in a.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                {
                    using var reader = new StreamReader(a.GetManifestResourceStream(name));
                    var text = reader.ReadToEnd();
                    var m = Regex.Match(text, "x:Class\\s*=\\s*\"([^\"]+)\"");
                    if (m.Success) found[m.Groups[1].Value] = text;
                }
                return found;
            });
            if (!map.TryGetValue(callingType.FullName, out var xaml))
                throw new XamlParseException($"No embedded .xaml with x:Class=\"{callingType.FullName}\" in {asm.GetName().Name}.");
            new XamlLoader(view, asm, null, null, view).LoadRoot(xaml);
            return view;
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlLoader(view, view.GetType().Assembly, null, null, view).LoadRoot(xaml);
            return view;
        }
    }

    internal sealed class DynamicResourceValue
    {
        public DynamicResourceValue(string key) { Key = key; }
        public string Key { get; }
    }

    internal sealed class XamlServiceProvider : IServiceProvider, IProvideValueTarget
    {
        public XamlLoader Loader;
        public XElement Context;
        public object TargetObject { get; set; }
        public object TargetProperty { get; set; }
        public Type TargetType;
        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
    }

    internal sealed class XamlLoader
    {
        internal const string FormsNs = "http://xamarin.com/schemas/2014/forms", XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        /// <summary>
        /// Only these three x: names map straight to a type here. Xamarin.Forms also maps x:String,
        /// x:Int32, x:Boolean and the other XAML language primitives, which this stub instead looks
        /// up as Xamarin.Forms types.
        /// </summary>
        static readonly Dictionary<string, Type> XTypes = new Dictionary<string, Type>
        {
            ["Double"] = typeof(double), ["Reference"] = typeof(ReferenceExtension), ["Type"] = typeof(TypeExtension),
        };

        readonly object _root, _handlerTarget;
        readonly Assembly _assembly;
        readonly List<object> _scope = new List<object>();
        readonly object[] _outerScope;
        readonly NameScope _names;
        readonly Stack<Type> _styleTargets = new Stack<Type>();

        public XamlLoader(object root, Assembly assembly, object[] outerScope, NameScope outerNames, object handlerTarget)
        {
            _root = root; _assembly = assembly; _outerScope = outerScope ?? new object[0];
            _names = new NameScope(outerNames); _handlerTarget = handlerTarget;
        }

        public void LoadRoot(string xaml)
        {
            var doc = XDocument.Parse(xaml);
            if (_root is Element e) e.NameScope = _names;
            try { Build(doc.Root, _root); }
            catch (XamlParseException) { throw; }
            catch (Exception ex) { throw new XamlParseException($"{_root.GetType().FullName}: {ex.Message}", ex); }
        }

        object BuildTemplate(XElement e)
        {
            var content = Build(e, null);
            if (content is Element el) el.NameScope = _names;
            return content;
        }

        // ---- elements ----

        object Build(XElement e, object existing, XamlServiceProvider target = null)
        {
            var type = existing?.GetType() ?? ResolveElementType(e);
            if (type == typeof(DataTemplate)) return BuildDataTemplate(e);
            bool textOnly = !e.HasElements && !string.IsNullOrWhiteSpace(e.Value);
            if (existing == null && textOnly && (type.IsValueType || type == typeof(string) || ContentPropertyName(type) == null))
                return Convert(e.Value.Trim(), type, null, e);
            object obj;
            try { obj = existing ?? Activator.CreateInstance(type, true); }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
            var name = (string)e.Attribute(XName.Get("Name", XNs));
            if (name != null)
            {
                _names.Register(name, obj);
                if (obj is Element el) el.XName = name;
                if (obj is VisualState vs) vs.Name = name;
                if (obj is VisualStateGroup vg) vg.Name = name;
            }
            _scope.Add(obj);
            try
            {
                foreach (var a in e.Attributes())
                {
                    if (a.IsNamespaceDeclaration || a.Name.NamespaceName != "") continue;
                    SetMember(obj, a.Name.LocalName, a.Value, e);
                }
                if (obj is Style style) _styleTargets.Push(style.TargetType);
                var contentChildren = new List<XElement>();
                foreach (var c in e.Elements())
                {
                    if (IsIgnorable(c)) continue;
                    if (c.Name.LocalName.Contains('.')) SetPropertyElement(obj, c);
                    else contentChildren.Add(c);
                }
                if (contentChildren.Count > 0) SetContent(obj, contentChildren, e);
                else if (textOnly && ContentPropertyName(type) is string cp) SetMember(obj, cp, e.Value.Trim(), e);
                if (obj is Style) _styleTargets.Pop();
            }
            finally { _scope.RemoveAt(_scope.Count - 1); }

            if (obj is Setter setter && setter.Value is string s && setter.Property != null)
                setter.Value = Convert(s, setter.Property.ReturnType, setter.Property.PropertyName, e);
            // Implicit styles are applied once, while loading, and only on an exact type match,
            // from resources already in the loader's scope or in the application's resources.
            // Xamarin.Forms resolves them through the element's parents at run time and honours
            // ApplyToDerivedTypes.
            if (obj is VisualElement ve && existing == null && !ve.IsSet(VisualElement.StyleProperty)
                && FindResource(type.FullName) is Style implicitStyle && implicitStyle.TargetType == type)
                ve.Style = implicitStyle;
            if (obj is IMarkupExtension ext && existing == null)
                return ext.ProvideValue(target ?? new XamlServiceProvider { Loader = this, Context = e });
            return obj;
        }

        object BuildDataTemplate(XElement e)
        {
            var content = e.Elements().FirstOrDefault(c => !IsIgnorable(c));
            var scope = _outerScope.Concat(_scope).ToArray();
            var names = _names;
            var template = new DataTemplate();
            if (content != null)
                template.LoadTemplate = () => new XamlLoader(null, _assembly, scope, names, _handlerTarget).BuildTemplate(content);
            return template;
        }

        /// <summary>
        /// Any element in a namespace other than these is skipped silently, whether or not
        /// mc:Ignorable lists that namespace. Xamarin.Forms skips only namespaces that mc:Ignorable
        /// declares.
        /// </summary>
        bool IsIgnorable(XElement e)
        {
            var ns = e.Name.NamespaceName;
            return ns != FormsNs && ns != XNs && !ns.StartsWith("clr-namespace:") && !ns.StartsWith("using:");
        }

        void SetPropertyElement(object obj, XElement c)
        {
            var dot = c.Name.LocalName.IndexOf('.');
            var ownerName = c.Name.LocalName.Substring(0, dot);
            var owner = obj.GetType().Name.Split('`')[0] == ownerName ? obj.GetType() : ResolveType(c.Name.NamespaceName, ownerName, 0);
            var prop = c.Name.LocalName.Substring(dot + 1);
            var member = owner.IsInstanceOfType(obj) ? prop : owner.Name + "." + prop;
            var children = c.Elements().Where(x => !IsIgnorable(x)).ToList();
            if (children.Count == 0) SetMember(obj, member, c.Value.Trim(), c, owner);
            else AssignChildren(obj, member, children, c, owner);
        }

        void SetContent(object obj, List<XElement> children, XElement e)
        {
            if (obj is ResourceDictionary rd) { foreach (var c in children) AddResource(rd, c); return; }
            var cp = ContentPropertyName(obj.GetType());
            if (cp != null) { AssignChildren(obj, cp, children, e, null); return; }
            if (obj is IList list) { foreach (var c in children) list.Add(Build(c, null)); return; }
            throw new XamlParseException($"{obj.GetType().Name} has no content property for <{children[0].Name.LocalName}>.");
        }

        void AssignChildren(object obj, string member, List<XElement> children, XElement ctx, Type owner)
        {
            var (bp, pi) = FindMember(obj, member, ctx, owner);
            var type = pi?.PropertyType ?? bp?.ReturnType ?? throw new XamlParseException($"No property {member} on {obj.GetType().Name}.");
            if (type == typeof(ResourceDictionary) && !(children.Count == 1 && ResolveElementType(children[0]) == typeof(ResourceDictionary)))
            {
                var rd = (ResourceDictionary)(pi != null ? pi.GetValue(obj) : ((BindableObject)obj).GetValue(bp)) ?? new ResourceDictionary();
                Assign(obj, bp, pi, rd, member, ctx);
                _scope.Add(rd);
                try { foreach (var c in children) AddResource(rd, c); }
                finally { _scope.RemoveAt(_scope.Count - 1); }
                return;
            }
            foreach (var c in children)
            {
                var target = new XamlServiceProvider { Loader = this, Context = c, TargetObject = obj, TargetProperty = (object)bp ?? pi, TargetType = type };
                var value = Build(c, null, target);
                var current = pi != null ? pi.GetValue(obj) : bp != null ? ((BindableObject)obj).GetValue(bp) : null;
                if (current is IList list && !(value is BindingBase) && !XamlConvert.TryConvert(value, type, null, null, out _)) list.Add(value);
                else Assign(obj, bp, pi, value, member, ctx);
            }
        }

        void AddResource(ResourceDictionary rd, XElement c)
        {
            var key = (string)c.Attribute(XName.Get("Key", XNs));
            var value = Build(c, null);
            if (key != null) rd[key] = value;
            else if (value is Style s) rd.Add(s);
            else throw new XamlParseException($"Resource <{c.Name.LocalName}> has no x:Key.");
        }

        // ---- members ----

        (BindableProperty, PropertyInfo) FindMember(object obj, string member, XElement ctx, Type owner = null)
        {
            var dot = member.IndexOf('.');
            if (dot > 0)
            {
                owner ??= ResolveTypeName(member.Substring(0, dot), ctx);
                var name = member.Substring(dot + 1);
                if (!owner.IsInstanceOfType(obj))
                    return (StaticProperty(owner, name) ?? throw new XamlParseException($"No attached property {member}."), null);
                member = name;
            }
            var t = obj.GetType();
            return (StaticProperty(t, member), BindingExpression.FindProperty(t, member));
        }

        static BindableProperty StaticProperty(Type t, string name)
            => t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

        void SetMember(object obj, string member, string text, XElement ctx, Type owner = null)
        {
            if (!member.Contains('.') && obj.GetType().GetEvent(member) is EventInfo ev)
            {
                var method = _handlerTarget.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                             ?? throw new XamlParseException($"No method {text} on {_handlerTarget.GetType().Name} for event {member}.");
                ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, _handlerTarget, method));
                return;
            }
            var (bp, pi) = FindMember(obj, member, ctx, owner);
            if (bp == null && pi == null) throw new XamlParseException($"No property {member} on {obj.GetType().Name}.");
            object value = text;
            if (text.StartsWith("{") && !text.StartsWith("{}"))
                value = ParseMarkup(text, new XamlServiceProvider { Loader = this, Context = ctx, TargetObject = obj, TargetProperty = (object)bp ?? pi, TargetType = pi?.PropertyType ?? bp.ReturnType });
            else if (text.StartsWith("{}")) value = text.Substring(2);
            Assign(obj, bp, pi, value, member, ctx);
        }

        void Assign(object obj, BindableProperty bp, PropertyInfo pi, object value, string member, XElement ctx)
        {
            if (value is BindingBase binding && !(pi != null && typeof(BindingBase).IsAssignableFrom(pi.PropertyType)))
            {
                if (bp == null || !(obj is BindableObject bo)) throw new XamlParseException($"{member} on {obj.GetType().Name} is not a bindable property.");
                bo.SetBinding(bp, binding);
                return;
            }
            if (value is DynamicResourceValue dyn && !(obj is Setter))
            {
                if (bp == null || !(obj is Element el)) throw new XamlParseException($"{member} on {obj.GetType().Name} cannot take a DynamicResource.");
                el.SetDynamicResource(bp, dyn.Key);
                return;
            }
            var type = pi?.PropertyType ?? bp.ReturnType;
            if (!(obj is Setter && member == nameof(Setter.Value))) value = Convert(value, type, member, ctx);
            if (pi != null && pi.CanWrite && pi.SetMethod.IsPublic) pi.SetValue(obj, value);
            else if (bp != null) ((BindableObject)obj).SetValue(bp, value);
            else throw new XamlParseException($"{member} on {obj.GetType().Name} cannot be set.");
        }

        internal object Convert(object value, Type type, string member, XElement ctx)
        {
            if (value is string s && type == typeof(BindableProperty)) return SetterProperty(s, ctx);
            if (XamlConvert.TryConvert(value, type, member, t => ResolveTypeName(t, ctx), out var result)) return result;
            throw new XamlParseException($"Cannot convert '{value}' to {type.Name} for {member}.");
        }

        BindableProperty SetterProperty(string name, XElement ctx)
        {
            var dot = name.IndexOf('.');
            var owner = dot > 0 ? ResolveTypeName(name.Substring(0, dot), ctx) : _styleTargets.FirstOrDefault(t => t != null);
            if (owner == null) throw new XamlParseException($"Setter property {name} has no target type.");
            return StaticProperty(owner, dot > 0 ? name.Substring(dot + 1) : name)
                   ?? throw new XamlParseException($"No bindable property {name} on {owner.Name}.");
        }

        // ---- resources and names ----

        internal object FindResource(string key)
        {
            foreach (var o in _outerScope.Concat(_scope).Reverse())
            {
                var rd = o as ResourceDictionary ?? (o as Element)?.ResourcesField;
                if (rd != null && rd.TryGetValue(key, out var v)) return v;
            }
            object app = null;
            return Application.Current?.ResourcesField?.TryGetValue(key, out app) == true ? app : null;
        }

        internal object FindName(string name) => _names.Find(name);

        // ---- types ----

        Type ResolveElementType(XElement e)
        {
            var args = (string)e.Attribute(XName.Get("TypeArguments", XNs));
            if (args == null) return ResolveType(e.Name.NamespaceName, e.Name.LocalName, 0);
            var typeArgs = args.Split(',').Select(a => ResolveTypeName(a.Trim(), e)).ToArray();
            return ResolveType(e.Name.NamespaceName, e.Name.LocalName, typeArgs.Length).MakeGenericType(typeArgs);
        }

        internal Type ResolveTypeName(string qualified, XElement ctx, bool markup = false)
        {
            var colon = qualified.IndexOf(':');
            var ns = colon < 0 ? ctx.GetDefaultNamespace().NamespaceName : ctx.GetNamespaceOfPrefix(qualified.Substring(0, colon))?.NamespaceName
                     ?? throw new XamlParseException($"Unknown xmlns prefix in {qualified}.");
            return ResolveType(ns, qualified.Substring(colon + 1), 0, markup);
        }

        Type ResolveType(string ns, string name, int arity, bool markup = false)
        {
            var suffix = arity > 0 ? "`" + arity : "";
            var names = markup ? new[] { name + "Extension", name } : new[] { name, name + "Extension" };
            if (ns == XNs && XTypes.TryGetValue(name, out var xt)) return xt;
            IEnumerable<string> fullNames;
            IEnumerable<Assembly> assemblies;
            if (ns == FormsNs || ns == XNs)
            {
                fullNames = names.SelectMany(n => new[] { "Xamarin.Forms." + n + suffix, "Xamarin.Forms.Xaml." + n + suffix });
                assemblies = new[] { typeof(Element).Assembly };
            }
            else if (ns.StartsWith("clr-namespace:") || ns.StartsWith("using:"))
            {
                var parts = ns.Substring(ns.IndexOf(':') + 1).Split(';');
                var clrNs = parts[0].Trim();
                var asmName = parts.Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring(9);
                fullNames = names.Select(n => clrNs + "." + n + suffix);
                var loaded = AppDomain.CurrentDomain.GetAssemblies();
                var named = asmName == null ? _assembly : loaded.FirstOrDefault(a => a.GetName().Name == asmName) ?? TryLoad(asmName);
                assemblies = new[] { named, _assembly }.Where(a => a != null).Concat(loaded);
            }
            else throw new XamlParseException($"Unknown xmlns '{ns}' for {name}.");
            foreach (var full in fullNames)
                foreach (var a in assemblies)
                    if (a.GetType(full) is Type t) return t;
            throw new XamlParseException($"Type {name} not found in xmlns '{ns}'.");
        }

        static Assembly TryLoad(string name)
        {
            try { return Assembly.Load(name); } catch { return null; }
        }

        static string ContentPropertyName(Type t) => t.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;

        // ---- markup extensions ----

        object ParseMarkup(string text, XamlServiceProvider target)
        {
            int pos = 0;
            return ParseExtension(text, ref pos, target);
        }

        object ParseExtension(string s, ref int pos, XamlServiceProvider target)
        {
            pos++; // '{'
            int start = pos;
            while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '}' && s[pos] != ',') pos++;
            var type = ResolveTypeName(s.Substring(start, pos - start), target.Context, markup: true);
            var ext = Activator.CreateInstance(type);
            while (true)
            {
                while (pos < s.Length && (char.IsWhiteSpace(s[pos]) || s[pos] == ',')) pos++;
                if (pos >= s.Length) throw new XamlParseException($"Unterminated markup extension: {s}");
                if (s[pos] == '}') { pos++; break; }
                string name = null;
                int save = pos;
                while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '.' || s[pos] == '_' || s[pos] == ':')) pos++;
                while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
                if (pos < s.Length && s[pos] == '=') { name = s.Substring(save, pos - save).Trim(); pos++; while (char.IsWhiteSpace(s[pos])) pos++; }
                else pos = save;
                name ??= ContentPropertyName(type) ?? throw new XamlParseException($"{type.Name} takes no positional argument: {s}");
                var prop = BindingExpression.FindProperty(type, name) ?? throw new XamlParseException($"No property {name} on {type.Name}.");
                object value;
                if (s[pos] == '{')
                    value = ParseExtension(s, ref pos, new XamlServiceProvider { Loader = this, Context = target.Context, TargetObject = ext, TargetProperty = prop, TargetType = prop.PropertyType });
                else value = ReadValue(s, ref pos);
                prop.SetValue(ext, Convert(value, prop.PropertyType, name, target.Context));
            }
            return ((IMarkupExtension)ext).ProvideValue(target);
        }

        static string ReadValue(string s, ref int pos)
        {
            var sb = new StringBuilder();
            char quote = s[pos] == '\'' || s[pos] == '"' ? s[pos++] : '\0';
            for (; pos < s.Length; pos++)
            {
                char c = s[pos];
                if (c == '\\' && pos + 1 < s.Length) { sb.Append(s[++pos]); continue; }
                if (quote != '\0') { if (c == quote) { pos++; break; } }
                else if (c == ',' || c == '}') break;
                sb.Append(c);
            }
            return quote != '\0' ? sb.ToString() : sb.ToString().Trim();
        }
    }

    /// <summary>Converts XAML text and bound values to a property's type.</summary>
    internal static class XamlConvert
    {
        /// <summary>
        /// These are fixed sizes, used only when the member name ends in FontSize. Xamarin.Forms
        /// asks the platform through Device.GetNamedSize, so its sizes differ by platform and
        /// idiom.
        /// </summary>
        static readonly Dictionary<string, double> NamedSizes = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            ["Default"] = 14, ["Micro"] = 10, ["Small"] = 12, ["Medium"] = 16, ["Large"] = 20, ["Body"] = 14,
            ["Header"] = 46, ["Title"] = 24, ["Subtitle"] = 20, ["Caption"] = 12,
        };

        public static bool TryConvert(object value, Type type, string member, Func<string, Type> resolveType, out object result)
        {
            result = value;
            if (value == null) { result = type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null; return true; }
            if (type.IsInstanceOfType(value)) return true;
            type = Nullable.GetUnderlyingType(type) ?? type;
            // Xamarin.Forms converts XAML text with the TypeConverter named by the property's or
            // the type's TypeConverterAttribute. This stub instead tries implicit operators, then
            // the fixed cases below, then a public static field or property with the text's name.
            var op = type.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (op != null) { result = op.Invoke(null, new[] { value }); return true; }
            if (!(value is string s))
            {
                if (type == typeof(string)) { result = value.ToString(); return true; }
                try { result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture); return true; }
                catch { return TryConvert(value.ToString(), type, member, resolveType, out result); }
            }
            s = s.Trim();
            var inv = CultureInfo.InvariantCulture;
            try
            {
                if (type.IsEnum) { result = Enum.Parse(type, s, true); return true; }
                if (type == typeof(double) && member != null && member.EndsWith("FontSize") && NamedSizes.TryGetValue(s, out var size)) { result = size; return true; }
                if (type == typeof(bool) || type.IsPrimitive || type == typeof(decimal)) { result = System.Convert.ChangeType(s, type, inv); return true; }
                if (type == typeof(Type) && resolveType != null) { result = resolveType(s); return true; }
                if (type == typeof(TimeSpan)) { result = TimeSpan.Parse(s, inv); return true; }
                if (type == typeof(Uri)) { result = new Uri(s, UriKind.RelativeOrAbsolute); return true; }
                // Only '#' hex here, plus named static colours found further down, becomes a
                // Color. Xamarin.Forms' ColorTypeConverter also reads rgb(), rgba(), hsl() and
                // hsla() forms.
                if (type == typeof(Color) && s.StartsWith("#")) { result = Color.FromHex(s); return true; }
                if (type == typeof(Thickness))
                {
                    var n = s.Split(',').Select(p => double.Parse(p, inv)).ToArray();
                    result = n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
                    return true;
                }
                if (type == typeof(GridLength)) { result = Length(s); return true; }
                if (type == typeof(RowDefinitionCollection))
                {
                    var rows = new RowDefinitionCollection();
                    foreach (var p in s.Split(',')) rows.Add(new RowDefinition { Height = Length(p.Trim()) });
                    result = rows; return true;
                }
                if (type == typeof(ColumnDefinitionCollection))
                {
                    var cols = new ColumnDefinitionCollection();
                    foreach (var p in s.Split(',')) cols.Add(new ColumnDefinition { Width = Length(p.Trim()) });
                    result = cols; return true;
                }
                var named = (object)type.GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)
                            ?? type.GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                var v = (named as FieldInfo)?.GetValue(null) ?? (named as PropertyInfo)?.GetValue(null);
                if (v != null && type.IsInstanceOfType(v)) { result = v; return true; }
            }
            catch (FormatException) { }
            catch (OverflowException) { }
            catch (ArgumentException) { }
            return false;
        }

        static GridLength Length(string s)
        {
            if (s.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (s.EndsWith("*")) return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }
}
