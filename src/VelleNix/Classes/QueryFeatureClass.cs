/*
 * Plain data holder with five string settings and one Graphic. Fill it property by property after
 * the empty constructor, or all at once through the six-argument constructor.
 */
using ESRI.ArcGIS.Client;
namespace VelleNix.Classes
{
    public class QueryFeatureClass
    {
        public string FeatureClassName { get; set; }

        public string FeatureOutField { get; set; }

        public string FeatureQueryField { get; set; }

        public string FeatureOutFieldForSearch { get; set; }

        public string HeaderForSearch { get; set; }

        public Graphic FoundFeature { get; set; }

        public QueryFeatureClass() { }

        /// <summary>
        /// Copies each argument to the property in the same position. No argument is checked, so
        /// nulls are stored as given.
        /// </summary>
        public QueryFeatureClass(string pFeatureClassName, string pFeatureOutField, string pFeatureQueryField, string pFeatureOutFieldForSearch, string pHeaderForSearch, Graphic pFoundFeature)
        {
            this.FeatureClassName = pFeatureClassName;
            this.FeatureOutField = pFeatureOutField;
            this.FeatureQueryField = pFeatureQueryField;
            this.FeatureOutFieldForSearch = pFeatureOutFieldForSearch;
            this.HeaderForSearch = pHeaderForSearch;
            this.FoundFeature = pFoundFeature;
        }
    }
}
