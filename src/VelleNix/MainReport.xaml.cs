/*
 * Builds a report page from a list of found map features, each tagged with a feature class name
 * and carrying a graphic's attributes. LoadChart draws column charts of valves, main meters and
 * pipes, grouped by attribute value, by age band and by connected node type. It then starts an
 * asynchronous query of a meter layer whose result feeds a chart of meters by customer type and a
 * grouped meter grid. Every constructor creates the resource manager before building the grid's
 * columns, because the column headers and later the row labels are read from it.
 * MeterGrid_LoadingRow turns the subtotal and total rows built by LoadMeterDataGrid into
 * localized, coloured rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using VelleNix.Common;
using VelleNix.Classes;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.SilverlightMapApp;
using System.Windows.Controls.DataVisualization.Charting;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.Reflection;

namespace VelleNix
{
    public partial class MainReport : Page
    {
        #region Variable Declaration
        /// <summary>
        /// Read only by LoadView, which hides the search controls when this equals
        /// "SelectionQuery".
        /// </summary>
        private string toolMode;
        /// <summary>
        /// Data source for every chart and for the meter matching; filtered by FeatureClassName.
        /// The parameterless constructor keeps this empty list, so its charts get no features.
        /// </summary>
        private List<QueryFeatureClass> foundFeatureList = new List<QueryFeatureClass>();
        /// <summary>
        /// Created in each constructor before LoadMeterHeaderDataGrid, which reads headers from it;
        /// MeterGrid_LoadingRow also uses it for group and total labels.
        /// </summary>
        ResourceManager rm = null;
        /// <summary>
        /// Assigned only by the constructor taking a MainPage and used only by bntSearch_Click.
        /// </summary>
        private MainPage mainPage = null;
        private WindowPanel parent = null;
        #endregion

        #region Public Property

        public string ToolMode
        {
            get { return toolMode; }
            set { toolMode = value; }
        }

        /// <summary>
        /// Write-only; setting it only replaces the list and redraws nothing, so LoadChart has to
        /// be called afterwards for the charts to reflect it.
        /// </summary>
        public List<QueryFeatureClass> FoundFeatureList
        {
            set { foundFeatureList = value; }
        }

        public DataGrid MeterDataGrid
        {
            get { return MeterGrid; }
        }

        public TextBox SearchText
        {
            get { return txtSearch; }
        }

        public Button SearchButton
        {
            get { return bntSearch; }
        }

        #endregion

        #region Constructor
        public MainReport()
        {
            InitializeComponent();
            // Without a MainPage there is nothing to search through, so the search box is hidden.
            txtSearch.Visibility = bntSearch.Visibility = Visibility.Collapsed;
            PipeType.SelectedIndex = 0;
           rm = new ResourceManager("VelleNix.Resources.SollenexResource", Assembly.GetExecutingAssembly());
           LoadMeterHeaderDataGrid();
        }
        /// <summary>
        /// The only constructor that leaves the search box visible, since it is the only one that
        /// supplies the MainPage the search button needs.
        /// </summary>
        public MainReport(MainPage pMainPage, List<QueryFeatureClass> pFoundFeatureList, WindowPanel pWindowPanel)
        {
            InitializeComponent();
            foundFeatureList = pFoundFeatureList;
            parent = pWindowPanel;
            // Index 0 is the material grouping in PipeType_SelectionChanged (chart type 9).
            PipeType.SelectedIndex = 0;
           // Must come before LoadMeterHeaderDataGrid, which looks up each column header through
           // rm.
           rm = new ResourceManager("VelleNix.Resources.SollenexResource", Assembly.GetExecutingAssembly());
           LoadMeterHeaderDataGrid();
           mainPage = pMainPage;
        }
        public MainReport(List<QueryFeatureClass> pFoundFeatureList, WindowPanel pWindowPanel)
        {
            InitializeComponent();
            txtSearch.Visibility = bntSearch.Visibility = Visibility.Collapsed;
            foundFeatureList = pFoundFeatureList;
            parent = pWindowPanel;
            PipeType.SelectedIndex = 0;
            rm = new ResourceManager("VelleNix.Resources.SollenexResource", Assembly.GetExecutingAssembly());
            LoadMeterHeaderDataGrid();
        }
        public MainReport(List<QueryFeatureClass> pFoundFeatureList)
        {
            InitializeComponent();
            txtSearch.Visibility = bntSearch.Visibility = Visibility.Collapsed;
            foundFeatureList = pFoundFeatureList;
            PipeType.SelectedIndex = 0;
            rm = new ResourceManager("VelleNix.Resources.SollenexResource", Assembly.GetExecutingAssembly());
            LoadMeterHeaderDataGrid();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A null toolMode does not equal "SelectionQuery", so the search box and button become
        /// visible in that case.
        /// </summary>
        public void LoadView()
        {
            txtSearch.Visibility = bntSearch.Visibility = "SelectionQuery".Equals(toolMode) ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion

        //change language.
        public void ChangeLanguageByCulture(string pKey ,string pLanguageType)
        {
            // Both cultures are set on the calling thread; pLanguageType must be a culture name
            // CultureInfo accepts, otherwise the constructor throws before anything changes.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(pLanguageType);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(pLanguageType);
            // pKey names a page resource that must be a CustomLocalization; it is given a string
            // library object created after the culture switch.
            CustomLocalization localization = (CustomLocalization)Resources[pKey];
            localization.GetStringLibrary = new VelleNix.Resources.SollenexResource();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        /// <summary>
        /// Chart types 1 to 9 are drawn here, then type 11; type 10 is drawn only when the pipe
        /// selector picks it, replacing type 9 in the same chart. The meter chart and grid appear
        /// later, when the query started by CreateChartByMeter completes.
        /// </summary>
        public void LoadChart()
        {
            for (int i = 1; i <= 9; i++)
            {
                CreateChart(i);
            }
            CreateChart(11);
            CreateChartByMeter();
        }

        #region Private Methods

        /// <summary>
        /// pType picks both the data and the target chart: 7 and 8 give age bands, 11 counts pipe
        /// end nodes, and the rest count attribute values through GetData. Because each case clears
        /// the chart's series first, calling it again for the same chart replaces its column
        /// series.
        /// </summary>
        private void CreateChart(int pType)
        {
            FixedWidthColumnSeries columnSeries = new FixedWidthColumnSeries();
            columnSeries.SetBinding(ColumnSeries.ItemsSourceProperty, new Binding());
            columnSeries.DependentValuePath = "ColumnValue";
            columnSeries.IndependentValuePath = "ColumnName";
            switch (pType)
            { 
                case 7:
                case 8:
                    columnSeries.ItemsSource = GetDataByOld(pType);
                    break;
                case 11:
                    columnSeries.ItemsSource = GetDataForPipeByChild();
                    break;
                default:
                    columnSeries.ItemsSource = GetData(pType);
                    break;
            }
            // Column colour comes from GetColor, so charts of the same kind across layers share a
            // colour, e.g. both material charts (2 and 5) are orange.
            Style dataPointStyle = new Style(typeof(ColumnDataPoint));
            SolidColorBrush backgroundBrush = new SolidColorBrush(GetColor(pType));
            Setter backgroundSetter = new Setter(Control.BackgroundProperty, backgroundBrush);
            dataPointStyle.Setters.Add(backgroundSetter);
            columnSeries.ColumnWidth = 30;

            CategoryAxis independentAxis = new CategoryAxis
            {
                Orientation = AxisOrientation.X,
                Location = AxisLocation.Auto,
            };
            columnSeries.IndependentAxis = independentAxis;

            columnSeries.DataPointStyle = dataPointStyle;

            // Used as the legend style; zero width and height leave the single series without a
            // visible legend.
            Style s = new Style(typeof(Control));

            s.Setters.Add(new Setter(Control.WidthProperty, 0));
            s.Setters.Add(new Setter(Control.HeightProperty, 0));

            // An exception while swapping series is shown in a message box rather than thrown to
            // the caller.
            try
            {
                switch (pType)
                {
                    case 1:
                        ValveByType.Series.Clear();
                        ValveByType.LegendStyle = s;
                        ValveByType.Series.Add(columnSeries);
                        break;
                    case 2:
                        ValveByMaterial.Series.Clear();
                        ValveByMaterial.LegendStyle = s;
                        ValveByMaterial.Series.Add(columnSeries);
                        break;
                    case 3:
                        ValveByStatus.Series.Clear();
                        ValveByStatus.LegendStyle = s;
                        ValveByStatus.Series.Add(columnSeries);
                        break;
                    case 7:
                        ValveByOld.Series.Clear();
                        ValveByOld.LegendStyle = s;
                        ValveByOld.Series.Add(columnSeries);
                        break;

                    case 4:
                        MainMeterByType.Series.Clear();
                        MainMeterByType.LegendStyle = s;
                        MainMeterByType.Series.Add(columnSeries);
                        break;
                    case 5:
                        MainMeterByMaterial.Series.Clear();
                        MainMeterByMaterial.LegendStyle = s;
                        MainMeterByMaterial.Series.Add(columnSeries);
                        break;
                    case 6:
                        MainMeterByStatus.Series.Clear();
                        MainMeterByStatus.LegendStyle = s;
                        MainMeterByStatus.Series.Add(columnSeries);
                        break;
                    case 8:
                        MainMeterByOld.Series.Clear();
                        MainMeterByOld.LegendStyle = s;
                        MainMeterByOld.Series.Add(columnSeries);
                        break;

                    // Types 9 and 10 share one chart, so the pipe selector switches it between the
                    // material and diameter groupings.
                    case 9:
                    case 10:
                        PipeByType.Series.Clear();
                        PipeByType.LegendStyle = s;
                        PipeByType.Series.Add(columnSeries);
                        break;
                    case 11:
                        PipeByChild.Series.Clear();
                        PipeByChild.LegendStyle = s;
                        PipeByChild.Series.Add(columnSeries);
                        break;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
        /// <summary>
        /// Same column setup as CreateChart but always orange, 35 wide and with no explicit
        /// category axis; called from QueryTask_ExecuteCompleted with counts per customer type.
        /// </summary>
        private void CreateChartByMeter(List<ChartData> pDataList)
        {
            FixedWidthColumnSeries columnSeries = new FixedWidthColumnSeries();
            columnSeries.SetBinding(ColumnSeries.ItemsSourceProperty, new Binding());
            columnSeries.DependentValuePath = "ColumnValue";
            columnSeries.IndependentValuePath = "ColumnName";
            columnSeries.ItemsSource = pDataList;
            Style dataPointStyle = new Style(typeof(ColumnDataPoint));
            SolidColorBrush backgroundBrush = new SolidColorBrush(Colors.Orange);
            Setter backgroundSetter = new Setter(Control.BackgroundProperty, backgroundBrush);
            dataPointStyle.Setters.Add(backgroundSetter);
            columnSeries.ColumnWidth = 35;
            columnSeries.DataPointStyle = dataPointStyle;

            Style s = new Style(typeof(Control));

            s.Setters.Add(new Setter(Control.WidthProperty, 0));
            s.Setters.Add(new Setter(Control.HeightProperty, 0));

            PipeByMeter.Series.Clear();
            PipeByMeter.LegendStyle = s;
            PipeByMeter.Series.Add(columnSeries);
        }
        /// <summary>
        /// Requests every row and field of the meter layer without geometry; each call makes a new
        /// QueryTask with its own handlers, and the result arrives in QueryTask_ExecuteCompleted or
        /// QueryTask_Failed.
        /// </summary>
        private void CreateChartByMeter()
        {
            string url = @"http://gisserver.example/ArcGIS/rest/services/Meters/MapServer/0";
            QueryTask queryTask = new QueryTask(url);
            queryTask.ExecuteCompleted += new EventHandler<QueryEventArgs>(QueryTask_ExecuteCompleted);
            queryTask.Failed += new EventHandler<TaskFailedEventArgs>(QueryTask_Failed);
            Query query = new Query();
            query.OutFields.Add("*");
            query.Where = "1 = 1";
            query.ReturnGeometry = false;
            queryTask.ExecuteAsync(query);
        }
        /// <summary>
        /// Types not listed fall through to the initial blue; e.g. type 5 gives orange and type 11
        /// gives red.
        /// </summary>
        private static Color GetColor(int pType)
        {
            Color color = Colors.Blue;
            switch (pType)
            {
                case 1:
                case 4:
                case 11:
                    color = Colors.Red;
                    break;
                case 2:
                case 5:
                    color = Colors.Orange;
                    break;
                case 3:
                case 6:
                    color = Colors.Green;
                    break;
                case 7:
                case 8:
                case 9:
                case 10:
                    color = Colors.Blue;
                    break;
            }
            return color;
        }

        /// <summary>
        /// Counts features of one layer per distinct value of one field. Example for Valves by
        /// Material_ID with values PVC, CI, PVC: sorted to CI, PVC, PVC, grouped into CI=1 and
        /// PVC=2, then relabelled by ChangeTitleColumn.
        /// </summary>
        private List<ChartData> GetData(int pType)
        {
            List<ChartData> dataList = new List<ChartData>();
            List<string> columnNameList;
            string layerName = string.Empty;
            string fieldName = string.Empty;

            switch (pType)
            {
                case 1:
                    layerName = "Valves";
                    fieldName = "Valve_Name";
                    break;
                case 2:
                    layerName = "Valves";
                    fieldName = "Material_ID";
                    break;
                case 3:
                    layerName = "Valves";
                    fieldName = "Status_ID";
                    break;
                case 4:
                    layerName = "MainMeters";
                    fieldName = "MeterType_ID";
                    break;
                case 5:
                    layerName = "MainMeters";
                    fieldName = "Material_ID";
                    break;
                case 6:
                    layerName = "MainMeters";
                    fieldName = "Status_ID";
                    break;
                case 9:
                    layerName = "Pipes";
                    fieldName = "Material_ID";
                    break;
                case 10:
                    layerName = "Pipes";
                    fieldName = "Pipe_Diameter_ID";
                    break;
            }

            // Null or empty attribute values become the empty string, which ChangeTitleColumn
            // gives its fallback label. Sorting before grouping puts the columns in order of the
            // raw codes.
            columnNameList = foundFeatureList.Where(o => o.FeatureClassName == layerName)
                   .Select(o => StringUtility.IsNullOrEmpty(o.FoundFeature.Attributes[fieldName]) ? string.Empty : o.FoundFeature.Attributes[fieldName].ToString())
                   .OrderBy(o => o).ToList();

            // With no matching features an empty list is returned and no relabelling happens.
            if (columnNameList.Count > 0)
            {
                dataList = columnNameList.GroupBy(o => o).Select(o => new ChartData(o.Key, o.Count())).ToList();

                ChangeTitleColumn(dataList);
            }
            return dataList;
        }

        /// <summary>
        /// Puts each feature's age value into six fixed bands, always all six once any feature
        /// matches, even with zero counts.
        /// </summary>
        private List<ChartData> GetDataByOld(int pType)
        {
            List<ChartData> dataList = new List<ChartData>();
            List<string> columnNameList;
            string layerName = string.Empty;
            string fieldName = string.Empty;

            switch (pType)
            {
                case 7:
                    layerName = "Valves";
                    fieldName = "Valve_Old";
                    break;
                case 8:
                    layerName = "MainMeters";
                    fieldName = "Meter_Old";
                    break;
            }

            columnNameList = foundFeatureList.Where(o => o.FeatureClassName == layerName)
                   .Select(o => StringUtility.IsNullOrEmpty(o.FoundFeature.Attributes[fieldName]) ? string.Empty : o.FoundFeature.Attributes[fieldName].ToString())
                   .OrderBy(o => o).ToList();

            if (columnNameList.Count > 0)
            {
                // Values failing the positive-integer check count as 0 and land in the first band.
                // Example: "3", "12", "x", "40" become 3, 12, 0, 40, giving counts 2, 0, 1, 0, 0,
                // 1. The bands cover every integer with no overlap, so each value is counted once.
                dataList.Add(new ChartData("<5 Năm", columnNameList.Select(o => NumberUtility.IsIntergerPositive(o) ? int.Parse(o) : 0).Where(o => o < 5).Count()));
                dataList.Add(new ChartData("5-10 Năm", columnNameList.Select(o => NumberUtility.IsIntergerPositive(o) ? int.Parse(o) : 0).Where(o => o >= 5 && o <= 10).Count()));
                dataList.Add(new ChartData("11-15 Năm", columnNameList.Select(o => NumberUtility.IsIntergerPositive(o) ? int.Parse(o) : 0).Where(o => o >= 11 && o <= 15).Count()));
                dataList.Add(new ChartData("16-20 Năm", columnNameList.Select(o => NumberUtility.IsIntergerPositive(o) ? int.Parse(o) : 0).Where(o => o >= 16 && o <= 20).Count()));
                dataList.Add(new ChartData("21-30 Năm", columnNameList.Select(o => NumberUtility.IsIntergerPositive(o) ? int.Parse(o) : 0).Where(o => o >= 21 && o <= 30).Count()));
                dataList.Add(new ChartData("Trên 30 Năm", columnNameList.Select(o => NumberUtility.IsIntergerPositive(o) ? int.Parse(o) : 0).Where(o => o > 30).Count()));
            }
            return dataList;
        }

        /// <summary>
        /// For each node type, collects the node ids at both ends of pipes whose end type matches,
        /// then counts distinct ids. A valve at Node1 of one pipe and Node2 of another is therefore
        /// counted once.
        /// </summary>
        private List<ChartData> GetDataForPipeByChild()
        {
            List<ChartData> dataList = new List<ChartData>();
            List<QueryFeatureClass> featureClassList = foundFeatureList.Where(o => o.FeatureClassName == "Pipes").ToList();
            string headerName = string.Empty;

            for (int i = 0; i < 3; i++)
            {
                switch (i)
                {
                    case 0:
                        headerName = "Valves";
                        break;
                    case 1:
                        headerName = "Meters";
                        break;
                    case 2:
                        headerName = "Junctions";
                        break;
                }
                List<object> objectIdList = featureClassList.Where(o => StringUtility.CompareObject(o.FoundFeature.Attributes["TypeOfNode1"], headerName))
                    .Select(o => o.FoundFeature.Attributes["Node1"]).ToList();
                objectIdList.AddRange(featureClassList.Where(o => StringUtility.CompareObject(o.FoundFeature.Attributes["TypeOfNode2"], headerName))
                    .Select(o => o.FoundFeature.Attributes["Node2"]).ToList());
                // Distinct uses the attribute values' own equality, so ids stored with different
                // types are not merged.
                dataList.Add(new ChartData(headerName, objectIdList.Distinct().Count()));
            }
            return dataList;
        }

        /// <summary>
        /// Adds five text columns whose keys are the same names LoadMeterDataGrid uses for
        /// RowDictionary entries; each key is also passed as the converter parameter and used to
        /// look up the header in rm.
        /// </summary>
        private void LoadMeterHeaderDataGrid()
        {
            string columnName = string.Empty;
            for (int i = 0; i < 5; i++)
            {
                switch (i)
                {
                    case 0:
                        columnName = "CustomerCode";
                        break;
                    case 1:
                        columnName = "CustomerName";
                        break;
                    case 2:
                        columnName = "Address";
                        break;
                    case 3:
                        columnName = "Use";
                        break;
                    case 4:
                        columnName = "TargetType";
                        break;
                }

                DataGridTextColumn dataColumn = new DataGridTextColumn();
                dataColumn.Header = rm.GetString(columnName);
                dataColumn.Binding = new Binding { Converter = new RowDictionaryIndexConverter(), ConverterParameter = columnName };
                MeterGrid.Columns.Add(dataColumn);
            }
        }

        /// <summary>
        /// Sorts meters by TargetType and builds rows where each group's subtotal row sits above
        /// its detail rows, followed by one grand total row. Needs at least one meter because of
        /// meterList[0]; QueryTask_ExecuteCompleted loads it only when the list is non-empty.
        /// </summary>
        private void LoadMeterDataGrid(List<MeterClass> pMeterList)
        {
            MeterGrid.ItemsSource = null;
            ObservableCollection<RowDictionary> all = new ObservableCollection<RowDictionary>();

            List<MeterClass> meterList = pMeterList.OrderBy(o => o.TargetType).ToList();
            string old = meterList[0].TargetType, blank = string.Empty;
            int count = 0, index = 0;
            double total = 0, sum = 0;

            // A blank trailing meter whose empty TargetType differs from the last real group, so
            // that group's subtotal is written too. Example: KD 2, KD 3, SH 5 gives rows "KD (2)"
            // 5, KD, KD, "SH (1)" 5, SH, then the total 10.
            meterList.Add(new MeterClass(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty));
            foreach (MeterClass meter in meterList)
            {
                RowDictionary record = new RowDictionary();
                if (!StringUtility.CompareObject(old, meter.TargetType))
                {
                    // The "type (count)" text is what MeterGrid_LoadingRow recognises, by its
                    // parentheses, as a subtotal row.
                    record["CustomerCode"] = old + " (" + count.ToString() + ")";
                    record["CustomerName"] = blank;
                    record["Address"] = blank;
                    record["Use"] = sum.ToString();
                    record["TargetType"] = blank;
                    all.Insert(index, record);
                    // index is where the next group's subtotal row will be inserted: past this
                    // group's subtotal row and its count detail rows.
                    index = index + count + 1;
                    old = meter.TargetType;
                    count = 0;
                    sum = 0;
                    record = new RowDictionary();
                }
                // The meter that opens a group is a detail row of it too; the blank trailing
                // entry is not.
                if (meter != meterList[meterList.Count - 1])
                {
                    record["CustomerCode"] = meter.CustomerCode;
                    record["CustomerName"] = meter.CustomerName;
                    record["Address"] = meter.Address;
                    record["Use"] = meter.Use;
                    record["TargetType"] = meter.TargetType;
                    // Non-numeric Use text adds 0 to both the group and grand totals, but it is
                    // still shown unchanged in the detail row.
                    sum = sum + (NumberUtility.IsDouble(meter.Use) ? Double.Parse(meter.Use) : 0);
                    total = total + (NumberUtility.IsDouble(meter.Use) ? Double.Parse(meter.Use) : 0);
                    all.Add(record);
                    count++;
                }
            }
            RowDictionary summary = new RowDictionary();
            // The " : " in this text is how MeterGrid_LoadingRow recognises the total row.
            summary["CustomerCode"] = "TTT : ";
            summary["CustomerName"] = blank;
            summary["Address"] = blank;
            summary["Use"] = total.ToString();
            summary["TargetType"] = blank;
            all.Add(summary);

            MeterGrid.ItemsSource = all;
        }

        /// <summary>
        /// Replaces raw codes with display labels in place on the same ChartData objects. One
        /// switch serves materials, statuses, meter types and customer types, so a code is
        /// relabelled whichever chart it appears in. Unknown non-empty codes are kept, and empty
        /// ones get the fallback label.
        /// </summary>
        private void ChangeTitleColumn(List<ChartData> pDataList)
        {
            foreach (ChartData item in pDataList)
            {
                switch (item.ColumnName)
                {
                    case "HDPE":
                        item.ColumnName = "HDPE";
                        break;
                    case "NHOM":
                        item.ColumnName = "Nhôm";
                        break;
                    case "CI":
                        item.ColumnName = "Ống gang";
                        break;
                    case "PVC":
                        item.ColumnName = "Nhựa PVC";
                        break;
                    case "uPVC":
                        item.ColumnName = "Nhựa uPVC";
                        break;
                    case "PE":
                        item.ColumnName = "PE";
                        break;
                    case "TTK":
                        item.ColumnName = "Tráng kẽm";
                        break;
                    case "GANG":
                        item.ColumnName = "Gang";
                        break;

                    case "1":
                        item.ColumnName = "Đang sử dụng tốt";
                        break;
                    case "2":
                        item.ColumnName = "Đang bị lỗi";
                        break;
                    case "3":
                        item.ColumnName = "Không hoạt động";
                        break;

                    case "DHC":
                        item.ColumnName = "Đồng hồ cơ";
                        break;
                    case "DHDT":
                        item.ColumnName = "Đồng hồ điện từ";
                        break;
                    case "DHKV":
                        item.ColumnName = "Đồng hồ khu vực";
                        break;
                    case "DHV":
                        item.ColumnName = "Đồng hồ vùng";
                        break;

                    case "HCSN":
                        item.ColumnName = "HCSN";
                        break;
                    case "SH":
                        item.ColumnName = "Sinh Hoạt";
                        break;
                    case "DV":
                        item.ColumnName = "Sản xuất";
                        break;
                    case "KD":
                        item.ColumnName = "Doanh nghiệp";
                        break;

                    default:
                        if (StringUtility.IsNullOrEmpty(item.ColumnName))
                            item.ColumnName = "Khác";
                        break;
                }
            }
        }
        #endregion

        #region Private Events
        /// <summary>
        /// On failure only a message is shown; the meter chart and grid keep whatever they showed
        /// before.
        /// </summary>
        private void QueryTask_Failed(object sender, TaskFailedEventArgs args)
        {
            MessageBox.Show("Query failed: " + args.Error);
        }
        /// <summary>
        /// Finds the meters that Pipes features name as end nodes of type Meters, keeps the queried
        /// meter rows whose OBJECTID matches, charts them per customer type and lists them in the
        /// grid.
        /// </summary>
        private void QueryTask_ExecuteCompleted(object sender, QueryEventArgs args)
        {
            FeatureSet featureSet = args.FeatureSet;
            List<Graphic> resultGraphic = new List<Graphic>();

            if (featureSet != null && featureSet.Features.Count > 0)
            {
                foreach (Graphic item in featureSet.Features)
                {
                    resultGraphic.Add(item);
                }
            }

            List<ChartData> dataList = new List<ChartData>();
            List<QueryFeatureClass> pipeFeatureList = foundFeatureList.Where(o => o.FeatureClassName == "Pipes").ToList();
            List<object> objectIdList = pipeFeatureList.Where(o => StringUtility.CompareObject(o.FoundFeature.Attributes["TypeOfNode1"], "Meters"))
                    .Select(o => o.FoundFeature.Attributes["Node1"]).ToList();
            objectIdList.AddRange(pipeFeatureList.Where(o => StringUtility.CompareObject(o.FoundFeature.Attributes["TypeOfNode2"], "Meters"))
                    .Select(o => o.FoundFeature.Attributes["Node2"]).ToList());
            List<object> meterIdList = objectIdList.Distinct().ToList();
            // Matching compares the node values by Equals against the string form of each
            // OBJECTID.
            List<Graphic> meterGraphicList = resultGraphic.Where(o => meterIdList.Contains((o.Attributes["OBJECTID"].ToString()))).ToList();
            string columnName = string.Empty;
            // Exactly four customer type columns are built; meters with any other Cus_Type_ID are
            // listed in the grid but not counted in the chart.
            for (int i = 0; i < 4; i++)
            {
                switch (i)
                {
                    case 0:
                        columnName = "HCSN";
                        break;
                    case 1:
                        columnName = "SH";
                        break;
                    case 2:
                        columnName = "DV";
                        break;
                    case 3:
                        columnName = "KD";
                        break;
                }
                // Count runs at once, so each column is counted with the code set on that pass.
                dataList.Add(new ChartData(columnName, meterGraphicList.Where(o => StringUtility.CompareObject(o.Attributes["Cus_Type_ID"], columnName)).Count()));
            }
            // Relabelling comes after counting because matching uses the raw codes.
            ChangeTitleColumn(dataList);
            CreateChartByMeter(dataList);

            List<MeterClass> meterList = new List<MeterClass>();
            foreach (Graphic item in meterGraphicList)
            {
                meterList.Add(new MeterClass(item.Attributes["Cus_ID"], item.Attributes["Cus_Name"], item.Attributes["Cus_HouseNo"],
                    item.Attributes["Meter_Value"], item.Attributes["Cus_Type_ID"]));
            }
            // With no matched meters the grid is left as it was.
            if (meterList.Count > 0)
            {
                LoadMeterDataGrid(meterList);
            }
        }
        private void PipeType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 shows pipe diameters (type 10); index 0 and any other index, such as -1 with
            // no selection, show materials (type 9).
            switch (PipeType.SelectedIndex)
            {
                case 0:
                    CreateChart(9);
                    break;
                case 1:
                    CreateChart(10);
                    break;
                default:
                    CreateChart(9);
                    break;
            }
        }
        /// <summary>
        /// Tells rows apart by CustomerCode: text with parentheses is a subtotal, turned yellow and
        /// given a localized group name, text with " : " is the grand total and turns red, and
        /// anything else is a detail row and turns white.
        /// </summary>
        private void MeterGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            RowDictionary dictionary = e.Row.DataContext as RowDictionary;
            string column = dictionary["CustomerCode"] == null ? string.Empty : dictionary["CustomerCode"].ToString();
            if (column.Contains("(") && column.Contains(")"))
            {
                if (column.Contains("DV ("))
                {
                    // Replace swaps every occurrence of the code, e.g. "DV (3)" becomes the
                    // localized label followed by " (3)"; the dictionary value itself is changed,
                    // not only what is displayed.
                    dictionary["CustomerCode"] = column.Replace("DV", rm.GetString("GroupDV"));
                }
                else if (column.Contains("KD ("))
                {
                    dictionary["CustomerCode"] = column.Replace("KD", rm.GetString("GroupKD"));
                }
                else if (column.Contains("SH ("))
                {
                    dictionary["CustomerCode"] = column.Replace("SH", rm.GetString("GroupSH"));
                }
                else if (column.Contains("HCSN ("))
                {
                    dictionary["CustomerCode"] = column.Replace("HCSN", rm.GetString("GroupHCSN"));
                }
                e.Row.Background = new SolidColorBrush(Colors.Yellow);
                return;
            }
            else if (column.Contains(" : "))
            {
                dictionary["CustomerCode"] = column.Replace("TTT", rm.GetString("TotalFullLine"));
                e.Row.Background = new SolidColorBrush(Colors.Red);
                return;
            }
            else
            {
                e.Row.Background = new SolidColorBrush(Colors.White);
                return;
            }
        }
        private void bntSearch_Click(object sender, RoutedEventArgs e)
        {
            // mainPage is set only by the constructor taking a MainPage; the other constructors
            // hide the search box and button.
            mainPage.SearchValue = txtSearch.Text.Trim();
            mainPage.AttributeSearch();
            // This class never enables the button again; it is exposed through the SearchButton
            // property.
            bntSearch.IsEnabled = false;
        }
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the box on every focus, including text typed before focus left it.
            txtSearch.Text = string.Empty;
        }
        #endregion
    }
}
