// Stand-in for Silverlight's data binding (System.Windows.Data): Path, Source, ElementName and
// the inherited DataContext; read again when the source raises PropertyChanged, until a value
// set from code replaces the bound one.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public string Path { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    internal static class BindingEngine
    {
        internal static void Attach(object target, string property, Binding binding, FrameworkElement nameScope)
        {
            PropertyInfo info = target.GetType().GetProperty(property);
            object source = binding.Source;
            if (binding.ElementName != null)
                source = (nameScope ?? target as FrameworkElement).FindName(binding.ElementName);
            for (FrameworkElement e = target as FrameworkElement; source == null && e != null; e = e.Parent)
                source = e.DataContext;
            // A target whose source is neither given nor found through ElementName or a
            // DataContext up the tree stays unbound for good; Silverlight applies the binding when
            // a DataContext is set later.
            if (source == null)
                return;

            bool applied = false;
            object last = null;
            PropertyChangedEventHandler handler = null;
            handler = (sender, args) =>
            {
                if (applied && !Equals(info.GetValue(target), last))
                {
                    ((INotifyPropertyChanged)source).PropertyChanged -= handler;
                    return;
                }
                object value = source;
                foreach (string part in (binding.Path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                    value = value == null ? null : value.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(value);
                if (binding.Converter != null)
                    value = binding.Converter.Convert(value, info.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
                info.SetValue(target, value is string text ? XamlLoader.ConvertText(text, info.PropertyType) : value);
                last = info.GetValue(target);
                applied = true;
            };
            handler(null, null);
            if (source is INotifyPropertyChanged notifier)
                notifier.PropertyChanged += handler;
        }
    }
}
