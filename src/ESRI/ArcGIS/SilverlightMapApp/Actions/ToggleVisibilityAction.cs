/*
 * Trigger action that flips its target element between Visible and Collapsed each time the
 * attached trigger fires.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace ESRI.ArcGIS.SilverlightMapApp.Actions
{
    public class ToggleVisibilityAction : TargetedTriggerAction<UIElement>
    {
        protected override void Invoke(object parameter)
        {
            Target.Visibility = Target.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
