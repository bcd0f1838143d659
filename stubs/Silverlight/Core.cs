// Stand-in for the Silverlight runtime's core types (System.Windows): element tree, resources,
// Application and MessageBox. No drawing or layout.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Resources;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public object DefaultValue { get; }
    }

    public class DependencyProperty
    {
        public string Name { get; private set; }
        internal object DefaultValue;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { Name = name, DefaultValue = typeMetadata == null ? null : typeMetadata.DefaultValue };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            return _values.TryGetValue(dp, out object value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value) { _values[dp] = value; }
    }

    public class RoutedEventArgs : EventArgs { }

    public class StartupEventArgs : EventArgs { }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public bool IsHitTestVisible { get; set; } = true;
        public event EventHandler<RoutedEventArgs> GotFocus;

        /// <summary>User action: the element takes the focus.</summary>
        public bool Focus()
        {
            // Any element takes the focus and raises GotFocus here, a disabled or collapsed one
            // too; in Silverlight focus can be refused, and Focus then returns false without
            // raising the event.
            GotFocus?.Invoke(this, new RoutedEventArgs());
            return true;
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> NameScope;
        readonly List<FrameworkElement> _children = new List<FrameworkElement>();

        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public object DataContext { get; set; }
        public FrameworkElement Parent { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event EventHandler<RoutedEventArgs> Loaded;

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
            {
                if (e.NameScope != null)
                    return e.NameScope.TryGetValue(name, out object found) ? found : null;
            }
            return null;
        }

        public void SetBinding(DependencyProperty dp, Binding binding)
        {
            BindingEngine.Attach(this, dp.Name, binding, null);
        }

        /// <summary>Raised by the host when the element enters the tree, then for each child.</summary>
        public void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (FrameworkElement child in _children.ToList())
                child.RaiseLoaded();
        }

        internal void AddChild(object child)
        {
            if (child is FrameworkElement element)
            {
                element.Parent = this;
                _children.Add(element);
            }
        }

        internal void RemoveChild(object child)
        {
            if (child is FrameworkElement element && _children.Remove(element))
                element.Parent = null;
        }
    }

    /// <summary>Children of an element: adding one sets its Parent.</summary>
    public class ChildCollection<T> : ObservableCollection<T>
    {
        readonly FrameworkElement _owner;

        public ChildCollection(FrameworkElement owner) { _owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            // An element that already has a parent is just given this owner as its Parent and
            // stays in the old parent's children; Silverlight throws InvalidOperationException
            // when an element is added under a second parent.
            _owner.AddChild(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            _owner.RemoveChild(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                _owner.RemoveChild(item);
            base.ClearItems();
        }
    }

    public class ResourceDictionary
    {
        readonly Dictionary<object, object> _items = new Dictionary<object, object>();

        public object this[object key]
        {
            get { return _items.TryGetValue(key, out object value) ? value : null; }
            set { _items[key] = value; }
        }

        public bool Contains(object key) { return _items.ContainsKey(key); }
    }

    public class Setter
    {
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }
        public DependencyProperty Property { get; }
        public object Value { get; }
    }

    public class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public List<Setter> Setters { get; } = new List<Setter>();
    }

    /// <summary>A template's content is not built: nothing here draws it.</summary>
    public class DataTemplate : DependencyObject { }

    public class Content
    {
        public bool IsFullScreen { get; set; }
    }

    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
    }

    public class Application
    {
        /// <summary>
        /// Each new Application replaces Current, so the last one created wins; Silverlight allows
        /// one Application per plug-in and throws when a second is created.
        /// </summary>
        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<StartupEventArgs> Startup;

        /// <summary>Raised by the host once the application is created.</summary>
        public void RaiseStartup() { Startup?.Invoke(this, new StartupEventArgs()); }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>Reads "Assembly;component/path" from the assembly's embedded resources.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string[] parts = uriResource.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            Stream stream = Assembly.Load(parts[0]).GetManifestResourceStream(parts[1]);
            return stream == null ? null : new StreamResourceInfo(stream);
        }
    }

    public static class MessageBox
    {
        /// <summary>Every text shown, in order; the host prints each.</summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>
        /// Show only records and prints the text and returns at once; Silverlight's Show blocks
        /// until the box is closed and returns a MessageBoxResult.
        /// </summary>
        public static void Show(string messageBoxText)
        {
            Shown.Add(messageBoxText);
            Console.WriteLine("MessageBox: " + messageBoxText);
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream) { Stream = stream; }
        public Stream Stream { get; }
    }
}
