using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Quanerel.Core
{
    /// <summary>
    /// XML serialization of an object of a given type, and back.
    /// </summary>
    public class XmlTypeUtil
    {
        public static string Serializer(Type type, object obj)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static object Deserialize(Type type, string xml)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            // With no resolver, external DTDs and entities in the text are not fetched.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                return serializer.Deserialize(reader);
            }
        }
    }
}
