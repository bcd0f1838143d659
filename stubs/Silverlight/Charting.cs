// Stand-in for the Silverlight Toolkit's charting (System.Windows.Controls.DataVisualization.
// Charting): series hold their items; a ColumnSeries makes one DataPoint per item.
using System.Collections;
using System.Collections.ObjectModel;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation { X }

    public enum AxisLocation { Auto }

    public abstract class Axis : Control { }

    public class CategoryAxis : Axis
    {
        public AxisOrientation Orientation { get; set; }
        public AxisLocation Location { get; set; }
    }

    public abstract class Series : Control { }

    public class Chart : Control
    {
        public Collection<Series> Series { get; } = new Collection<Series>();
        public Style LegendStyle { get; set; }
    }

    public abstract class DataPoint : Control { }

    public class ColumnDataPoint : DataPoint { }

    public class ColumnSeries : Series
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ColumnSeries), null);
        IEnumerable _itemsSource;

        public string DependentValuePath { get; set; }
        public string IndependentValuePath { get; set; }
        public Axis IndependentAxis { get; set; }
        public Style DataPointStyle { get; set; }

        /// <summary>
        /// Data points are made only when ItemsSource is assigned. SetValue on ItemsSourceProperty
        /// and later changes to the collection make none here, unlike the toolkit's series.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                if (value == null)
                    return;
                foreach (object item in value)
                    UpdateDataPoint(new ColumnDataPoint { DataContext = item });
            }
        }

        protected virtual void UpdateDataPoint(DataPoint dataPoint) { }
    }
}
