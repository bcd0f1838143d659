/*
 * Drives the main page's edit session through its StartEdit button. It checks snapping onto points
 * and lines, the confirm prompt and save when editing stops, and that snapping settings are kept
 * across a restart. ContentLayer and SnapLayer find their layers by position in the map's layer
 * list, so the tests rely on the content layer being last and the snap layer second to last.
 * Pointer moves are simulated on the content layer, and the snap layer and the map's cursor
 * template are read back to see what snapping did. Dispatcher.Run is called wherever a later
 * effect is expected, such as the page being replaced by a reload.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Threading;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;
using Xunit;

namespace VelleNix.Tests
{
    public class EditTests
    {
        /// <summary>
        /// The graphics layer the edit session fills, read as the last map layer, so this only
        /// holds while no layer is added after it.
        /// </summary>
        static GraphicsLayer ContentLayer(MainPage page)
        {
            return (GraphicsLayer)page.Find<Map>("MyMap").Layers.Last();
        }

        /// <summary>
        /// The snap marker layer, taken as second to last. With fewer than two layers the index is
        /// negative and the lookup fails.
        /// </summary>
        static GraphicsLayer SnapLayer(MainPage page)
        {
            Map map = page.Find<Map>("MyMap");
            return (GraphicsLayer)map.Layers[map.Layers.Count - 2];
        }

        [Fact]
        public void AnEditSessionSnapsOntoPointsAndLines()
        {
            MainPage page = AppRunner.Start();
            Map map = page.Find<Map>("MyMap");
            page.Find<Button>("StartEdit").Press();
            Assert.Equal("Ngừng", page.Find<Button>("StartEdit").Content);
            Assert.Equal(Visibility.Visible, page.Find<UIElement>("MyEditorWidget").Visibility);
            GraphicsLayer content = ContentLayer(page);
            // 15 graphics with the snapping settings as the app starts. Compare the 9 in the
            // settings test, where ckbMeter is off.
            Assert.Equal(15, content.Graphics.Count);

            // The first point graphic. Hovering over it must put that same geometry object into
            // the snap layer, checked by reference with Assert.Same, and switch the map cursor to
            // the Target resource.
            Graphic valve = content.Graphics.First(o => o.Geometry is MapPoint);
            content.MoveMouse(valve, new Point(100, 500));
            Assert.Same(valve.Geometry, SnapLayer(page).Graphics.Single().Geometry);
            Assert.Same(Application.Current.Resources["Target"], map.GetValue(CustomCursor.CursorTemplateProperty));

            // Pipe P06 is a line, so the marker is a new point placed on it: the pointer at (850,
            // 280) yields a marker at (850, 300), not the pipe's own geometry.
            Graphic pipe = content.Graphics.First(o => o.Attributes.ContainsKey("Pipe_ID") && (string)o.Attributes["Pipe_ID"] == "P06");
            content.MoveMouse(pipe, new Point(850, 280));
            MapPoint marker = (MapPoint)SnapLayer(page).Graphics.Single().Geometry;
            Assert.Equal(new[] { 850.0, 300 }, new[] { marker.X, marker.Y });

            // Leaving the pipe must clear the marker and set the cursor template back to null.
            content.LeaveMouse(pipe);
            Assert.Empty(SnapLayer(page).Graphics);
            Assert.Null(map.GetValue(CustomCursor.CursorTemplateProperty));
        }

        /// <summary>
        /// Runs once for each answer to the confirm prompt. A yes keeps the added valve, so 4
        /// valves after the reload; a no leaves the original 3.
        /// </summary>
        [Theory]
        [InlineData(true, 4)]
        [InlineData(false, 3)]
        public void StoppingWithAnEditAsksAndSavesOnlyOnYes(bool answer, int valvesAfterReload)
        {
            // Starts from a copied data set, since a yes answer saves into the data the app reads
            // at the next start.
            MainPage page = AppRunner.Start(AppRunner.CopyData());
            // Layer count before editing. Stopping must leave the map with exactly this many
            // layers.
            int layers = page.Find<Map>("MyMap").Layers.Count;
            page.Find<Button>("StartEdit").Press();
            ((Button)page.Find<StackPanel>("MyEditorWidget").Children[0]).Press();
            // Drawing a point after pressing the first widget button adds a valve to the Valves
            // layer at once, before any save: 3 becomes 4.
            page.Find<Map>("MyMap").DrawShape(new MapPoint(10, 10));
            Assert.Equal(4, ((FeatureLayer)page.Find<Map>("MyMap").Layers["Valves"]).Graphics.Count);

            // ConfirmAnswer sets what the confirm prompt returns. It is put back to false right
            // after the press so nothing later sees a yes.
            HtmlWindow.ConfirmAnswer = answer;
            page.Find<Button>("StartEdit").Press();
            HtmlWindow.ConfirmAnswer = false;
            Assert.Equal("Start", page.Find<Button>("StartEdit").Content);
            Assert.Equal(layers, page.Find<Map>("MyMap").Layers.Count);

            // Processing queued work lets the page reload. The new AppRunner.Page then shows only
            // what was saved.
            Dispatcher.Run();
            Assert.NotSame(page, AppRunner.Page);
            Assert.Equal(valvesAfterReload, ((FeatureLayer)AppRunner.Page.Find<Map>("MyMap").Layers["Valves"]).Graphics.Count);

            // The area around (10, 10) holds only the new valve, so the charts show it only when
            // it was saved. StartsWith is used because the age chart lists every band.
            MainReport report = SearchReportTests.SelectArea(AppRunner.Page, new Envelope(0, 0, 20, 20));
            Assert.Equal(answer ? "Khác=1" : "", SearchReportTests.Series(report, "ValveByType"));
            Assert.StartsWith(answer ? "<5 Năm=1" : "", SearchReportTests.Series(report, "ValveByOld"));
            // Index 1 of the layer list shows valves. The total text is the label followed by the
            // count, so one saved valve gives "Tổng1".
            AppRunner.Page.Find<ComboBox>("SelectLayer").SelectedIndex = 1;
            Assert.Equal(answer ? "Tổng1" : "", AppRunner.Page.Find<TextBlock>("TotalValue").Text);
            Assert.Equal(answer ? 1 : 0, AppRunner.Page.Find<DataGrid>("QueryDetailsDataGrid").Rows.Count);
            // The search for "Van" finds 3 graphics with either answer, and neither path may show
            // a message box.
            SearchReportTests.Search(AppRunner.Page, "Van");
            Dispatcher.Run();
            Assert.Equal(3, SearchReportTests.Found(AppRunner.Page).Graphics.Count);
            Assert.Empty(MessageBox.Shown);
        }

        [Fact]
        public void SnappingSettingsAreSavedAndReadAtTheNextStart()
        {
            MainPage page = AppRunner.Start();
            // Unchecking ckbMeter and saving writes "1,0,1": the middle flag is the meter option.
            page.Find<CheckBox>("ckbMeter").IsChecked = false;
            page.Find<Button>("bntSave").Press();
            Assert.Equal("1,0,1", IsolatedStorageSettings.ApplicationSettings["SnappingConfig"]);

            // After the reload the boxes are read back from storage, and starting an edit shows 9
            // graphics instead of the 15 seen with the meter option on.
            Dispatcher.Run();
            page = AppRunner.Page;
            Assert.False(page.Find<CheckBox>("ckbMeter").IsChecked);
            Assert.True(page.Find<CheckBox>("ckbPipe").IsChecked);
            page.Find<Button>("StartEdit").Press();
            Assert.Equal(9, ContentLayer(page).Graphics.Count);
        }
    }
}
