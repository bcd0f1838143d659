/*
 * Loads the key/value pairs under appSettings in the app.config embedded in this assembly into a
 * shared dictionary the first time the class is touched. The static constructor fills AppSettings
 * from that resource. UpdateValue later re-reads the same resource to change one entry. Callers
 * read and write AppSettings directly, and it is the only state kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Resources;
using System.Xml.Linq;

namespace VelleNix.Common
{
    public static class ConfigurationManager
    {
        static ConfigurationManager()
        {
            AppSettings = new Dictionary<string, string>();
            // Runs once before any member is used, so an exception here leaves the type unusable
            // for the rest of the run.
            ReadSettings();
        }

        public static Dictionary<string, string> AppSettings { get; set; }

        private static void ReadSettings()
        {
            // Read contents of embedded config file
            string assemblyFullName = Assembly.GetExecutingAssembly().FullName;
            // Keeps the short assembly name, so "VelleNix, Version=..." gives
            // "VelleNix;component/app.config".
            assemblyFullName = assemblyFullName.Substring(0, assemblyFullName.IndexOf(','));
            string configFileName = string.Format("{0};component/app.config", assemblyFullName);
            Uri uri = new Uri(configFileName, UriKind.Relative);
            StreamResourceInfo info = Application.GetResourceStream(uri);
            // With no embedded config, the dictionary just stays empty.
            if (info != null && info.Stream != null)
            {
                Stream stream = info.Stream;
                XDocument xdoc = XDocument.Load(stream);
                stream.Dispose();
                
                foreach (XElement element in xdoc.Descendants("appSettings")
                                   .Descendants())
                {
                    // Every element nested under appSettings must carry key and value attributes,
                    // and keys must be unique. A missing attribute or a repeated key throws.
                    AppSettings.Add(
                        element.Attribute("key").Value,
                        element.Attribute("value").Value);
                }
            }

        }

        public static void UpdateValue(string pKey, string pValue)
        {
            // Read contents of embedded config file
            string assemblyFullName = Assembly.GetExecutingAssembly().FullName;
            assemblyFullName = assemblyFullName.Substring(0, assemblyFullName.IndexOf(','));
            string configFileName = string.Format("{0};component/app.config", assemblyFullName);
            Uri uri = new Uri(configFileName, UriKind.Relative);
            StreamResourceInfo info = Application.GetResourceStream(uri);
            if (info != null && info.Stream != null)
            {
                Stream stream = info.Stream;
                XDocument xdoc = XDocument.Load(stream);
                stream.Dispose();

                // The edited XDocument is local and discarded, so the new value lives only in
                // AppSettings. A key absent from the file changes nothing.
                foreach (XElement element in xdoc.Descendants("appSettings")
                                   .Descendants())
                {
                    if (element.Attribute("key").Value == pKey)
                    {
                        element.Attribute("value").Value = pValue;
                        AppSettings[pKey] = pValue;
                        break;
                    }
                }
            }
        }
    }
}
