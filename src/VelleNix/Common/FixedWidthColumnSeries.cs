/*
 * Column series that draws every column at a fixed pixel width instead of the width the chart
 * computes, keeping each column centred on its original slot.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace VelleNix.Common
{
    public class FixedWidthColumnSeries : ColumnSeries
    {
        public static readonly DependencyProperty ColumnWidthProperty =
           DependencyProperty.Register("ColumnWidth"
               , typeof(double)
               , typeof(FixedWidthColumnSeries)
               , new PropertyMetadata((double)5)
           );

        public double ColumnWidth
        {
            get { return (double)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        protected override void UpdateDataPoint(DataPoint dataPoint)
        {
            base.UpdateDataPoint(dataPoint);
            double currentWidth = dataPoint.Width;
            double newWidth = ColumnWidth;
            dataPoint.Width = newWidth;
            // Shifts the column by half the width difference: a base width of 20 and a ColumnWidth
            // of 5 move it 7.5 right, keeping its centre.
            Canvas.SetLeft(dataPoint,
                   Canvas.GetLeft(dataPoint)
                    + (currentWidth - newWidth) / 2.0);
        }
    }
}
