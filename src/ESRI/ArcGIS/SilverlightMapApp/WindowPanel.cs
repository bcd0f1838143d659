using System.Windows.Controls;

namespace ESRI.ArcGIS.SilverlightMapApp
{
    /// <summary>
    /// The floating window that holds the report.
    /// </summary>
    public class WindowPanel : ContentControl
    {
    }
}
