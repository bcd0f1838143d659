/*
 * Checks the state right after start: the map extent 0, 0, 1000, 600, three valves loaded, the
 * valve and pipe snapping boxes checked, English labels, a hidden report window and no message
 * shown.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client;
using Xunit;

namespace VelleNix.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMainPageWithItsMapAndSettings()
        {
            MainPage page = AppRunner.Start();

            Map map = page.Find<Map>("MyMap");
            Assert.Equal(new[] { 0.0, 0, 1000, 600 }, new[] { map.Extent.XMin, map.Extent.YMin, map.Extent.XMax, map.Extent.YMax });
            Assert.Equal(3, ((FeatureLayer)map.Layers["Valves"]).Graphics.Count);
            Assert.True(page.Find<CheckBox>("ckbValve").IsChecked);
            Assert.True(page.Find<CheckBox>("ckbPipe").IsChecked);
            Assert.Equal("Attribute Query", page.Find<Button>("bntAttributeQuery").Content);
            Assert.Equal(Visibility.Collapsed, page.Find<UIElement>("ReportWindow").Visibility);
            // MessageBox.Shown collects the messages shown; an empty list means starting raised no
            // message.
            Assert.Empty(MessageBox.Shown);
        }
    }
}
