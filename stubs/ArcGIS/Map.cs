// Stand-in for the ArcGIS API's map (ESRI.ArcGIS.Client): Map, layers, graphics, Draw and Editor.
// No drawing: user actions are public methods (DrawShape, MoveMouse, LeaveMouse).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Server;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.Client
{
    public class Graphic
    {
        public Geometry.Geometry Geometry { get; set; }
        public Symbol Symbol { get; set; }
        public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();
    }

    public class ExtentEventArgs : EventArgs
    {
        public ExtentEventArgs(Envelope oldExtent, Envelope newExtent) { OldExtent = oldExtent; NewExtent = newExtent; }
        public Envelope OldExtent { get; }
        public Envelope NewExtent { get; }
    }

    public class GraphicMouseEventArgs : EventArgs
    {
        readonly Point _position;

        public GraphicMouseEventArgs(Graphic graphic, Point position) { Graphic = graphic; _position = position; }
        public Graphic Graphic { get; }

        /// <summary>
        /// The relativeTo argument is ignored here, so the point is always the one given to
        /// MoveMouse. Silverlight's mouse events measure from the element passed.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return _position; }
    }

    public abstract class Layer : DependencyObject
    {
        public string ID { get; set; }
        public virtual Envelope FullExtent { get { return null; } }
    }

    public class GraphicsLayer : Layer
    {
        public delegate void MouseEventHandler(object sender, GraphicMouseEventArgs e);

        public ObservableCollection<Graphic> Graphics { get; } = new ObservableCollection<Graphic>();
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseLeave;

        public override Envelope FullExtent
        {
            get
            {
                List<Envelope> extents = Graphics.Where(o => o.Geometry != null).Select(o => o.Geometry.Extent).ToList();
                return extents.Count == 0 ? null : extents.Aggregate((a, b) => a.Union(b));
            }
        }

        public void ClearGraphics() { Graphics.Clear(); }

        /// <summary>User action: the mouse moves over a graphic, at a screen position.</summary>
        public void MoveMouse(Graphic graphic, Point position) { MouseMove?.Invoke(this, new GraphicMouseEventArgs(graphic, position)); }

        /// <summary>User action: the mouse leaves a graphic.</summary>
        public void LeaveMouse(Graphic graphic) { MouseLeave?.Invoke(this, new GraphicMouseEventArgs(graphic, new Point())); }
    }

    /// <summary>Loads its features from the server replacement and saves its edits there.</summary>
    public class FeatureLayer : GraphicsLayer
    {
        string _url;
        bool _loaded;

        public FeatureLayer()
        {
            // Here HasEdits is set only by adding, removing or replacing graphics after the load.
            // Changing a graphic's attributes or geometry in place does not set it, unlike the
            // ArcGIS API's feature layer.
            Graphics.CollectionChanged += (sender, e) => HasEdits |= _loaded;
        }

        public bool HasEdits { get; private set; }

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                Dispatcher.BeginInvoke(() =>
                {
                    Query query = new Query { Where = "1 = 1", ReturnGeometry = true };
                    query.OutFields.Add("*");
                    try
                    {
                        foreach (Graphic graphic in GisServer.Query(_url, query).Features)
                            Graphics.Add(graphic);
                    }
                    catch (Exception error)
                    {
                        // A load failure is only written to the console here. The ArcGIS API's
                        // layer reports it through InitializationFailure and the
                        // InitializationFailed event.
                        Console.WriteLine("FeatureLayer " + ID + " failed to load: " + error.Message);
                    }
                    _loaded = true;
                });
            }
        }

        /// <summary>
        /// Saving runs at once and raises no event here. The ArcGIS API's feature layer saves
        /// asynchronously and reports the result through EndSaveEdits or SaveEditsFailed.
        /// </summary>
        public void SaveEdits()
        {
            GisServer.Save(_url, Graphics);
            HasEdits = false;
        }
    }

    public class LayerCollection : ObservableCollection<Layer>
    {
        public Layer this[string id] { get { return this.FirstOrDefault(o => o.ID == id); } }

        public Envelope GetFullExtent()
        {
            return this.Select(o => o.FullExtent).Where(o => o != null).Aggregate((a, b) => a.Union(b));
        }
    }

    [ContentProperty("Layers")]
    public class Map : Control
    {
        internal readonly List<Draw> Draws = new List<Draw>();
        Envelope _extent;

        public LayerCollection Layers { get; } = new LayerCollection();
        public SpatialReference SpatialReference { get; set; }
        public event EventHandler<ExtentEventArgs> ExtentChanged;

        public Envelope Extent
        {
            get { return _extent; }
            set { ZoomTo(value); }
        }

        /// <summary>Shows the geometry's extent, widened to the map's Width/Height ratio.</summary>
        public void ZoomTo(Geometry.Geometry geometry)
        {
            Envelope extent = geometry.Extent;
            MapPoint center = extent.GetCenter();
            // This uses the Width and Height set on the control, not its rendered size as the
            // ArcGIS map does, so both must be set for a finite extent.
            double ratio = Width / Height, width = extent.Width, height = extent.Height;
            if (width < height * ratio)
                width = height * ratio;
            else
                height = width / ratio;
            Envelope old = _extent;
            _extent = new Envelope(center.X - width / 2, center.Y - height / 2, center.X + width / 2, center.Y + height / 2);
            ExtentChanged?.Invoke(this, new ExtentEventArgs(old, _extent));
        }

        public MapPoint ScreenToMap(Point screenPoint)
        {
            return new MapPoint(_extent.XMin + screenPoint.X * _extent.Width / Width, _extent.YMax - screenPoint.Y * _extent.Height / Height);
        }

        /// <summary>User action: drawing a shape on the map completes each enabled Draw.</summary>
        public void DrawShape(Geometry.Geometry geometry)
        {
            foreach (Draw draw in Draws.Where(o => o.IsEnabled).ToList())
                draw.Complete(geometry);
        }

        public class MouseEventArgs : EventArgs { }
    }

    public enum DrawMode { None, Point, Polyline, Polygon, Rectangle }

    public class DrawEventArgs : EventArgs
    {
        public Geometry.Geometry Geometry { get; set; }
    }

    public class Draw
    {
        public Draw(Map map) { map.Draws.Add(this); }

        public DrawMode DrawMode { get; set; }
        public bool IsEnabled { get; set; }
        public LineSymbol LineSymbol { get; set; }
        public FillSymbol FillSymbol { get; set; }
        public event EventHandler<DrawEventArgs> DrawComplete;

        internal void Complete(Geometry.Geometry geometry) { DrawComplete?.Invoke(this, new DrawEventArgs { Geometry = geometry }); }
    }

    /// <summary>Edits the feature layers of its Map through commands.</summary>
    public class Editor : DependencyObject
    {
        public Map Map { get; set; }

        public IEnumerable<GraphicsLayer> GraphicsLayers { get { return Map.Layers.OfType<GraphicsLayer>(); } }

        /// <summary>Parameter: a layer ID. The next point drawn on the map becomes a new feature there.</summary>
        public ICommand Add
        {
            get
            {
                return new Command(id =>
                {
                    Draw draw = new Draw(Map) { DrawMode = DrawMode.Point, IsEnabled = true };
                    draw.DrawComplete += (sender, e) =>
                    {
                        draw.IsEnabled = false;
                        ((GraphicsLayer)Map.Layers[(string)id]).Graphics.Add(new Graphic { Geometry = e.Geometry });
                    };
                });
            }
        }

        public ICommand Save
        {
            get
            {
                return new Command(parameter =>
                {
                    foreach (FeatureLayer layer in GraphicsLayers.OfType<FeatureLayer>().Where(o => o.HasEdits))
                        layer.SaveEdits();
                });
            }
        }

        class Command : ICommand
        {
            readonly Action<object> _execute;

            public Command(Action<object> execute) { _execute = execute; }
            public event EventHandler CanExecuteChanged { add { } remove { } }
            /// <summary>
            /// Here commands can always run and CanExecuteChanged never fires, unlike the ArcGIS
            /// API's editor, whose commands are enabled only when they can run.
            /// </summary>
            public bool CanExecute(object parameter) { return true; }
            public void Execute(object parameter) { _execute(parameter); }
        }
    }
}
