/*
 * Serializes objects with XmlSerializer into an in-memory writer whose text is not kept, so a type
 * the serializer cannot handle surfaces as an exception; ViewList applies this to each element,
 * and null elements are skipped.
 */
namespace ZalvoRa.Core
{
    using System.Text;
    using System.Xml.Serialization;
    using System.Collections;
    using System.IO;

    public class TestUtil
    {
        public static void View(object o)
        {
            if (o == null)
            {
                return;
            }

            XmlSerializer serializer = new XmlSerializer(o.GetType());
            StringWriter writer = new StringWriter(new StringBuilder());
            serializer.Serialize(writer, o);
        }

        public static void ViewList(IList list)
        {
            foreach (object each in list)
            {
                View(each);
            }
        }
    }
}
