/*
 * Checks that buttons on the main page show and hide their panels, that the snapping settings
 * panel folds and unfolds, and that a value written with ConfigurationManager.UpdateValue is read
 * at the next start.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.SilverlightMapApp;
using VelleNix.Common;
using Xunit;

namespace VelleNix.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// Each row starts from a different visibility, so the toggle is tested in both directions.
        /// </summary>
        [Theory]
        [InlineData("bntSelectQuery", "SelectToolbar", Visibility.Collapsed)]
        [InlineData("bntShowReport", "ResultsDisplay", Visibility.Visible)]
        public void AButtonShowsAndHidesItsPanel(string button, string panel, Visibility atStart)
        {
            MainPage page = AppRunner.Start();
            Assert.Equal(atStart, page.Find<UIElement>(panel).Visibility);
            page.Find<Button>(button).Press();
            Assert.NotEqual(atStart, page.Find<UIElement>(panel).Visibility);
            page.Find<Button>(button).Press();
            Assert.Equal(atStart, page.Find<UIElement>(panel).Visibility);
        }

        [Fact]
        public void TheSnappingSettingsFoldAndUnfold()
        {
            MainPage page = AppRunner.Start();
            CollapsiblePanel panel = page.Find<CollapsiblePanel>("SnappingPanel");

            // The snapping panel starts expanded. The first press folds it and collapses its
            // content.
            page.Find<Button>("bntSnapConfig").Press();
            Assert.False(panel.IsExpanded);
            Assert.Equal(Visibility.Collapsed, ((UIElement)panel.Content).Visibility);
            page.Find<Button>("bntSnapConfig").Press();
            Assert.True(panel.IsExpanded);
            Assert.Equal(Visibility.Visible, ((UIElement)panel.Content).Visibility);
        }

        [Fact]
        public void UpdateValueChangesTheSettingThatTheAppReads()
        {
            try
            {
                // The changed value outlives this test, so the finally block restores "1,1,1", the
                // value the other tests start from.
                ConfigurationManager.UpdateValue("SnappingConfig", "0,1,1");
                Assert.Equal("0,1,1", ConfigurationManager.AppSettings["SnappingConfig"]);
                // The first flag drives ckbValve, so "0,1,1" leaves it unchecked at the next
                // start.
                Assert.False(AppRunner.Start().Find<CheckBox>("ckbValve").IsChecked);
            }
            finally
            {
                ConfigurationManager.UpdateValue("SnappingConfig", "1,1,1");
            }
        }
    }
}
