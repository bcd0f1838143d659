// Stand-in for the ArcGIS API's toolkit (ESRI.ArcGIS.Client.Toolkit): Toolbar and the map's
// custom cursor.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ESRI.ArcGIS.Client.Toolkit
{
    public class ToolbarItem : ContentControl
    {
        public string Text { get; set; }
    }

    public class SelectedToolbarItemArgs : EventArgs
    {
        public SelectedToolbarItemArgs(ToolbarItem item, int index) { Item = item; Index = index; }
        public ToolbarItem Item { get; }
        public int Index { get; }
    }

    [ContentProperty("Items")]
    public class Toolbar : Control
    {
        public Toolbar() { Items = new ChildCollection<object>(this); }

        public ChildCollection<object> Items { get; }
        public event EventHandler<SelectedToolbarItemArgs> ToolbarIndexChanged;
        public event EventHandler<SelectedToolbarItemArgs> ToolbarItemClicked;

        /// <summary>User action: choosing the item at index, then clicking it.</summary>
        public void Press(int index)
        {
            SelectedToolbarItemArgs args = new SelectedToolbarItemArgs((ToolbarItem)Items[index], index);
            ToolbarIndexChanged?.Invoke(this, args);
            ToolbarItemClicked?.Invoke(this, args);
        }
    }

    public static class CustomCursor
    {
        /// <summary>
        /// Only the attached property is registered here. The ArcGIS toolkit also draws the
        /// template in place of the mouse cursor.
        /// </summary>
        public static readonly DependencyProperty CursorTemplateProperty = DependencyProperty.RegisterAttached("CursorTemplate", typeof(DataTemplate), typeof(CustomCursor), null);
    }
}
