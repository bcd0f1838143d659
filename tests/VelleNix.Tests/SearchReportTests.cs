/*
 * Tests attribute search, area selection, and the report charts and grids their results fill.
 * Report, Series, Cell and Found read the report in MainPanel, a chart's first series as
 * "name=value" pairs, a grid cell through its column binding's converter, and the MyGraphicsLayer
 * results layer. SelectArea and Search drive the two query paths and are also used by EditTests.
 * Results arrive only after Dispatcher.Run, so each test runs it before reading them. Several
 * tests start from a copied data set, sometimes with one layer's features replaced, to control the
 * counts.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;
using VelleNix.Classes;
using Xunit;

namespace VelleNix.Tests
{
    public class SearchReportTests
    {
        static MainReport Report(MainPage page)
        {
            // The report is expected as the first child of MainPanel; the cast fails if another
            // element is there.
            return (MainReport)page.Find<StackPanel>("MainPanel").Children[0];
        }

        internal static string Series(MainReport report, string chart)
        {
            // An empty series gives an empty string, which tests use to mean nothing was charted.
            IEnumerable<ChartData> items = (IEnumerable<ChartData>)((ColumnSeries)report.Find<Chart>(chart).Series[0]).ItemsSource;
            return string.Join(", ", items.Select(o => o.ColumnName + "=" + o.ColumnValue));
        }

        static string Cell(DataGrid grid, int row, int column)
        {
            Binding binding = ((DataGridTextColumn)grid.Columns[column]).Binding;
            // Cells hold bound row objects, so the displayed text comes from calling the column
            // binding's converter with its parameter.
            return (string)binding.Converter.Convert(grid.Rows[row].DataContext, typeof(string), binding.ConverterParameter, CultureInfo.InvariantCulture);
        }

        internal static GraphicsLayer Found(MainPage page)
        {
            return (GraphicsLayer)page.Find<Map>("MyMap").Layers["MyGraphicsLayer"];
        }

        internal static MainReport SelectArea(MainPage page, Envelope area)
        {
            // Opens the select toolbar, picks the rectangle tool at index 3, draws the area and
            // runs the dispatcher before returning the report.
            page.Find<Button>("bntSelectQuery").Press();
            page.Find<Toolbar>("esriTools").Press(3);
            page.Find<Map>("MyMap").DrawShape(area);
            Dispatcher.Run();
            return Report(page);
        }

        internal static MainReport Search(MainPage page, string text)
        {
            // Does not wait for results. Callers run the dispatcher themselves, which lets a test
            // see the search button disabled while queries are pending.
            page.Find<Button>("bntAttributeQuery").Press();
            MainReport report = Report(page);
            report.Find<TextBox>("txtSearch").Focus();
            report.Find<TextBox>("txtSearch").Text = text;
            report.Find<Button>("bntSearch").Press();
            return report;
        }

        [Fact]
        public void AttributeSearchQueriesEachVisibleLayerAndFillsTheReport()
        {
            MainPage page = AppRunner.Start();
            page.Find<Button>("bntAttributeQuery").Press();
            TextBox search = Report(page).Find<TextBox>("txtSearch");
            Assert.Equal(Visibility.Visible, page.Find<UIElement>("ReportWindow").Visibility);
            Assert.Equal(Visibility.Visible, search.Visibility);
            Assert.Equal("Nhập sự vật cần tìm", search.Text);

            // "2" matches one feature in each of the three charted layers. The button is disabled
            // until the queries return.
            MainReport report = Search(page, "2");
            Assert.False(report.Find<Button>("bntSearch").IsEnabled);
            Dispatcher.Run();

            Assert.True(report.Find<Button>("bntSearch").IsEnabled);
            Assert.Equal(3, Found(page).Graphics.Count);
            Assert.Equal("Van cong=1", Series(report, "ValveByType"));
            Assert.Equal("Đồng hồ vùng=1", Series(report, "MainMeterByType"));
            Assert.Equal("HDPE=1", Series(report, "PipeByType"));
            Assert.Empty(MessageBox.Shown);
        }

        [Fact]
        public void AQuoteInTheSearchTextStaysInsideTheString()
        {
            MainPage page = AppRunner.Start();
            // The quotes stay part of the search value, so the text matches no feature and causes
            // no error message.
            Search(page, "2' OR '1' = '1");
            Dispatcher.Run();

            Assert.Empty(Found(page).Graphics);
            Assert.Empty(MessageBox.Shown);
        }

        [Fact]
        public void AreaSelectionQueriesEveryLayerWithTheDrawnShape()
        {
            MainPage page = AppRunner.Start();
            page.Find<Button>("bntSelectQuery").Press();
            Assert.Equal(Visibility.Visible, page.Find<UIElement>("SelectToolbar").Visibility);
            Assert.Equal(Visibility.Collapsed, Report(page).Find<UIElement>("txtSearch").Visibility);

            // Index 3 is the rectangle tool. After the query, the third graphic in the results
            // layer is the drawn envelope itself.
            page.Find<Toolbar>("esriTools").Press(3);
            Assert.Equal("Select Objects By Rectangle", page.Find<TextBlock>("StatusTextBlock").Text);
            Map map = page.Find<Map>("MyMap");
            map.DrawShape(new Envelope(90, 90, 160, 160));
            Dispatcher.Run();

            Assert.Equal(3, Found(page).Graphics.Count);
            Assert.IsType<Envelope>(Found(page).Graphics[2].Geometry);
            Assert.Equal(Visibility.Visible, page.Find<UIElement>("ReportWindow").Visibility);
            Assert.Equal("Van cong=1", Series(Report(page), "ValveByType"));

            // After each new shape the count is 3 again, showing the results layer does not keep
            // growing across drawings.
            map.DrawShape(new Envelope(0, 0, 1000, 600));
            Dispatcher.Run();
            Assert.Equal(3, Found(page).Graphics.Count);

            page.Find<Toolbar>("esriTools").Press(0);
            map.DrawShape(new MapPoint(500, 300));
            Dispatcher.Run();
            Assert.Equal(3, Found(page).Graphics.Count);

            // Index 4 empties the results layer.
            page.Find<Toolbar>("esriTools").Press(4);
            Assert.Empty(Found(page).Graphics);
        }

        [Fact]
        public void ReportChartsCountTheFoundFeatures()
        {
            MainPage page = AppRunner.Start();
            MainReport report = SelectArea(page, new Envelope(0, 0, 1000, 600));

            Assert.Equal("Van buom=1, Van cong=2", Series(report, "ValveByType"));
            Assert.Equal("Ống gang=1, Gang=2", Series(report, "ValveByMaterial"));
            Assert.Equal("Đang sử dụng tốt=2, Đang bị lỗi=1", Series(report, "ValveByStatus"));
            // Age charts list all six bands in order, including bands with a count of 0.
            Assert.Equal("<5 Năm=1, 5-10 Năm=1, 11-15 Năm=0, 16-20 Năm=0, 21-30 Năm=1, Trên 30 Năm=0", Series(report, "ValveByOld"));
            Assert.Equal("Đồng hồ khu vực=1, Đồng hồ vùng=1", Series(report, "MainMeterByType"));
            Assert.Equal("Gang=1, Tráng kẽm=1", Series(report, "MainMeterByMaterial"));
            Assert.Equal("Đang sử dụng tốt=1, Không hoạt động=1", Series(report, "MainMeterByStatus"));
            Assert.Equal("<5 Năm=0, 5-10 Năm=0, 11-15 Năm=1, 16-20 Năm=0, 21-30 Năm=0, Trên 30 Năm=1", Series(report, "MainMeterByOld"));
            Assert.Equal("Ống gang=1, Gang=1, HDPE=1, Nhựa PVC=2, Nhựa uPVC=1", Series(report, "PipeByType"));
            Assert.Equal("Valves=3, Meters=6, Junctions=2", Series(report, "PipeByChild"));
            Assert.Equal("HCSN=1, Sinh Hoạt=2, Sản xuất=2, Doanh nghiệp=1", Series(report, "PipeByMeter"));

            // Index 1 of PipeType groups the same pipes by another field, giving three groups of
            // two.
            report.Find<ComboBox>("PipeType").SelectedIndex = 1;
            Assert.Equal("100=2, 150=2, 200=2", Series(report, "PipeByType"));

            DataGrid meters = report.Find<DataGrid>("MeterGrid");
            Assert.Equal(new[] { "Mã KH", "TTKH", "Địa Chỉ", "M.Đích", "In tất cả" }, meters.Columns.Select(o => (string)o.Header));
            // 11 rows, of which the last is the total row; column 3 of that row holds 112.
            Assert.Equal(11, meters.Rows.Count);
            Assert.Equal("Tổng đường ống : ", Cell(meters, 10, 0));
            Assert.Equal("112", Cell(meters, 10, 3));
        }

        [Fact]
        public void AReportWithoutTheMainPageChartsNoPipesAndOffersNoSearch()
        {
            AppRunner.Start();
            // A MainReport created on its own, not by the main page, charts no pipes and collapses
            // the search box and button.
            MainReport report = new MainReport();

            Assert.Equal("", Series(report, "PipeByType"));
            Assert.Equal(Visibility.Collapsed, report.Find<UIElement>("txtSearch").Visibility);
            Assert.Equal(Visibility.Collapsed, report.Find<UIElement>("bntSearch").Visibility);
        }

        [Fact]
        public void MeterGridGroupsEachMeterWithSubtotalsAndAGrandTotal()
        {
            // Four meters of two customer types: DV with values 10 and 20, SH with 5 and 7.
            string meters = "{\"features\": [" +
                "{\"attributes\": {\"OBJECTID\": 1, \"Cus_ID\": \"A\", \"Cus_Name\": \"\", \"Cus_HouseNo\": \"\", \"Meter_Value\": 10, \"Cus_Type_ID\": \"DV\"}}," +
                "{\"attributes\": {\"OBJECTID\": 2, \"Cus_ID\": \"B\", \"Cus_Name\": \"\", \"Cus_HouseNo\": \"\", \"Meter_Value\": 20, \"Cus_Type_ID\": \"DV\"}}," +
                "{\"attributes\": {\"OBJECTID\": 3, \"Cus_ID\": \"C\", \"Cus_Name\": \"\", \"Cus_HouseNo\": \"\", \"Meter_Value\": 5, \"Cus_Type_ID\": \"SH\"}}," +
                "{\"attributes\": {\"OBJECTID\": 4, \"Cus_ID\": \"D\", \"Cus_Name\": \"\", \"Cus_HouseNo\": \"\", \"Meter_Value\": 7, \"Cus_Type_ID\": \"SH\"}}]}";
            string data = AppRunner.CopyData(("Meters", meters));
            MainPage page = AppRunner.Start(data);
            MainReport report = SelectArea(page, new Envelope(0, 0, 1000, 600));

            DataGrid grid = report.Find<DataGrid>("MeterGrid");
            // Each type gets a header row with its count, then its meters, and a final total row.
            // That gives subtotals 10 + 20 = 30 and 5 + 7 = 12 and the total 42. Header rows are
            // yellow, meter rows white and the total red.
            Assert.Equal(new[] { "ĐV Hành Chánh (2)", "A", "B", "P.Sinh Hoạt (2)", "C", "D", "Tổng đường ống : " }, Enumerable.Range(0, grid.Rows.Count).Select(o => Cell(grid, o, 0)));
            Assert.Equal(new[] { "30", "10", "20", "12", "5", "7", "42" }, Enumerable.Range(0, grid.Rows.Count).Select(o => Cell(grid, o, 3)));
            Assert.Equal(new[] { Colors.Yellow, Colors.White, Colors.White, Colors.Yellow, Colors.White, Colors.White, Colors.Red },
                grid.Rows.Select(o => ((SolidColorBrush)o.Background).Color));
        }

        [Fact]
        public void AgeBandsIncludeTheirBoundsAndCountUnreadableAgesAsNew()
        {
            // Twelve valves at one point. Two of the ages, an empty string and "x", cannot be read
            // as numbers.
            string valves = "{\"features\": [" + string.Join(",", new[] { "\"\"", "\"x\"", "4", "5", "10", "11", "15", "16", "20", "21", "30", "31" }
                .Select((age, i) => "{\"attributes\": {\"OBJECTID\": " + i + ", \"Valve_ID\": \"V\", \"Valve_Name\": \"\", \"Material_ID\": \"\", \"Status_ID\": \"\", \"Valve_Old\": " + age + "}, \"geometry\": {\"x\": 1, \"y\": 1}}")) + "]}";
            MainPage page = AppRunner.Start(AppRunner.CopyData(("Valves", valves)));
            MainReport report = SelectArea(page, new Envelope(0, 0, 1000, 600));

            // Bounds are inclusive. 4 and the two unreadable ages give 3 in the first band, 5 and
            // 10 fall in "5-10", 11 and 15 in "11-15", and so on, leaving 31 alone in the last
            // band.
            Assert.Equal("<5 Năm=3, 5-10 Năm=2, 11-15 Năm=2, 16-20 Năm=2, 21-30 Năm=2, Trên 30 Năm=1", Series(report, "ValveByOld"));
        }

        [Fact]
        public void ResultsGridShowsThePickedLayerWithItsConfiguredColumns()
        {
            MainPage page = AppRunner.Start();
            SelectArea(page, new Envelope(0, 0, 1000, 600));
            ComboBox layer = page.Find<ComboBox>("SelectLayer");
            DataGrid grid = page.Find<DataGrid>("QueryDetailsDataGrid");

            // Index 1 is the valve layer with its configured columns. Row order is not fixed,
            // hence the sort before comparing.
            layer.SelectedIndex = 1;
            Assert.Equal(new[] { "Id", "NVT_CODE", "Material Id" }, grid.Columns.Select(o => (string)o.Header));
            Assert.Equal(new[] { "V01", "V02", "V03" }, Enumerable.Range(0, 3).Select(o => Cell(grid, o, 0)).OrderBy(o => o));
            Assert.Equal("Tổng3", page.Find<TextBlock>("TotalValue").Text);
            Binding binding = ((DataGridTextColumn)grid.Columns[0]).Binding;
            // The converter returns null for a null row instead of throwing.
            Assert.Null(binding.Converter.Convert(null, typeof(string), binding.ConverterParameter, CultureInfo.InvariantCulture));

            layer.SelectedIndex = 0;
            Assert.Equal(new[] { "PipeId", "Name", "Đường Kính" }, grid.Columns.Select(o => (string)o.Header));
            Assert.Equal(6, grid.Rows.Count);

            layer.SelectedIndex = 2;
            Assert.Equal("Tổng2", page.Find<TextBlock>("TotalValue").Text);

            page.Find<Button>("bntCloseReport").Press();
            Assert.Equal(Visibility.Collapsed, page.Find<UIElement>("ResultsDisplay").Visibility);
        }

        [Fact]
        public void AFailedQueryShowsItsMessageAndStopsTheSearch()
        {
            // The app is started before Valves.json is deleted from a fresh copy and
            // GIS_SERVER_DATA is pointed at it, so only the search that follows meets the missing
            // file.
            MainPage page = AppRunner.Start();
            string data = AppRunner.CopyData();
            System.IO.File.Delete(System.IO.Path.Combine(data, "Valves.json"));
            System.Environment.SetEnvironmentVariable("GIS_SERVER_DATA", data);

            MainReport report = Search(page, "2");
            Dispatcher.Run();

            // A failed query shows one message and the search stops there: unlike a successful
            // search, the button is not enabled again.
            Assert.Single(MessageBox.Shown);
            Assert.StartsWith("Query failed: ", MessageBox.Shown[0]);
            Assert.Single(Found(page).Graphics);
            Assert.False(report.Find<Button>("bntSearch").IsEnabled);
        }
    }
}
