/*
 * Loads startup settings into static fields. Init reads the ConnectionString and Kind app settings
 * and decrypts the password value inside the connection string in place. Code that reads these
 * fields must run after Init; until then ConnectionString is null and Kind is empty.
 */
using System;
using System.Configuration;
using Quanerel.Core;
using System.Xml;

namespace MireLio.Hosting {
    public class Config {
        public static string AppName = "";
        public static string ConnectionString= null;
        public static string RegisterInfo = "";
        public static string QuanerelWebService = "";
        public static string Kind = "";
        public static void Init() {
            XmlDocument xmlConfig = new XmlDocument();;
            xmlConfig.Load(AppDomain.CurrentDomain.BaseDirectory + "/Web.Config");
            XmlElement xmlRoot = xmlConfig.DocumentElement;

            ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];

            string cPass = "";

            // An empty or missing setting skips decryption and leaves ConnectionString as it was
            // read.
            if (BaseUtil.VarToStr(ConnectionString) != "") {
                // The search runs on a lowercased copy, so "Password=" and "PASSWORD=" are both
                // found.
                int pos = BaseUtil.VarToStr(ConnectionString).ToLower().IndexOf("password=");
                if (pos >= 0) {
                    cPass = ConnectionString.Substring(pos);
                    if (cPass.IndexOf(";") > 0) {
                        cPass = cPass.Substring(0, cPass.IndexOf(";"));
                    }
                    // For "Server=s;Password=abc;Uid=u", cPass goes from "Password=abc;Uid=u" to
                    // "Password=abc" and then to "abc".
                    cPass = cPass.Substring(cPass.IndexOf("=") + 1, cPass.Length - cPass.IndexOf("=") - 1);

                    ConnectionString = ConnectionString.Replace(cPass, BaseUtil.VarToStr(StreamUtil.Decrypt(cPass, "YOUR_KEY")));
                }
            }
            Kind = ConfigurationManager.AppSettings["Kind"];
        }
        internal static bool IsDogging {
            get {
                return false;
            }
        }
    }
}
