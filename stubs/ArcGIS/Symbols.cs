// Stand-in for the ArcGIS API's symbols (ESRI.ArcGIS.Client.Symbols): properties only.
using System.Windows.Media;

namespace ESRI.ArcGIS.Client.Symbols
{
    /// <summary>
    /// Unlike the ArcGIS API's, this Symbol has no ControlTemplate.
    /// </summary>
    public abstract class Symbol : System.Windows.DependencyObject { }

    public abstract class MarkerSymbol : Symbol { }

    public class SimpleMarkerSymbol : MarkerSymbol
    {
        public double Size { get; set; }
        public Brush Color { get; set; }
    }

    public abstract class LineSymbol : Symbol { }

    public class SimpleLineSymbol : LineSymbol
    {
        public double Width { get; set; }
        public Brush Color { get; set; }
    }

    public class FillSymbol : Symbol
    {
        public Brush Fill { get; set; }
        public Brush BorderBrush { get; set; }
    }
}
