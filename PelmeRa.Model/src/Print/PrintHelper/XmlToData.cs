using System.Data;
using System.IO;

namespace PelmeRa.Model.Print.PrintHelper
{
    /// <summary>
    /// 打印模板XML转数据: the POS print template's XML read into a DataSet, one table per element
    /// group (top_empty, ...), as PrintTemplateController.InitData reads it.
    /// </summary>
    public static class XmlToData
    {
        public static DataSet CXmlToDataSet(string xml)
        {
            DataSet ds = new DataSet();
            if (string.IsNullOrEmpty(xml))
            {
                return ds;
            }
            using (StringReader reader = new StringReader(xml))
            {
                ds.ReadXml(reader);
            }
            return ds;
        }
    }
}
