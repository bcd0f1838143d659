// Stand-in for Silverlight's controls (System.Windows.Controls and the SDK's DataGrid). Each
// control that a user acts on has one public method or property doing what the user does.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(Control), null);
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(Control), null);

        /// <summary>
        /// Background is a plain property here and is not stored through BackgroundProperty, so
        /// GetValue or SetValue with that property never reaches it; in Silverlight the two are the
        /// same value.
        /// </summary>
        public Brush Background { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object _content;

        public object Content
        {
            get { return _content; }
            set
            {
                RemoveChild(_content);
                _content = value;
                AddChild(value);
            }
        }
    }

    public class UserControl : ContentControl { }

    public class Page : UserControl
    {
        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
    }

    public class Button : ContentControl
    {
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public event EventHandler<RoutedEventArgs> Click;

        /// <summary>User action: a click raises Click (and its triggers), then runs Command.</summary>
        public void Press()
        {
            Click?.Invoke(this, new RoutedEventArgs());
            if (Command != null)
                Command.Execute(CommandParameter);
        }
    }

    public class CheckBox : ContentControl
    {
        /// <summary>
        /// IsChecked starts as null and setting it raises no event here, while the Silverlight
        /// CheckBox starts at false and raises Checked, Unchecked or Indeterminate when it changes.
        /// </summary>
        public bool? IsChecked { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = string.Empty;
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = string.Empty;
    }

    public class Image : FrameworkElement { }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new ChildCollection<UIElement>(this); }
        public ChildCollection<UIElement> Children { get; }
    }

    public class StackPanel : Panel { }

    public class Grid : Panel { }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));

        public static double GetLeft(UIElement element) { return (double)element.GetValue(LeftProperty); }
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
    }

    public class ScrollViewer : ContentControl { }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public ItemsControl() { Items = new ChildCollection<object>(this); }
        public ChildCollection<object> Items { get; }
    }

    public class ComboBoxItem : ContentControl { }

    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public class ComboBox : ItemsControl
    {
        int _selectedIndex = -1;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>User action: picking an item sets it, which raises SelectionChanged.</summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value)
                    return;
                _selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }
    }

    public abstract class DataGridColumn : DependencyObject
    {
        public object Header { get; set; }
    }

    public class DataGridTextColumn : DataGridColumn
    {
        public Binding Binding { get; set; }
    }

    public class DataGridRow : Control { }

    public class DataGridRowEventArgs : EventArgs
    {
        public DataGridRowEventArgs(DataGridRow row) { Row = row; }
        public DataGridRow Row { get; }
    }

    public class DataGrid : Control
    {
        IEnumerable _itemsSource;

        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
        public event EventHandler<DataGridRowEventArgs> LoadingRow;

        /// <summary>The rows shown, one per item.</summary>
        public List<DataGridRow> Rows { get; } = new List<DataGridRow>();

        /// <summary>Showing the items raises LoadingRow for each, as the grid does.</summary>
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                // Rows are built once, at assignment, with LoadingRow raised for every item;
                // Silverlight's DataGrid raises it only for rows it realizes and also follows
                // later changes of an observable source.
                Rows.Clear();
                foreach (object item in value ?? new object[0])
                {
                    Rows.Add(new DataGridRow { DataContext = item });
                    LoadingRow?.Invoke(this, new DataGridRowEventArgs(Rows[Rows.Count - 1]));
                }
            }
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }
}
