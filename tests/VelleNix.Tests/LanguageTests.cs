/*
 * Checks that the language buttons relabel both the main page and the report already open in
 * MainPanel, and that the edit button's label follows the language. The finally block puts both
 * thread cultures back to invariant so that later tests, which compare fixed texts, don't run
 * under the culture the buttons leave behind.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Controls;
using Xunit;

namespace VelleNix.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void TheLanguageButtonsSwitchThePageAndTheOpenReport()
        {
            try
            {
                MainPage page = AppRunner.Start();
                page.Find<Button>("bntAttributeQuery").Press();
                // The report is taken once and reused. The asserts therefore show it is relabelled
                // in place, not rebuilt.
                MainReport report = (MainReport)page.Find<StackPanel>("MainPanel").Children[0];

                page.Find<Button>("bntVietnamese").Press();
                Assert.Equal("Tìm theo thuộc tính", page.Find<Button>("bntAttributeQuery").Content);
                Assert.Equal("Tìm kiếm", report.Find<Button>("bntSearch").Content);
                page.Find<Button>("StartEdit").Press();
                Assert.Equal("Ngừng", page.Find<Button>("StartEdit").Content);

                page.Find<Button>("bntEnglish").Press();
                Assert.Equal("Attribute Query", page.Find<Button>("bntAttributeQuery").Content);
                Assert.Equal("Search", report.Find<Button>("bntSearch").Content);
                // Pressing the query button again resets the search box to its prompt text in the
                // current language.
                page.Find<Button>("bntAttributeQuery").Press();
                Assert.Equal("Enter the features to search", report.Find<TextBox>("txtSearch").Text);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            }
        }
    }
}
