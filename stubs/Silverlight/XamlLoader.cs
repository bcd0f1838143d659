// Stand-in for the Silverlight plug-in's run-time XAML loading (Application.LoadComponent):
// builds the objects of an embedded .xaml onto its component. Attributes that name no property
// or event of the element (layout: Grid.Row, Margin, ...) are read and dropped.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        readonly object _component;
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        readonly List<Action> _bindings = new List<Action>();

        XamlLoader(object component) { _component = component; }

        internal static void Load(object component, Uri resourceLocator)
        {
            foreach (AssemblyName reference in component.GetType().Assembly.GetReferencedAssemblies())
                Assembly.Load(reference);
            XElement root = XDocument.Load(Application.GetResourceStream(resourceLocator).Stream).Root;

            XamlLoader loader = new XamlLoader(component);
            if (component is FrameworkElement element)
                element.NameScope = loader._names;
            loader.Fill(component, root, new List<object>());
            foreach (Action bind in loader._bindings)
                bind();
        }

        internal static object ConvertText(string text, Type type)
        {
            if (typeof(Brush).IsAssignableFrom(type))
                return new SolidColorBrush((Color)ConvertText(text, typeof(Color)));
            if (type == typeof(object))
                return text;
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        static Type ResolveType(XName name)
        {
            string key = name.ToString();
            if (Types.TryGetValue(key, out Type type))
                return type;
            string ns = name.NamespaceName;
            IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetExportedTypes(); }
                catch (NotSupportedException) { return Type.EmptyTypes; }
            });
            // Any XAML namespace other than clr-namespace is matched by type name under a fixed
            // namespace prefix, taking the first type found; Silverlight maps each XML namespace
            // to CLR namespaces through the assemblies' XmlnsDefinition attributes.
            if (ns.StartsWith("clr-namespace:"))
                type = all.FirstOrDefault(o => o.Namespace == ns.Substring(14).Split(';')[0] && o.Name == name.LocalName);
            else
            {
                string prefix = ns.Contains("schemas.esri.com") ? "ESRI.ArcGIS.Client" : "System.Windows";
                type = all.FirstOrDefault(o => o.Namespace != null && o.Namespace.StartsWith(prefix) && o.Name == name.LocalName);
            }
            return Types[key] = type;
        }

        object Create(XElement element, List<object> ancestors)
        {
            Type type = ResolveType(element.Name) ?? throw new InvalidOperationException("Unknown XAML element " + element.Name);
            object obj = Activator.CreateInstance(type);
            Fill(obj, element, ancestors);
            return obj;
        }

        void Fill(object obj, XElement element, List<object> ancestors)
        {
            ancestors = new List<object>(ancestors) { obj };
            Type type = obj.GetType();
            foreach (XAttribute attribute in element.Attributes().Where(o => !o.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name.NamespaceName == X)
                {
                    if (name == "Name")
                        _names[attribute.Value] = obj;
                    continue;
                }
                EventInfo info = type.GetEvent(name);
                if (info != null)
                {
                    MethodInfo handler = _component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    info.AddEventHandler(obj, Delegate.CreateDelegate(info.EventHandlerType, _component, handler));
                }
                else if (type.GetProperty(name) != null)
                    SetProperty(obj, type.GetProperty(name), attribute.Value, ancestors);
            }
            if (obj is DataTemplate)
                return;

            foreach (XElement child in element.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(obj, Create(child, ancestors));
                    continue;
                }
                string member = local.Substring(dot + 1);
                PropertyInfo property = type.GetProperty(member);
                object target;
                if (property != null)
                    target = property.GetValue(obj);
                else
                {
                    MethodInfo getter = ResolveType(child.Name.Namespace + local.Substring(0, dot))?.GetMethod("Get" + member);
                    if (getter == null)
                        continue;
                    target = getter.Invoke(null, new[] { obj });
                }
                foreach (XElement item in child.Elements())
                {
                    object value = Create(item, ancestors);
                    if (target is ResourceDictionary resources)
                        resources[item.Attribute(XName.Get("Key", X)).Value] = value;
                    else if (target is IList list)
                        list.Add(value);
                    else
                        property.SetValue(obj, value);
                }
            }
        }

        static void AddContent(object obj, object value)
        {
            if (obj is IList list)
            {
                list.Add(value);
                return;
            }
            PropertyInfo property = obj.GetType().GetProperty(obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true).Name);
            if (property.GetValue(obj) is IList items)
                items.Add(value);
            else
                property.SetValue(obj, value);
        }

        void SetProperty(object obj, PropertyInfo property, string text, List<object> ancestors)
        {
            // Only {Binding ...} and {StaticResource ...} are understood here; any other markup
            // extension, such as {x:Null}, is handled as literal text, where Silverlight's parser
            // would evaluate it.
            if (text.StartsWith("{Binding"))
            {
                Binding binding = new Binding();
                string inner = text.Substring(8, text.Length - 9) + ",";
                int depth = 0, start = 0;
                for (int i = 0; i < inner.Length; i++)
                {
                    depth += inner[i] == '{' ? 1 : inner[i] == '}' ? -1 : 0;
                    if (inner[i] != ',' || depth != 0)
                        continue;
                    string part = inner.Substring(start, i - start).Trim();
                    start = i + 1;
                    int equals = part.IndexOf('=');
                    if (equals < 0)
                        binding.Path = part.Length == 0 ? null : part;
                    else
                        typeof(Binding).GetProperty(part.Substring(0, equals).Trim()).SetValue(binding, Resolve(part.Substring(equals + 1).Trim(), ancestors));
                }
                _bindings.Add(() => BindingEngine.Attach(obj, property.Name, binding, _component as FrameworkElement));
            }
            else
            {
                object value = Resolve(text, ancestors);
                property.SetValue(obj, value is string s ? ConvertText(s, property.PropertyType) : value);
            }
        }

        static object Resolve(string text, List<object> ancestors)
        {
            if (!text.StartsWith("{StaticResource "))
                return text;
            string key = text.Substring(16).TrimEnd('}').Trim();
            for (int i = ancestors.Count - 1; i >= 0; i--)
            {
                ResourceDictionary resources = (ancestors[i] as FrameworkElement)?.Resources ?? (ancestors[i] as Application)?.Resources;
                if (resources != null && resources.Contains(key))
                    return resources[key];
            }
            // A key found nowhere yields null, and the property is set to null; Silverlight fails
            // the load with a XamlParseException for an unresolved StaticResource.
            return Application.Current.Resources[key];
        }
    }
}
