using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Server;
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
            Assert.Empty(MessageBox.Shown);
        }

        [Theory]
        [InlineData("1 = 1", true)]
        [InlineData("1 = 1 AND (Name Like '%zz%') OR (Code Like '%b%')", true)]
        [InlineData("(1 = 1 AND Name Like '%zz%') OR Code Like '%zz%'", false)]
        [InlineData("Code Like 'A_c' AND (Name Like 'zz' OR Name Like 'o''brien%')", true)]
        [InlineData("Name Like '%o''b%'", true)]
        [InlineData("Name Like '%o'' OR ''1%'", false)]
        [InlineData("Missing Like '%a%'", false)]
        public void WhereClauseRules(string where, bool matches)
        {
            Dictionary<string, object> row = new Dictionary<string, object> { { "Name", "O'Brien" }, { "Code", "Abc" }, { "Missing", null } };

            Assert.Equal(matches, WhereClause.Matches(where, row));
        }

        [Fact]
        public void WhereClauseRejectsUnknownFields()
        {
            Assert.ThrowsAny<System.Exception>(() => WhereClause.Matches("Nope = 1", new Dictionary<string, object>()));
        }
    }
}
