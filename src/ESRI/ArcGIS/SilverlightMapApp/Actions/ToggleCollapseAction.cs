/*
 * Flips the expanded state of the targeted CollapsiblePanel each time the attached trigger fires.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ESRI.ArcGIS.Client;
using System.Windows.Interactivity;

namespace ESRI.ArcGIS.SilverlightMapApp.Actions
{
    public class ToggleCollapseAction : TargetedTriggerAction<CollapsiblePanel>
    {
        protected override void Invoke(object parameter)
        {
            // Toggles relative to the current value, so repeated firings alternate.
            Target.IsExpanded = !Target.IsExpanded;
        }
    }
}
