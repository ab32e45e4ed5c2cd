using System;
using System.Collections.Generic;
using System.Xml;

namespace MireLio.Common
{
    /// <summary>
    /// Xml参数键名
    /// </summary>
    public class XmlKeys
    {
        /// <summary>
        /// Xml声明
        /// </summary>
        public const string Head = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";

        /// <summary>
        /// 根节点名称
        /// </summary>
        public const string Root = "DATA";

        /// <summary>
        /// 接收Xml参数集合名称
        /// </summary>
        public const string Receive_Data_1 = "WS_PROFILE";

        /// <summary>
        /// 用户名
        /// </summary>
        public const string Receive_Data_1_1 = "USER_NAME";

        /// <summary>
        /// 密码
        /// </summary>
        public const string Receive_Data_1_2 = "USER_PWD";

        /// <summary>
        /// 请求内容
        /// </summary>
        public const string Receive_Data_2 = "REQ_CONTENT";

        /// <summary>
        /// 修改日期
        /// </summary>
        public const string Receive_Data_2_1 = "MODIFIED_DATE";

        /// <summary>
        /// 发送Xml参数集合名称
        /// </summary>
        public const string Send_Data = "REP_RESULT";

        /// <summary>
        /// 应答内容占位符
        /// </summary>
        public const string Send_Replace = "#Content#";
    }

    /// <summary>
    /// Xml参数程序
    /// </summary>
    public static class XmlProvider
    {
        /// <summary>
        /// Each thread has its own document. Each InitDocument call replaces it for later lookups
        /// on the same thread.
        /// </summary>
        [ThreadStatic]
        private static XmlDocument _Document;

        /// <summary>
        /// 初始化Xml文档
        /// </summary>
        /// <param name="xml"></param>
        public static void InitDocument(string xml)
        {
            try
            {
                // The document is assigned before LoadXml. A parse failure is swallowed and leaves
                // an empty document, so lookups then return no nodes instead of null.
                _Document = new XmlDocument();
                // A null resolver keeps the parser from fetching external DTDs or entities.
                _Document.XmlResolver = null;
                _Document.LoadXml(xml);
            }
            catch (Exception e)
            {
                string message = e.Message;
            }
        }

        /// <summary>
        /// 根据标签名获取节点列表
        /// </summary>
        /// <returns></returns>
        public static XmlNodeList GetXmlNodeListByTagName(string tagName)
        {
            // This is null only before the first InitDocument call on this thread.
            if (_Document == null)
                return null;
            return _Document.GetElementsByTagName(tagName);
        }

        /// <summary>
        /// 获取某个节点信息
        /// </summary>
        /// <param name="tagName"></param>
        /// <returns></returns>
        public static IDictionary<string, string> GetXmlNodeValuesByTagName(string tagName)
        {
            IDictionary<string, string> values = new Dictionary<string, string>();

            XmlNodeList nodes = GetXmlNodeListByTagName(tagName);
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    // Element children of every matching node go into one dictionary, and a
                    // repeated child name keeps the last value. InnerText joins any nested text.
                    // For example, WS_PROFILE with USER_NAME and USER_PWD children gives those two
                    // keys.
                    if (node.HasChildNodes)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode.NodeType == XmlNodeType.Element)
                            {
                                values[childNode.Name] = childNode.InnerText;
                            }
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// 将数据集输出为Xml文本
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string BuilderXmlByDataSet(System.Data.DataSet data)
        {
            System.Xml.XmlDataDocument xmlDataDocument = null;
            // A null DataSet gives an empty string, not an empty root element.
            if (data != null)
            {
                xmlDataDocument = new System.Xml.XmlDataDocument(data);
            }

            return xmlDataDocument != null ? xmlDataDocument.OuterXml : string.Empty;
        }
    }
}
