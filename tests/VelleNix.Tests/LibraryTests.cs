/*
 * Tests helpers that run without the page: reading the configuration XML, number and string
 * checks, computing an extent that covers a list of shapes, and reading dictionary rows through
 * the grid converter.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Client.Geometry;
using VelleNix.Classes;
using VelleNix.Common;
using Xunit;

namespace VelleNix.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void ApplicationConfigReadsLayersAndLeavesMissingAttributesEmpty()
        {
            // Only the first layer sets visiable and queryFields. The second shows that a missing
            // boolean reads as false and a missing string as null.
            ApplicationConfig config = ApplicationConfig.Deserialize(
                "<ApplicationRoot><QueryLayers><Layer visiable=\"true\" layerName=\"Pipes\" queryFields=\"A,B\" /><Layer layerName=\"Valves\" /></QueryLayers></ApplicationRoot>");

            Assert.Equal(2, config.QueryLayers.Length);
            Assert.True(config.QueryLayers[0].Visiable);
            Assert.Equal("A,B", config.QueryLayers[0].QueryFields);
            Assert.False(config.QueryLayers[1].Visiable);
            Assert.Null(config.QueryLayers[1].ServiceUrl);
            // A root element other than ApplicationRoot makes deserialization throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => ApplicationConfig.Deserialize("<Configuration />"));
        }

        [Fact]
        public void NumberUtilityRules()
        {
            Assert.Equal("MCMXCIV", NumberUtility.ChangeDecimalToRoman(1994));
            Assert.Equal("DCCC", NumberUtility.ChangeDecimalToRoman(800));
            // Zero yields an empty string.
            Assert.Equal(string.Empty, NumberUtility.ChangeDecimalToRoman(0));
            // "1,234" passes, so a group separator is accepted. 99999999999 is beyond the Int32
            // range and fails.
            Assert.True(NumberUtility.IsInterger("1,234"));
            Assert.False(NumberUtility.IsInterger((object)null));
            Assert.False(NumberUtility.IsInterger("99999999999"));
            // Zero counts as a positive integer but not as a positive float, and the separator
            // IsInterger accepts is rejected here.
            Assert.True(NumberUtility.IsIntergerPositive("0"));
            Assert.False(NumberUtility.IsIntergerPositive("1,000"));
            Assert.False(NumberUtility.IsFloatPositive("0"));
            Assert.True(NumberUtility.IsFloat("3.5"));
            Assert.False(NumberUtility.IsDouble("abc"));
            Assert.False(NumberUtility.isArrayNumberPositive(new[] { "1", "-1" }));
            // Entries that are not positive integers are skipped: "x" and "-2" drop out, leaving 3
            // + 5 = 8.
            Assert.Equal(8, NumberUtility.GetTotalIntPositive(new[] { "3", "x", "-2", "5" }));
        }

        [Fact]
        public void StringUtilityComparesNullsAndTexts()
        {
            // Null matches only null. The int 5 and the string "5" differ for CompareObject but
            // match for CompareOBS.
            Assert.True(StringUtility.CompareObject(null, null));
            Assert.False(StringUtility.CompareObject("a", null));
            Assert.False(StringUtility.CompareObject(5, "5"));
            Assert.True(StringUtility.CompareOBS(5, "5"));
            Assert.False(StringUtility.CompareString(null, "a"));
            Assert.True(StringUtility.IsNullOrEmpty(string.Empty));
        }

        [Fact]
        public void FullZoomWidensTheUnionOfTheShapes()
        {
            Polyline line = new Polyline();
            line.Paths.Add(new PointCollection { new MapPoint(10, 20), new MapPoint(30, 5) });
            // The expected bounds -1, -1, 31, 21 are the bounds of the point and the line, 0..30
            // by 0..20, widened by the margin of 1 on each side.
            Envelope extent = FullZoom.GetEnvelope(new List<Geometry> { new MapPoint(0, 0), line, new Envelope(100, 100, 200, 200) }, 1);

            Assert.Equal(new[] { -1.0, -1, 31, 21 }, new[] { extent.XMin, extent.YMin, extent.XMax, extent.YMax });
            // A null list gives an envelope with XMax 0 instead of throwing.
            Assert.Equal(0, FullZoom.GetEnvelope(null, 1).XMax);
        }

        [Fact]
        public void RowDictionaryCellsAreReadThroughTheConverter()
        {
            RowDictionary row = new RowDictionary();
            row["Use"] = 10;
            // A second write to a key replaces the value. Keys are matched by case, so "use"
            // throws KeyNotFoundException.
            row["Use"] = 12;
            RowDictionaryIndexConverter converter = new RowDictionaryIndexConverter();

            Assert.Equal(12, converter.Convert(row, typeof(object), "Use", null));
            Assert.Throws<KeyNotFoundException>(() => converter.Convert(row, typeof(object), "use", null));
        }
    }
}
