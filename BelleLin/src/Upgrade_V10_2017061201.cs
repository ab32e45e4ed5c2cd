/*
 * Makes sure the running program's .config file has a DeleteDataDate appSetting, writing a default
 * date when ConfigurationManager returns null for that key. UpdateOrCreateAppSetting edits the
 * file as XML. It loads the file, then either sets the value of a matching add element or appends
 * a new one under appSettings. Finally it rewrites the whole file with indentation.
 */
using MiraRen;
using System;
using System.Configuration;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Xml;

namespace BelleLin
{
    class Upgrade_V10_2017061201 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            #region 新增数据删除日期参数
            string isSetDeleteDataDate = ConfigurationManager.AppSettings["DeleteDataDate"];
            // Only a missing key triggers the write; an existing entry is left alone, even one
            // with an empty value.
            if (isSetDeleteDataDate == null)
            {
                bool onUpdateSetting = UpdateOrCreateAppSetting("DeleteDataDate", "2016-01-01");
            }
            #endregion
        }

        public static bool UpdateOrCreateAppSetting(string key, string value)
        {
            bool result = false;
            string configPath = string.Empty;
            configPath = Application.ExecutablePath + ".config";
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver keeps Load from resolving external references such as a DTD.
            doc.XmlResolver = null;
            doc.Load(configPath);
            XmlNode appSettingsNode = doc.SelectSingleNode("//appSettings");
            try
            {
                XmlElement element = (XmlElement)appSettingsNode.SelectSingleNode("//add[@key='" + key + "']");
                if (element != null)
                {
                    element.SetAttribute("value", value);
                }
                else
                {
                    XmlElement newElement = doc.CreateElement("add");
                    newElement.SetAttribute("key", key);
                    newElement.SetAttribute("value", value);
                    appSettingsNode.AppendChild(newElement);
                }
                // With a null encoding, XmlTextWriter writes UTF-8. The using block closes the
                // file, so the file is complete before result is set.
                using (XmlTextWriter writer = new XmlTextWriter(configPath, null))
                {
                    writer.Formatting = Formatting.Indented;
                    doc.WriteTo(writer);
                    writer.Flush();
                }
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                throw ex;
            }
            return result;
        }
    }
}
