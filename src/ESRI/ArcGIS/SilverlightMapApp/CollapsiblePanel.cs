/*
 * Shows or collapses its content by setting the content's Visibility whenever IsExpanded is
 * written; panels start expanded.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.SilverlightMapApp
{
    /// <summary>
    /// A panel that folds away its content; ToggleCollapseAction flips IsExpanded.
    /// </summary>
    public class CollapsiblePanel : ContentControl
    {
        private bool _isExpanded = true;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                // Content that is null or not a UIElement is left alone, and only the flag is
                // stored.
                UIElement content = Content as UIElement;
                if (content != null)
                {
                    content.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
    }
}
