/*
 * Presses toolbar items by index and checks the map extent after each step: 0 zooms in, 1 zooms
 * out, 3 steps back, 4 steps forward, 6 goes to full extent and 7 toggles full screen. Extent
 * flattens the extent for array comparison. ToolImage reads an item's image, whose opacity and hit
 * testing show whether back or forward can be used.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;
using Xunit;

namespace VelleNix.Tests
{
    public class NavigationTests
    {
        static double[] Extent(Map map)
        {
            return new[] { map.Extent.XMin, map.Extent.YMin, map.Extent.XMax, map.Extent.YMax };
        }

        static Image ToolImage(Toolbar toolbar, int index)
        {
            return (Image)((ToolbarItem)toolbar.Items[index]).Content;
        }

        [Fact]
        public void ZoomInZoomOutBackForwardAndFullExtent()
        {
            MainPage page = AppRunner.Start();
            Map map = page.Find<Map>("MyMap");
            Toolbar toolbar = page.Find<Toolbar>("MyToolbar");

            toolbar.Press(0);
            Assert.Equal("Zoom In", page.Find<TextBlock>("StatusTextBlock").Text);
            // A 200 by 100 box becomes 100, 90, 300, 210. Its height grows to 120 around the
            // centre y = 150 to keep the map's 1000:600 ratio.
            map.DrawShape(new Envelope(100, 100, 300, 200));
            Assert.Equal(new[] { 100.0, 90, 300, 210 }, Extent(map));

            // Back returns to the start extent. With no earlier entry its image dims to 0.3, while
            // forward becomes usable.
            toolbar.Press(3);
            Assert.Equal(new[] { 0.0, 0, 1000, 600 }, Extent(map));
            Assert.Equal(0.3, ToolImage(toolbar, 3).Opacity);
            Assert.True(ToolImage(toolbar, 4).IsHitTestVisible);
            Assert.True(map.IsHitTestVisible);

            toolbar.Press(4);
            Assert.Equal(new[] { 100.0, 90, 300, 210 }, Extent(map));
            Assert.False(ToolImage(toolbar, 4).IsHitTestVisible);
            Assert.Equal(1, ToolImage(toolbar, 3).Opacity);

            toolbar.Press(3);
            toolbar.Press(1);
            // Zooming out from 0..1000 by 0..600 with a 250 by 100 box: the box widened to the 5:3
            // ratio is 250 by 150, a factor of 4. The new extent is 4000 by 2400 around (500,
            // 300), which gives -1500..2500 and -900..1500.
            map.DrawShape(new Envelope(375, 250, 625, 350));
            Assert.Equal(new[] { -1500.0, -900, 2500, 1500 }, Extent(map));

            toolbar.Press(6);
            Assert.Equal("Full Extent", page.Find<TextBlock>("StatusTextBlock").Text);
            // Full extent is an 800 by 480 box, also 5:3, centred on (500, 200).
            Assert.Equal(new[] { 100.0, -40, 900, 440 }, Extent(map));

            toolbar.Press(7);
            Assert.True(Application.Current.Host.Content.IsFullScreen);
            toolbar.Press(7);
            Assert.False(Application.Current.Host.Content.IsFullScreen);
        }

        /// <summary>
        /// History here is start, A (0..500), B (0..250). Stepping back to A and drawing C replaces
        /// B, leaving start, A, C.
        /// </summary>
        [Fact]
        public void ANewExtentAfterSteppingBackDropsTheForwardEntries()
        {
            MainPage page = AppRunner.Start();
            Map map = page.Find<Map>("MyMap");
            Toolbar toolbar = page.Find<Toolbar>("MyToolbar");
            toolbar.Press(0);
            map.DrawShape(new Envelope(0, 0, 500, 300));
            map.DrawShape(new Envelope(0, 0, 250, 150));
            toolbar.Press(3);
            toolbar.Press(0);
            map.DrawShape(new Envelope(500, 300, 1000, 600));

            // Forward at the newest entry leaves the extent unchanged.
            toolbar.Press(4);
            Assert.Equal(new[] { 500.0, 300, 1000, 600 }, Extent(map));
            toolbar.Press(3);
            Assert.Equal(new[] { 0.0, 0, 500, 300 }, Extent(map));
            toolbar.Press(3);
            Assert.Equal(new[] { 0.0, 0, 1000, 600 }, Extent(map));
            Assert.False(ToolImage(toolbar, 3).IsHitTestVisible);
            // Back at the oldest entry is a no-op and keeps the start extent.
            toolbar.Press(3);
            Assert.Equal(new[] { 0.0, 0, 1000, 600 }, Extent(map));
            toolbar.Press(4);
            toolbar.Press(4);
            Assert.Equal(new[] { 500.0, 300, 1000, 600 }, Extent(map));
            Assert.False(ToolImage(toolbar, 4).IsHitTestVisible);
        }
    }
}
