/*
 * Loads the application's query layer list from an XML string whose root is ApplicationRoot and
 * whose QueryLayers element holds Layer children. Each Layer's attributes map onto a QueryLayer's
 * string and boolean properties.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Resources;

namespace VelleNix.Classes
{
    [XmlRoot( ElementName = "ApplicationRoot")]
	public class ApplicationConfig
	{
        [XmlArray(ElementName = "QueryLayers")]
        [XmlArrayItem(typeof(QueryLayer), ElementName="Layer")]
        public QueryLayer[] QueryLayers { get; set; }

        /// <summary>
        /// Reads the whole string through XmlSerializer. Malformed XML or a root other than
        /// ApplicationRoot throws rather than returning null.
        /// </summary>
        public static ApplicationConfig Deserialize(string configXml)
        {
            ApplicationConfig pSetting = null;
            XmlSerializer ser = new XmlSerializer(typeof(ApplicationConfig));
            using (TextReader reader = new StringReader(configXml))
            {
                pSetting = (ApplicationConfig)ser.Deserialize(reader);
            }
            return pSetting;
        }
	}

    public class QueryLayer
    {
        /// <summary>
        /// Assigned once per instance at construction, so the same layer gets a new ID each time
        /// the config is deserialized.
        /// </summary>
        private Guid _guid = Guid.NewGuid();

        /// <summary>
        /// Has no setter, so XmlSerializer neither reads nor writes it.
        /// </summary>
        public Guid ID
        {
            get { return _guid; }
        }

        [XmlAttribute(AttributeName = "visiable")]
        public bool Visiable { get; set; }

        [XmlAttribute(AttributeName = "outFields")]
        public string OutFields { get; set; }

        [XmlAttribute(AttributeName = "queryFields")]
        public string QueryFields { get; set; }

        [XmlAttribute(AttributeName = "outFieldForSearch")]
        public string OutFieldForSearch { get; set; }

        [XmlAttribute(AttributeName = "headerForSearch")]
        public string HeaderForSearch { get; set; }

        [XmlAttribute(AttributeName = "layerName")]
        public string LayerName { get; set; }

        [XmlAttribute(AttributeName = "layerAlias")]
        public string LayerAlias { get; set; }

        [XmlAttribute(AttributeName = "serviceUrl")]
        public string ServiceUrl { get; set; } 
    }
}
