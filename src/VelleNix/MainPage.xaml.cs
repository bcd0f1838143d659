/*
 * Runs the map page. Toolbar buttons zoom, step back and forward through a recorded extent
 * history, and toggle full screen. Drawn shapes or a search value start queries that go through
 * the visible configured query layers one at a time. Each response is tagged with its layer's
 * settings, gathered in foundFeatureList and handed to MainReport after the last layer answers. At
 * startup, stored snapping flags choose which layers' features are fetched into graphicList.
 * Editing mode lays those features out invisibly so that mouse moves can place a snap marker on
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Collections.Generic;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.Toolkit;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml.Linq;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Windows.Browser;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Windows.Controls.DataVisualization.Charting;
using VelleNix.Classes;
using VelleNix.Common;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;


namespace VelleNix
{
    public partial class MainPage : UserControl
    {
        #region Private Properties
        /// <summary>
        /// Returns null when the running application object is not an App; the constructor checks
        /// for this before reading AppConfig.
        /// </summary>
        public App CurrentApp { get { return Application.Current as App; } }

        /// <summary>
        /// A mode tag shared by several handlers. "zoomin" and "zoomout" decide what a finished
        /// rectangle does, while "AttributeQuery" and "SelectionQuery" decide how
        /// QueryTask_ExecuteCompleted sends the query for the next layer. The toolbar handlers
        /// reset it to empty.
        /// </summary>
        string _toolMode = "";

        /// <summary>
        /// Extents in visiting order. _currentExtentIndex points at the one shown. Previous and
        /// Next move the index, and a new navigation cuts off every entry after it.
        /// </summary>
        List<Envelope> _extentHistory = new List<Envelope>();
        int _currentExtentIndex = 0;
        /// <summary>
        /// Previous/Next set this to false before calling ZoomTo, so the extent change that follows
        /// is not recorded as a new history entry.
        /// </summary>
        bool _newExtent = true;
        /// <summary>
        /// Cached in MyToolbar_Loaded from toolbar items 3 and 4. A direction with nothing left to
        /// visit is shown at opacity 0.3 with hit testing off. MyMap_ExtentChanged reads these for
        /// every extent change after the first.
        /// </summary>
        Image _previousExtentImage;
        Image _nextExtentImage;


        bool isEdit = false;
        Graphic activeGraphic;
        GraphicsLayer graphicContentLayer;
        GraphicsLayer graphicSnapLayer;
        /// <summary>
        /// Features fetched by QueryBySnap for the checked snapping layers. StartEdit_Click copies
        /// them onto the content layer.
        /// </summary>
        List<Graphic> graphicList = new List<Graphic>();
        /// <summary>
        /// Both normal symbols use alpha 0, so the features are not visible on the content layer
        /// that raises the mouse events.
        /// </summary>
        MarkerSymbol normalSymbol = new SimpleMarkerSymbol() { Size = 20, Color = new SolidColorBrush(Color.FromArgb(0, 190, 255, 232)) };
        SimpleLineSymbol normalLineSymbol = new SimpleLineSymbol() { Width = 4, Color = new SolidColorBrush(Color.FromArgb(0, 190, 255, 232)) };
        /// <summary>
        /// Marker placed on the snap layer at the point the cursor snaps to.
        /// </summary>
        MarkerSymbol snapSymbol = new SimpleMarkerSymbol() { Size = 12, Color = new SolidColorBrush(Colors.Green) };

        /// <summary>
        /// MyDrawObject draws rectangles for zoom in and out. MyDrawSurface draws the selection
        /// shape in whatever mode esriTools chose.
        /// </summary>
        Draw MyDrawObject;
        Draw MyDrawSurface;

        /// <summary>
        /// The selection shape shown on MyGraphicsLayer while its query runs.
        /// </summary>
        Graphic queryGraphic = null;
        /// <summary>
        /// Index into the visible query layers of the query now in flight. Only one query runs at a
        /// time, so the index also names the layer of the next response.
        /// </summary>
        int countCurrentQuery = 0;
        List<QueryFeatureClass> foundFeatureList = new List<QueryFeatureClass>();

        ApplicationConfig AppConfig = null;

        /// <summary>
        /// Kept so that each later layer in a selection chain is queried with the same shape.
        /// </summary>
        Geometry geometryBySelect = null;
        ResourceManager rm = null;

        /// <summary>
        /// Created by the first menu click and reused after that. The query completion handler
        /// writes results into it.
        /// </summary>
        MainReport mainReport = null;
        /// <summary>
        /// Text matched by QueryByAttribute. Null is treated as empty.
        /// </summary>
        public string SearchValue = string.Empty;
        #endregion

        #region MainPage Constructor
        public MainPage()
        {
            InitializeComponent();
            // AppConfig stays null when CurrentApp is null. The selection handlers then skip
            // querying.
            AppConfig = (CurrentApp == null) ? null : CurrentApp.AppConfig;
            // Looks up localized strings by key for grid headers, button captions, prompts and the
            // total label.
            rm = new ResourceManager("VelleNix.Resources.SollenexResource", System.Reflection.Assembly.GetExecutingAssembly());

            // Finishing a rectangle calls myDrawObject_DrawComplete, which zooms according to
            // _toolMode.
            MyDrawObject = new Draw(MyMap)
            {
                FillSymbol = Application.Current.Resources["DefaultFillSymbol"] as FillSymbol,
                DrawMode = DrawMode.Rectangle
            };
            MyDrawObject.DrawComplete += new EventHandler<ESRI.ArcGIS.Client.DrawEventArgs>(myDrawObject_DrawComplete);

            // No DrawMode is set here. esriTools_ToolbarItemClicked chooses it and also enables
            // the surface.
            MyDrawSurface = new Draw(MyMap)
            {
                LineSymbol = Application.Current.Resources["DefaultLineSymbol"] as SimpleLineSymbol,
                FillSymbol = Application.Current.Resources["DefaultFillSymbol"] as FillSymbol
            };
            MyDrawSurface.DrawComplete += new EventHandler<ESRI.ArcGIS.Client.DrawEventArgs>(MyDrawSurface_DrawComplete);

            // Selects the first search layer
            this.SelectLayer.SelectedIndex = 0;

            // A value saved by bntSave_Click in isolated storage takes precedence over the
            // application setting.
            IsolatedStorageSettings isoSettings = IsolatedStorageSettings.ApplicationSettings;
            string[] bnts = new string[3];

            // The flags are comma-separated "1"/"0" values in the order valve, meter, pipe. For
            // example, "1,0,1" checks Valve and Pipe and queues two snap queries.
            if (isoSettings.Contains("SnappingConfig"))
                bnts = isoSettings["SnappingConfig"].ToString().Split(',');
            else
                bnts = ConfigurationManager.AppSettings["SnappingConfig"].Split(',');

            List<string> layers = new List<string>();

            // With any other number of entries, the checkboxes keep their XAML state and no snap
            // query is sent.
            if (bnts.Length == 3)
            {
                for (int i = 0; i < bnts.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            // Any value other than "1" unchecks the box.
                            ckbValve.IsChecked = bnts[i] == "1" ? true : false;
                            if (ckbValve.IsChecked == true)
                                layers.Add("http://gis.example/ArcGIS/rest/services/Valves/MapServer/0");
                            break;
                        case 1:
                            ckbMeter.IsChecked = bnts[i] == "1" ? true : false;
                            if (ckbMeter.IsChecked == true)
                                layers.Add("http://gis.example/ArcGIS/rest/services/Meters/MapServer/0");
                            break;
                        case 2:
                            ckbPipe.IsChecked = bnts[i] == "1" ? true : false;
                            if (ckbPipe.IsChecked == true)
                                layers.Add("http://gis.example/ArcGIS/rest/services/Pipes/MapServer/0");
                            break;
                        default:
                            break;
                    }
                }

                // Each snap query is asynchronous. Its features are appended to graphicList as its
                // response arrives.
                foreach (string item in layers)
                {
                    QueryBySnap(item);
                }
            }
        }
        #endregion

        #region MyMap Event

        private void MyMap_MouseClick(object sender, Map.MouseEventArgs e)
        {
        }

        private void MyMap_ExtentChanged(object sender, ExtentEventArgs e)
        {
            // The first extent change has no old extent and seeds history entry 0.
            if (e.OldExtent == null)
            {
                _extentHistory.Add(e.NewExtent.Clone());
            }
            else
            {
                if (_newExtent)
                {
                    // Moving to a new extent discards the forward entries. For example, with
                    // [A,B,C] shown at index 0, a new extent D sets the index to 1, removes B and
                    // C, and appends D, giving [A,D] at index 1.
                    _currentExtentIndex += 1;
                    if (_extentHistory.Count - _currentExtentIndex > 0)
                        _extentHistory.RemoveRange(_currentExtentIndex, _extentHistory.Count - _currentExtentIndex);
                    // After the cut there is no entry ahead, so Next is dimmed and disabled.
                    if (_nextExtentImage.IsHitTestVisible)
                    {
                        _nextExtentImage.Opacity = 0.3;
                        _nextExtentImage.IsHitTestVisible = false;
                    }
                    _extentHistory.Add(e.NewExtent.Clone());
                    // At least one entry now lies behind, so Previous is enabled.
                    if (_previousExtentImage.IsHitTestVisible == false)
                    {
                        _previousExtentImage.Opacity = 1;
                        _previousExtentImage.IsHitTestVisible = true;
                    }
                }
                else
                {
                    // This change came from Previous/Next. Map interaction, switched off before
                    // the ZoomTo, is restored, and later changes are recorded again.
                    MyMap.IsHitTestVisible = true;
                    _newExtent = true;
                }
            }
        }

        private void MyMap_MouseEnter(object sender, GraphicMouseEventArgs e)
        {
        }

        private void MyMap_MouseLeave(object sender, GraphicMouseEventArgs e)
        {
        }
        #endregion

        #region Menu Event
        /// <summary>
        /// Prepares the report for an attribute search. The query itself is started by
        /// AttributeSearch with SearchValue.
        /// </summary>
        private void bntAttributeQuery_Click(object sender, RoutedEventArgs e)
        {
            this.ReportWindow.Visibility = Visibility.Collapsed;

            _toolMode = "AttributeQuery";
            SelectToolbar.Visibility = Visibility.Collapsed;

            if (mainReport == null)
            {
                // The report receives this page, the current result list and the report window,
                // and replaces whatever MainPanel held.
                mainReport = new MainReport(this, foundFeatureList, ReportWindow);
                MainPanel.Children.Clear();
                MainPanel.Children.Add(mainReport);
            }

            mainReport.ToolMode = _toolMode;
            mainReport.MeterDataGrid.ItemsSource = null;
            mainReport.SearchText.Text = rm.GetString("InputSearchTitle");
            // A fresh empty list clears results from any earlier search before the header and
            // chart are reloaded.
            mainReport.FoundFeatureList = new List<QueryFeatureClass>();

            // Reload Header
            mainReport.LoadView();

            //Load Summary
            mainReport.LoadChart();

            // Show the window whether there is or not results
            this.ReportWindow.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only switches the report to selection mode. The query starts when the user finishes a
        /// shape drawn with an esriTools tool.
        /// </summary>
        private void bntSelectQuery_Click(object sender, RoutedEventArgs e)
        {
            this.ReportWindow.Visibility = Visibility.Collapsed;

            _toolMode = "SelectionQuery";

            if (mainReport == null)
            {
                mainReport = new MainReport(this, foundFeatureList, ReportWindow);
                MainPanel.Children.Clear();
                MainPanel.Children.Add(mainReport);
            }

            mainReport.ToolMode = _toolMode;
            mainReport.LoadView();
        }

        /// <summary>
        /// The page and the report, once it exists, switch culture together.
        /// </summary>
        private void bntEnglish_Click(object sender, RoutedEventArgs e)
        {
            ChangeLanguageByCulture("ChangeLanguage", "en-us");

            // Change Resource in MainReport
            if (mainReport != null)
            {
                mainReport.ChangeLanguageByCulture("ChangeLanguage", "en-us");
            }
        }

        private void bntVietnamese_Click(object sender, RoutedEventArgs e)
        {
            ChangeLanguageByCulture("ChangeLanguage", "vi-vn");

            // Change Resource in MainReport
            if (mainReport != null)
            {
                mainReport.ChangeLanguageByCulture("ChangeLanguage", "vi-vn");
            }
        }
        #endregion

        #region ToolBox Event
        /// <summary>
        /// Items 0 to 3 choose point, polyline, polygon and rectangle drawing. Any other index
        /// stops drawing and clears the shapes and results on MyGraphicsLayer.
        /// </summary>
        private void esriTools_ToolbarItemClicked(object sender, SelectedToolbarItemArgs e)
        {
            _toolMode = "SelectionQuery";
            switch (e.Index)
            {
                case 0:
                    MyDrawSurface.DrawMode = DrawMode.Point;
                    break;
                case 1:
                    MyDrawSurface.DrawMode = DrawMode.Polyline;
                    break;
                case 2:
                    MyDrawSurface.DrawMode = DrawMode.Polygon;
                    break;
                case 3:
                    MyDrawSurface.DrawMode = DrawMode.Rectangle;
                    break;
                default:
                    MyDrawSurface.DrawMode = DrawMode.None;

                    GraphicsLayer currentLayer = MyMap.Layers["MyGraphicsLayer"] as GraphicsLayer;
                    currentLayer.ClearGraphics();
                    break;
            }

            // The surface is enabled only while a shape mode is selected.
            MyDrawSurface.IsEnabled = (MyDrawSurface.DrawMode != DrawMode.None);

            StatusTextBlock.Text = e.Item.Text;
        }

        private void bntSearch_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Builds a where clause that matches SearchValue anywhere in any of the layer's query
        /// fields. For QueryFields "NAME,ADDR" and "O'Hara", the value becomes O''Hara and the loop
        /// yields "1 = 1 AND (NAME Like '%O''Hara%') OR  (ADDR Like '%O''Hara%') OR ". The
        /// Substring then removes the trailing " OR ". Because AND binds tighter than OR, the
        /// result selects rows where any field matches.
        /// </summary>
        private void QueryByAttribute(QueryLayer pQueryLayer)
        {
            QueryTask task = new QueryTask(pQueryLayer.ServiceUrl);

            // Shares the completion handler with QueryBySelect, which continues the chain with the
            // next layer.
            task.ExecuteCompleted += new EventHandler<QueryEventArgs>(QueryTask_ExecuteCompleted);
            task.Failed += new EventHandler<TaskFailedEventArgs>(QueryTask_Failed);

            ESRI.ArcGIS.Client.Tasks.Query query = new ESRI.ArcGIS.Client.Tasks.Query();
            query.OutFields.AddRange(pQueryLayer.OutFields.Split(','));
            query.ReturnGeometry = true;
            query.OutSpatialReference = MyMap.SpatialReference;

            string where = "1 = 1 AND";

            // Doubling single quotes keeps the value inside the SQL string literal.
            string val = (SearchValue ?? string.Empty).Replace("'", "''");

            foreach (string item in pQueryLayer.QueryFields.Split(','))
            {
                where += " (" + item + " Like '%" + val + "%') OR ";
            }

            where = where.Substring(0, where.Length - 4);

            query.Where = where;

            task.ExecuteAsync(query);
        }

        /// <summary>
        /// Acts only in selection mode. It replaces earlier shapes and results with the new shape,
        /// then queries the first visible layer. The completion handler queries the rest.
        /// </summary>
        private void MyDrawSurface_DrawComplete(object sender, ESRI.ArcGIS.Client.DrawEventArgs args)
        {
            if (_toolMode.Equals("SelectionQuery"))
            {
                GraphicsLayer currentLayer = MyMap.Layers["MyGraphicsLayer"] as GraphicsLayer;
                currentLayer.ClearGraphics();

                // Query on layers are visiable = true
                if (AppConfig != null)
                {
                    QueryLayer[] querylayers = AppConfig.QueryLayers.Where(o => o.Visiable == true).ToArray();

                    // Clear the list
                    foundFeatureList = new List<QueryFeatureClass>();
                    // The counter must start at 0, because the completion handler uses it to pick
                    // the layer whose settings tag each response.
                    countCurrentQuery = 0;

                    // Send query to servers
                    if (querylayers.Length > 0 && args.Geometry != null)
                    {
                        queryGraphic = new Graphic();
                        queryGraphic.Geometry = args.Geometry;
                        queryGraphic.Symbol = Application.Current.Resources["DefaultFillSymbol"] as FillSymbol;

                        currentLayer.Graphics.Insert(0, queryGraphic);

                        // Stored for the follow-up queries on later layers.
                        geometryBySelect = args.Geometry;

                        QueryBySelect(geometryBySelect, querylayers[0]);
                    }
                }

                // One shape per tool pick; the user chooses a tool again for another selection.
                MyDrawSurface.IsEnabled = false;
            }
        }

        /// <summary>
        /// A spatial query with the given geometry and no where clause, returning geometry in the
        /// map's spatial reference.
        /// </summary>
        private void QueryBySelect(Geometry pFoundGeometry, QueryLayer pQueryLayer)
        {
            QueryTask task = new QueryTask(pQueryLayer.ServiceUrl);
            task.ExecuteCompleted += new EventHandler<QueryEventArgs>(QueryTask_ExecuteCompleted);
            task.Failed += new EventHandler<TaskFailedEventArgs>(QueryTask_Failed);

            ESRI.ArcGIS.Client.Tasks.Query query = new ESRI.ArcGIS.Client.Tasks.Query();
            query.OutFields.AddRange(pQueryLayer.OutFields.Split(','));
            query.Geometry = pFoundGeometry;
            query.ReturnGeometry = true;
            query.OutSpatialReference = MyMap.SpatialReference;

            task.ExecuteAsync(query);
        }

        /// <summary>
        /// Handles the response for the layer at countCurrentQuery. Each feature gets a symbol for
        /// its geometry type, is drawn on MyGraphicsLayer and is recorded with that layer's
        /// settings. The handler then either sends the query for the next layer or, after the last
        /// one, hands the list to the report. A failed query goes to QueryTask_Failed, which only
        /// shows a message, so the chain does not continue.
        /// </summary>
        private void QueryTask_ExecuteCompleted(Object sender, ESRI.ArcGIS.Client.Tasks.QueryEventArgs args)
        {
            // Get fetures
            FeatureSet set = args.FeatureSet;

            // The current map layer
            GraphicsLayer currentLayer = MyMap.Layers["MyGraphicsLayer"] as GraphicsLayer;

            // Get querylayers are visiable = true
            if (AppConfig != null && AppConfig.QueryLayers.Length > 0)
            {
                // Recomputed on every response. The same layers must still be visible as when the
                // chain started, or the index will point at a different layer.
                QueryLayer[] querylayers = AppConfig.QueryLayers.Where(o => o.Visiable == true).ToArray();

                if (set != null && set.Features.Count > 0)
                {
                    // Insert into the map
                    foreach (Graphic item in set.Features)
                    {
                        // Points, polylines and polygons get symbols from the app resources. Other
                        // geometry types keep the symbol the service returned.
                        if (item.Geometry is MapPoint)
                        {
                            item.Symbol = Application.Current.Resources["PointSymbolForQuery"] as SimpleMarkerSymbol;
                        }
                        else if (item.Geometry is Polyline)
                        {
                            item.Symbol = Application.Current.Resources["DefaultLineSymbol"] as SimpleLineSymbol;
                        }
                        else if (item.Geometry is Polygon)
                        {
                            item.Symbol = Application.Current.Resources["FillSymbol"] as FillSymbol;
                        }
                        currentLayer.Graphics.Insert(0, item);

                        // LoadGridview later filters these records by layer name and builds its
                        // columns from the search field and header settings stored here.
                        foundFeatureList.Add(new QueryFeatureClass(querylayers[countCurrentQuery].LayerName,
                           querylayers[countCurrentQuery].OutFields,
                           querylayers[countCurrentQuery].QueryFields,
                           querylayers[countCurrentQuery].OutFieldForSearch,
                           querylayers[countCurrentQuery].HeaderForSearch,
                           item));
                    }

                }
                // The counter advances even when a layer returns nothing, so empty layers do not
                // stall the chain.
                countCurrentQuery++;

                // For example, with three visible layers the third response brings the count to 3
                // and opens the report. The first two responses each send the next query instead.
                // mainReport must already exist, which the menu handlers ensure.
                if (querylayers.Length == countCurrentQuery)
                {
                    mainReport.FoundFeatureList = foundFeatureList;
                    mainReport.LoadChart();
                    mainReport.SearchText.Text = rm.GetString("InputSearchTitle");
                    mainReport.SearchButton.IsEnabled = true;

                    // Show the window whether there is or not results
                    this.ReportWindow.Visibility = Visibility.Visible;
                }
                else
                {
                    if (countCurrentQuery < querylayers.Length)
                    {
                        // Any other mode ends the chain without a report.
                        switch (_toolMode)
                        {
                            case "AttributeQuery":
                                QueryByAttribute(querylayers[countCurrentQuery]);
                                break;
                            case "SelectionQuery":
                                QueryBySelect(geometryBySelect, querylayers[countCurrentQuery]);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches every feature ("1 = 1") with all fields from one snapping layer. It uses the
        /// map's spatial reference, so the coordinates can be compared directly with map positions
        /// of the mouse.
        /// </summary>
        private void QueryBySnap(string pUrlLayer)
        {
            QueryTask task = new QueryTask(pUrlLayer);

            task.ExecuteCompleted += new EventHandler<QueryEventArgs>(QuerySnap_ExecuteCompleted);
            task.Failed += new EventHandler<TaskFailedEventArgs>(QueryTask_Failed);

            ESRI.ArcGIS.Client.Tasks.Query query = new ESRI.ArcGIS.Client.Tasks.Query();
            query.OutFields.Add("*");

            query.ReturnGeometry = true;

            query.OutSpatialReference = MyMap.SpatialReference;
            query.Where = "1 = 1";

            task.ExecuteAsync(query);
        }

        private void QuerySnap_ExecuteCompleted(Object sender, ESRI.ArcGIS.Client.Tasks.QueryEventArgs args)
        {
            FeatureSet set = args.FeatureSet;

            if (set != null)
            {
                // Features are only appended; features from several responses accumulate in
                // graphicList.
                foreach (Graphic item in set.Features)
                {
                    graphicList.Add(item);
                }
            }
        }
        #endregion

        #region Search Layer
        private void SelectLayer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadGridview();
        }

        /// <summary>
        /// Rebuilds the detail grid for the chosen search layer. Index 0 shows Pipes, 1 Valves and
        /// 2 MainMeters. Any other index matches no record, so the grid stays empty.
        /// </summary>
        private void LoadGridview()
        {
            // Clear columns and data
            QueryDetailsDataGrid.Columns.Clear();
            QueryDetailsDataGrid.ItemsSource = null;
            // Resets text
            this.TotalValue.Text = string.Empty;
            string layerName = string.Empty;

            // Gets type of search layer
            switch (SelectLayer.SelectedIndex)
            {
                case 0:
                    layerName = "Pipes";
                    break;
                case 1:
                    layerName = "Valves";
                    break;
                case 2:
                    layerName = "MainMeters";
                    break;
                default:
                    break;
            }

            // With no results yet, the grid stays cleared.
            if (foundFeatureList.Count > 0)
            {
                // Search the selected layer
                var foundLayerFeatures = foundFeatureList.Where(o => o.FeatureClassName.Equals(layerName)).ToList();

                if (foundLayerFeatures.Count > 0)
                {
                    // Reset columns and data based on fields from settings
                    string[] header = foundLayerFeatures[0].HeaderForSearch.Split(',');
                    string[] outputField = foundLayerFeatures[0].FeatureOutFieldForSearch.Split(',');

                    // Check is it equal to the number of output fields as the number of columns
                    if (outputField.Length == header.Length)
                    {
                        // Loop through the header and bind columns
                        for (int i = 0; i < header.Length; i++)
                        {
                            DataGridTextColumn codeCol = new DataGridTextColumn();
                            // Header entries are resource keys, not display text.
                            codeCol.Header = rm.GetString(header[i]);
                            Binding codeBinding = new Binding();
                            // The converter gets the field name as its parameter and uses it to
                            // find the cell value in the row dictionary.
                            codeBinding.Converter = new RowDictionaryIndexConverter();
                            codeBinding.ConverterParameter = outputField[i];
                            codeCol.Binding = codeBinding;
                            QueryDetailsDataGrid.Columns.Add(codeCol);
                        }

                        // Loop through found featues and bind the definition field and the data
                        ObservableCollection<RowDictionary> rows = new ObservableCollection<RowDictionary>();
                        foreach (QueryFeatureClass item in foundLayerFeatures)
                        {
                            RowDictionary currentRow = new RowDictionary();
                            foreach (var fieldName in outputField)
                            {
                                // Each row copies only the configured search fields from the
                                // feature's attributes.
                                currentRow[fieldName] = item.FoundFeature.Attributes[fieldName];
                            }
                            rows.Add(currentRow);
                        }

                        QueryDetailsDataGrid.ItemsSource = rows;
                        // The localized "Total" text followed directly by the row count.
                        this.TotalValue.Text = rm.GetString("Total") + rows.Count.ToString();
                    }
                }
            }

        }
        #endregion

        private void bntShowReport_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Starts an attribute search across the visible query layers. It resets the result list
        /// and counter, clears MyGraphicsLayer, and queries the first layer.
        /// QueryTask_ExecuteCompleted sends the rest while _toolMode is "AttributeQuery", as set by
        /// bntAttributeQuery_Click.
        /// </summary>
        public void AttributeSearch()
        {
            //Query on layers are visiable = true
            QueryLayer[] querylayers = AppConfig.QueryLayers.Where(o => o.Visiable == true).ToArray();

            //Clear the list
            foundFeatureList = new List<QueryFeatureClass>();
            countCurrentQuery = 0;

            //Send query to servers
            if (querylayers.Length > 0)
            {
                GraphicsLayer currentLayer = MyMap.Layers["MyGraphicsLayer"] as GraphicsLayer;
                currentLayer.ClearGraphics();

                QueryByAttribute(querylayers[0]);
            }
        }

        private void bntCloseReport_Click(object sender, RoutedEventArgs e)
        {
            this.ResultsDisplay.Visibility = Visibility.Collapsed;
        }

        private void QueryTask_Failed(object sender, ESRI.ArcGIS.Client.Tasks.TaskFailedEventArgs args)
        {
            // Shows the task error. The query chain is not advanced from here.
            MessageBox.Show("Query failed: " + args.Error);
        }

        private void MyToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            // Items 3 and 4 are the Previous and Next buttons; their images show whether each
            // direction is available.
            _previousExtentImage = ((MyToolbar.Items[3] as ToolbarItem).Content as Image);
            _nextExtentImage = ((MyToolbar.Items[4] as ToolbarItem).Content as Image);
        }

        private void MyToolbar_ToolbarItemClicked(object sender, SelectedToolbarItemArgs e)
        {
            // Every click first turns off rectangle drawing and clears the mode, so only zoom in
            // and zoom out turn it back on.
            MyDrawObject.IsEnabled = false;
            _toolMode = string.Empty;

            switch (e.Index)
            {
                case 0:
                    // Zoom in
                    MyDrawObject.IsEnabled = true;
                    _toolMode = "zoomin";
                    break;
                case 1:
                    // Zoom out
                    MyDrawObject.IsEnabled = true;
                    _toolMode = "zoomout";
                    break;
                case 2:
                    break;
                case 3:
                    // Previous Extent
                    if (_currentExtentIndex != 0)
                    {
                        _currentExtentIndex--;
                        if (_currentExtentIndex == 0)
                        {
                            _previousExtentImage.Opacity = 0.3;
                            _previousExtentImage.IsHitTestVisible = false;
                        }
                        _newExtent = false;
                        // Interaction stays off until MyMap_ExtentChanged sees the resulting
                        // change and restores it.
                        MyMap.IsHitTestVisible = false;
                        MyMap.ZoomTo(_extentHistory[_currentExtentIndex]);
                        if (_nextExtentImage.IsHitTestVisible == false)
                        {
                            _nextExtentImage.Opacity = 1;
                            _nextExtentImage.IsHitTestVisible = true;
                        }
                    }
                    break;
                case 4:
                    // Next Extent
                    if (_currentExtentIndex < _extentHistory.Count - 1)
                    {
                        _currentExtentIndex++;
                        if (_currentExtentIndex == _extentHistory.Count - 1)
                        {
                            _nextExtentImage.Opacity = 0.3;
                            _nextExtentImage.IsHitTestVisible = false;
                        }
                        _newExtent = false;
                        MyMap.IsHitTestVisible = false;
                        MyMap.ZoomTo(_extentHistory[_currentExtentIndex]);
                        if (_previousExtentImage.IsHitTestVisible == false)
                        {
                            _previousExtentImage.Opacity = 1;
                            _previousExtentImage.IsHitTestVisible = true;
                        }
                    }
                    break;
                case 5:
                    // Pan
                    break;
                case 6:
                    // Full Extent
                    MyMap.ZoomTo(MyMap.Layers.GetFullExtent());
                    break;
                case 7:
                    // Fullscreen
                    Application.Current.Host.Content.IsFullScreen = !Application.Current.Host.Content.IsFullScreen;
                    break;
            }
        }

        private void MyToolbar_ToolbarIndexChanged(object sender, SelectedToolbarItemArgs e)
        {
            StatusTextBlock.Text = e.Item.Text;
        }

        /// <summary>
        /// In zoom-in mode the map zooms to the drawn rectangle. In zoom-out mode the current
        /// extent is enlarged by the ratio of its size to the rectangle's, around the rectangle's
        /// center.
        /// </summary>
        private void myDrawObject_DrawComplete(object sender, DrawEventArgs args)
        {
            if (_toolMode == "zoomin")
            {
                MyMap.ZoomTo(args.Geometry as Envelope);
            }
            else if (_toolMode == "zoomout")
            {
                Envelope extent = MyMap.Extent;
                Envelope envelope = args.Geometry as Envelope;
                MapPoint center = envelope.GetCenter();
                // The aspect ratios decide whether width or height drives the zoom factor.
                double yx = extent.Width / extent.Height;
                double yxEnvelope = envelope.Width / envelope.Height;
                Envelope zoomExtent = null;
                double zoom;
                // For example, a 1000×500 extent and a 100×100 rectangle give ratios 2 and 1, so
                // the else branch runs. There zoom = 5 and the height becomes 2500, giving an
                // envelope of zero width that spans center.Y ± 1250.
                if (yxEnvelope > yx)
                {
                    zoom = extent.Width / envelope.Width;
                    double zoomWidth = extent.Width * zoom;
                    zoomExtent = new Envelope(
                        new MapPoint(center.X - zoomWidth / 2, center.Y),
                        new MapPoint(center.X + zoomWidth / 2, center.Y));
                }
                else
                {
                    zoom = extent.Height / envelope.Height;
                    double zoomHeight = extent.Height * zoom;
                    zoomExtent = new Envelope(
                        new MapPoint(center.X, center.Y - zoomHeight / 2),
                        new MapPoint(center.X, center.Y + zoomHeight / 2));
                }
                if (zoomExtent != null)
                    MyMap.ZoomTo(zoomExtent);
            }
        }

        #region Editing

        /// <summary>
        /// Toggles editing. Stopping hides the editor and offers to save if any feature layer has
        /// unsaved edits. It then removes the snap and content layers and submits the hosting page.
        /// Starting puts the snapping features on a transparent content layer that drives the snap
        /// marker, and shows the editor.
        /// </summary>
        private void StartEdit_Click(object sender, RoutedEventArgs e)
        {
            // Stop editing
            if (isEdit)
            {
                isEdit = false;
                this.MyEditorWidget.Visibility = Visibility.Collapsed;

                // Prompt when the editor data has some changes
                if (CheckDataChange())
                {
                    // The editor widget's DataContext supplies the Editor whose Save command
                    // commits the changes.
                    if (HtmlPage.Window.Confirm(rm.GetString("QuestForEdit")))
                    {
                        ESRI.ArcGIS.Client.Editor editor = MyEditorWidget.DataContext as ESRI.ArcGIS.Client.Editor;

                        ICommand action = editor.Save;
                        action.Execute(null);
                    }
                }

                // Remove all graphic layers
                RemoveGraphicLayer(graphicContentLayer);
                RemoveGraphicLayer(graphicSnapLayer);

                this.StartEdit.Content = rm.GetString("Start");
                // Submits the hosting HTML page's form.
                HtmlPage.Document.Submit();
            }
            // Start editing
            else
            {
                isEdit = true;

                // New layers are made on every start. The previous ones were removed from the map
                // when editing stopped.
                graphicSnapLayer = new GraphicsLayer();
                graphicContentLayer = new GraphicsLayer();

                // Full set the graphics layer according to its type
                foreach (Graphic item in graphicList)
                {
                    // Points get the transparent marker; every other geometry gets the transparent
                    // line symbol.
                    if (item.Geometry is MapPoint)
                    {
                        item.Symbol = normalSymbol;
                    }
                    else
                    {
                        item.Symbol = normalLineSymbol;
                    }

                    graphicContentLayer.Graphics.Add(item);
                }
                // The snap layer is added first and the content layer second, with its mouse
                // handlers wired before it joins the map.
                MyMap.Layers.Add(graphicSnapLayer);
                graphicContentLayer.MouseMove += new GraphicsLayer.MouseEventHandler(GraphicContent_MouseMove);
                graphicContentLayer.MouseLeave += new GraphicsLayer.MouseEventHandler(GraphicContent_MouseLeave);
                MyMap.Layers.Add(graphicContentLayer);

                this.MyEditorWidget.Visibility = Visibility.Visible;
                this.StartEdit.Content = rm.GetString("Stop");
            }
        }

        /// <summary>
        /// Empties the layer and takes it off the map. A null layer is ignored.
        /// </summary>
        private void RemoveGraphicLayer(GraphicsLayer pGraphicLayer)
        {
            if (pGraphicLayer != null)
            {
                pGraphicLayer.ClearGraphics();
                MyMap.Layers.Remove(pGraphicLayer);
                pGraphicLayer = null;
            }
        }

        private void GraphicContent_MouseLeave(object sender, GraphicMouseEventArgs e)
        {
            // Removes every snap marker and restores the default cursor when the pointer leaves a
            // feature.
            graphicSnapLayer.ClearGraphics();
            MyMap.SetValue(CustomCursor.CursorTemplateProperty, null);
        }

        /// <summary>
        /// On a point the marker sits exactly on the feature and is added without clearing earlier
        /// markers; those are cleared when the mouse leaves. On a polyline the marker goes to the
        /// point on its segments closest to the cursor's map position. The previous marker is
        /// cleared first, and the cursor changes to the Target template.
        /// </summary>
        private void GraphicContent_MouseMove(object sender, GraphicMouseEventArgs e)
        {
            if (e.Graphic.Geometry is MapPoint)
            {
                activeGraphic = new Graphic { Symbol = snapSymbol, Geometry = e.Graphic.Geometry };
                MyMap.SetValue(CustomCursor.CursorTemplateProperty, Application.Current.Resources["Target"] as DataTemplate);
                graphicSnapLayer.Graphics.Add(activeGraphic);
            }
            else if (e.Graphic.Geometry is Polyline)
            {
                Polyline polyline = e.Graphic.Geometry as Polyline;

                // Get position by mouse location
                Point pScreen = e.GetPosition(MyMap);

                // Map position according to screen location
                MapPoint pMap = MyMap.ScreenToMap(pScreen);

                // On a line the marker goes to the point of its segments closest to the cursor's
                // map position, and the previous marker is cleared first.
                MapPoint pSnap = null;
                // Squared distances are compared; they rank the same as the true distances without
                // needing a square root.
                double minDistance = double.MaxValue;
                foreach (ESRI.ArcGIS.Client.Geometry.PointCollection path in polyline.Paths)
                {
                    // Each consecutive pair of vertices forms one segment, so a path with n points
                    // has n−1 segments.
                    for (int i = 1; i < path.Count; i++)
                    {
                        MapPoint pOnLine = FindPointOnLineClosestToPoint(path[i - 1], path[i], pMap);
                        double distance = (pOnLine.X - pMap.X) * (pOnLine.X - pMap.X) + (pOnLine.Y - pMap.Y) * (pOnLine.Y - pMap.Y);
                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            pSnap = pOnLine;
                        }
                    }
                }

                activeGraphic = new Graphic { Symbol = snapSymbol, Geometry = pSnap };
                graphicSnapLayer.Graphics.Clear();
                graphicSnapLayer.Graphics.Add(activeGraphic);

                MyMap.SetValue(CustomCursor.CursorTemplateProperty, Application.Current.Resources["Target"] as DataTemplate);
            }
        }

        /// <summary>
        /// Projects p onto the segment p0–p1. t is the dot product of (p−p0) and (p1−p0), divided
        /// by the squared length of the segment, then clamped to 0..1. For p0 (0,0), p1 (10,0) and
        /// p (4,3), t = 40/100 = 0.4, giving (4,0). For p (15,2), t = 1.5 is clamped to 1, giving
        /// (10,0).
        /// </summary>
        private MapPoint FindPointOnLineClosestToPoint(MapPoint p0, MapPoint p1, MapPoint p)
        {
            MapPoint p02click = new MapPoint(p.X - p0.X, p.Y - p0.Y);
            MapPoint p02p1 = new MapPoint(p1.X - p0.X, p1.Y - p0.Y);

            double dot2 = p02p1.X * p02p1.X + p02p1.Y * p02p1.Y;
            double dot1 = p02click.X * p02p1.X + p02click.Y * p02p1.Y;

            // When p0 equals p1, t = 0/0 is NaN. Both comparisons are then false, so the returned
            // point has NaN coordinates. Its distance comparison in GraphicContent_MouseMove is
            // false, so that segment is skipped.
            double t = dot1 / dot2;

            if (t < 0)
                t = 0;
            else if (t > 1)
                t = 1;

            return new MapPoint(p0.X + (p02p1.X * t), p0.Y + (p02p1.Y * t));
        }

        /// <summary>
        /// Returns true if any FeatureLayer among the editor's layers has unsaved edits. Other
        /// layer types are ignored.
        /// </summary>
        private bool CheckDataChange()
        {
            bool flag = false;
            ESRI.ArcGIS.Client.Editor editor = MyEditorWidget.DataContext as ESRI.ArcGIS.Client.Editor;

            foreach (var layer in editor.GraphicsLayers)
            {
                if (layer is FeatureLayer)
                {
                    if ((layer as FeatureLayer).HasEdits)
                    {
                        flag = true;
                    }
                }
            }
            return flag;
        }
        #endregion

        #region Language
        /// <summary>
        /// Change language by culture
        /// </summary>
        private void ChangeLanguageByCulture(string pKey, string pLanguageType)
        {
            // Sets both the formatting and UI culture of the current thread, then puts a new
            // resource instance into the page's CustomLocalization resource stored under pKey.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(pLanguageType);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(pLanguageType);
            ((CustomLocalization)base.Resources[pKey]).GetStringLibrary = new Resources.SollenexResource();
        }
        #endregion

        #region Snapping Configration
        /// <summary>
        /// Writes the checkbox states in the order the constructor reads them: valve, meter, pipe.
        /// For example, Valve and Pipe checked build "1,0,1,", and the Substring trims the trailing
        /// comma to "1,0,1". The value is stored in isolated storage, saved, and the hosting page
        /// is submitted.
        /// </summary>
        private void bntSave_Click(object sender, RoutedEventArgs e)
        {
            string snappingSettings = string.Empty;

            for (int i = 0; i < 3; i++)
            {
                switch (i)
                {
                    case 0:
                        snappingSettings += (ckbValve.IsChecked == true) ? "1" : "0";
                        break;
                    case 1:
                        snappingSettings += (ckbMeter.IsChecked == true) ? "1" : "0";
                        break;
                    case 2:
                        snappingSettings += (ckbPipe.IsChecked == true) ? "1" : "0";
                        break;
                    default:
                        break;
                }

                snappingSettings += ",";
            }

            IsolatedStorageSettings isoSettings = IsolatedStorageSettings.ApplicationSettings;

            snappingSettings = snappingSettings.Substring(0, snappingSettings.Length - 1);

            // Updates an existing entry in place, or adds one the first time.
            if (isoSettings.Contains("SnappingConfig"))
            {
                isoSettings["SnappingConfig"] = snappingSettings;
            }
            else
            {
                isoSettings.Add("SnappingConfig", snappingSettings);
            }

            isoSettings.Save();

            HtmlPage.Document.Submit();
        }
        #endregion
    }
}
