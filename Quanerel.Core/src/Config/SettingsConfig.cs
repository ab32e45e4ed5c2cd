/*
 * Reads and writes string settings kept as add elements with key and value attributes under the
 * Settings root of ~/Config/Settings.xml, with the folder resolved through the current HTTP
 * request's server path. The static constructor loads the document once into a shared static
 * field. GetValue and SetValue both find entries through FindNode, and SetValue writes the whole
 * file back after each change. Loading relies on HttpContext.Current, so the class must first be
 * used inside a request.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;

namespace Quanerel.Core.Config
{
    public class SettingsConfig
    {
        /// <summary>
        /// Holds the one parsed document that every caller reads and changes; once it is loaded,
        /// edits made to the file by other means are not seen.
        /// </summary>
        private static XmlDocument _xmlDoc = null;

        static SettingsConfig()
        {
            Load();
        }

        /// <summary>
        /// 载入Settings.xml文件。
        /// </summary>
        /// <returns></returns>
        private static XmlDocument Load()
        {
            if (_xmlDoc != null)
            {
                return _xmlDoc;
            }

            string filepath = HttpContext.Current.Server.MapPath("~/Config");
            string fullFileN = Path.Combine(filepath, "Settings.xml");

            if (!File.Exists(fullFileN))
            {
                throw new Exception("缺少必要的配置文件:~/Config/Settings.xml");
            }

            _xmlDoc = new XmlDocument();
            // With no resolver, Load does not fetch external resources such as DTDs or external
            // entities that the file references.
            _xmlDoc.XmlResolver = null;
            _xmlDoc.Load(fullFileN);

            return _xmlDoc;
        }

        private static void Save()
        {
            string filepath = HttpContext.Current.Server.MapPath("~/Config");

            string fullFileN = Path.Combine(filepath, "Settings.xml");
            _xmlDoc.Save(fullFileN);
        }

        private static XmlNode FindNode(string key)
        {
            // Only direct add children of a root named Settings are searched; keys are compared
            // ordinally and case-sensitively, and with duplicate keys the first in document order
            // wins.
            XmlNodeList nodes = _xmlDoc.SelectNodes("/Settings/add");
            if (nodes == null)
            {
                return null;
            }

            foreach (XmlNode item in nodes)
            {
                XmlAttribute keyAttr = item.Attributes["key"];
                if (keyAttr != null && keyAttr.Value == key)
                {
                    return item;
                }
            }

            return null;
        }

        public static string GetValue(string key)
        {
            if ( String.IsNullOrEmpty(key) ) throw new ArgumentNullException(key);

            XmlNode node = FindNode(key);
            if (node != null)
            {
                XmlAttribute attr = node.Attributes["value"];
                if (attr != null)
                {
                    return attr.Value; 
                }
            }

            // Null means either that the key is absent or that its element has no value attribute.
            return null;
        }

        public static void SetValue(string key, string value)
        {
            if (String.IsNullOrEmpty(key)) throw new ArgumentNullException(key);

            XmlNode node = FindNode(key);

            // A new key is appended as the last child of the root element, while an existing
            // element has only its value attribute replaced in place.
            if (node == null)
            {
                XmlElement elem = _xmlDoc.CreateElement("add");
                elem.SetAttribute("key", key);
                elem.SetAttribute("value", value);
                _xmlDoc.DocumentElement.AppendChild(elem);
            }
            else
            {
                XmlElement elem = (XmlElement)node;
                elem.SetAttribute("value", value);
            }

            // Every call rewrites the whole file, even when the value is unchanged.
            Save();
        }
    }
}
