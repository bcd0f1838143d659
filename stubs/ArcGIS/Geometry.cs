// Stand-in for the ArcGIS API's geometry (ESRI.ArcGIS.Client.Geometry), with real extent maths.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace ESRI.ArcGIS.Client.Geometry
{
    /// <summary>
    /// SpatialReference here has no WKID or WKT, unlike the ArcGIS API's, so geometries carry no
    /// reference and nothing is projected.
    /// </summary>
    public class SpatialReference { }

    /// <summary>
    /// This Geometry has no SpatialReference property, unlike the ArcGIS API's base class.
    /// </summary>
    public abstract class Geometry
    {
        public abstract Envelope Extent { get; }

        internal static Envelope ExtentOf(IEnumerable<MapPoint> points)
        {
            List<MapPoint> list = points.ToList();
            return list.Count == 0 ? null : new Envelope(list.Min(o => o.X), list.Min(o => o.Y), list.Max(o => o.X), list.Max(o => o.Y));
        }
    }

    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y) { X = x; Y = y; }

        public double X { get; set; }
        public double Y { get; set; }
        public override Envelope Extent { get { return new Envelope(X, Y, X, Y); } }
    }

    public class PointCollection : ObservableCollection<MapPoint> { }

    public class Polyline : Geometry
    {
        public ObservableCollection<PointCollection> Paths { get; } = new ObservableCollection<PointCollection>();
        public override Envelope Extent { get { return ExtentOf(Paths.SelectMany(o => o)); } }
    }

    public class Polygon : Geometry
    {
        public ObservableCollection<PointCollection> Rings { get; } = new ObservableCollection<PointCollection>();
        public override Envelope Extent { get { return ExtentOf(Rings.SelectMany(o => o)); } }
    }

    [TypeConverter(typeof(EnvelopeConverter))]
    public class Envelope : Geometry
    {
        public Envelope() { }
        public Envelope(MapPoint p1, MapPoint p2) : this(p1.X, p1.Y, p2.X, p2.Y) { }
        public Envelope(double x1, double y1, double x2, double y2)
        {
            XMin = Math.Min(x1, x2);
            YMin = Math.Min(y1, y2);
            XMax = Math.Max(x1, x2);
            YMax = Math.Max(y1, y2);
        }

        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
        public double Width { get { return XMax - XMin; } }
        public double Height { get { return YMax - YMin; } }
        public override Envelope Extent { get { return this; } }

        public MapPoint GetCenter() { return new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2); }

        public Envelope Clone() { return new Envelope(XMin, YMin, XMax, YMax); }

        public Envelope Union(Envelope other)
        {
            return new Envelope(Math.Min(XMin, other.XMin), Math.Min(YMin, other.YMin), Math.Max(XMax, other.XMax), Math.Max(YMax, other.YMax));
        }

        public bool Intersects(Envelope other)
        {
            return XMin <= other.XMax && other.XMin <= XMax && YMin <= other.YMax && other.YMin <= YMax;
        }
    }

    /// <summary>XAML text "xmin,ymin,xmax,ymax".</summary>
    public class EnvelopeConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            double[] v = ((string)value).Split(',').Select(o => double.Parse(o, CultureInfo.InvariantCulture)).ToArray();
            return new Envelope(v[0], v[1], v[2], v[3]);
        }
    }
}
