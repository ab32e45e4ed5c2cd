/*
 * Shared installer helpers. At type initialization they read the CityPlatForm flag from the
 * WebShop Web.config beside the executable. They also wrap message boxes in confirm and alert
 * calls that run optional callbacks according to the button pressed. Other helpers check that the
 * core DLL is present before asking the BelneFen DllService for its hash, and run an action once
 * after a delay.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
namespace WebShopInstaller {
    public class Util {
        /// <summary>
        /// Must stay declared before CityPlatForm, because static field initializers run in textual
        /// order and CityPlatForm reads this path.
        /// </summary>
        public static string cuurentWebShopTrialWebConfigFullName = Path.Combine(Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName, "WebShop"), "Web.config");
        /// <summary>
        /// True only when the appSettings value is exactly lowercase "true"; a missing file, tag or
        /// key yields "" and so false.
        /// </summary>
        public static bool CityPlatForm = GetConfigInfo(cuurentWebShopTrialWebConfigFullName, "appSettings", "CityPlatForm") == "true";
        /// <summary>
        /// 获取配置文件中的值
        /// </summary>
        /// <param name="configFileFullName">配置文件完整路径</param>
        /// <param name="configNote">配置文件中的标签</param>
        /// <param name="key">配置文件标签下的key</param>
        /// <returns></returns>
        public static string GetConfigInfo(string configFileFullName, string configNote, string key) {
            string result = "";
            try {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(configFileFullName);
                System.Xml.XmlElement root = doc.DocumentElement;
                // Only the first element with this tag name is searched; if none exists Item(0) is
                // null, the resulting exception is logged and "" is returned.
                System.Xml.XmlNodeList configList = root.GetElementsByTagName(configNote).Item(0).ChildNodes;
                foreach (System.Xml.XmlNode item in configList) {
                    // No early exit: with duplicate keys the last matching entry wins.
                    if (item.Attributes != null && item.Attributes.GetNamedItem("key") != null && item.Attributes.GetNamedItem("key").Value == key) {
                        result = item.Attributes.GetNamedItem("value").Value;
                    }
                }
            } catch (Exception ex) {
                BelneFen.LogRecorder.AddExceptionRec("SysUtil", "GetConfigInfo", configFileFullName + "\n\r" + configNote + "\n\r" + key, "获取Web.config信息出现异常", ex);
            }

            return result;
        }

        /// <summary>
        /// 提示用户确认退出
        /// </summary>
        public static void OnConfirmExit(Action onCancelAction = null) {
            Util.Confirm("提 示", "您确认退出安装吗?",
                actionOnConfirm: () => {
                    Environment.Exit(0);
                },
                actionOnCancel: () => {
                    if (onCancelAction is object) onCancelAction();
                });
        }

        public static void Confirm(string title, string content, Action actionOnConfirm, Action actionOnCancel) {
            // Closing the dialog with the title-bar button counts as Cancel, so actionOnCancel
            // runs.
            bool result = System.Windows.MessageBox.Show(content, title, MessageBoxButton.OKCancel) == MessageBoxResult.OK;
            if (result) {
                if (actionOnConfirm is object) {
                    actionOnConfirm();
                }
            } else {
                if (actionOnCancel is object) {
                    actionOnCancel();
                }
            }
        }

        /// <summary>
        /// 以“是/否”按钮提示用户确认
        /// </summary>
        public static void Confirm(string title, string content, Action actionOnConfirm, Action actionOnCancel, bool YesNo) {
            // The YesNo argument's value is never read; passing any bool only selects this
            // overload with Yes/No buttons.
            bool result = System.Windows.MessageBox.Show(content, title, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            if (result) {
                if (actionOnConfirm is object) {
                    actionOnConfirm();
                }
            } else {
                if (actionOnCancel is object) {
                    actionOnCancel();
                }
            }
        }

        public static void Alert(string title, string content, MsgType msgType, Action onClosed = null) {
            // MessageBox.Show blocks until the box closes, so onClosed runs afterwards on the same
            // thread.
            System.Windows.MessageBox.Show(content, title, MessageBoxButton.OK);
            if (onClosed is object) {
                onClosed();
            }
        }

        public static TellaVan.Model.AccessToken GenAccessToken() {
            return TellaVan.Model.AccessToken.GenToken("", "", "", "", "", "", "", "");
        }

        /// <summary>
        /// 获取核心dll的哈希code
        /// </summary>
        /// <returns></returns>
        public static string GetCoreDllHashCode() {
            string exePath = Assembly.GetExecutingAssembly().Location;
            FileInfo fileInfo = new FileInfo(exePath);
            DirectoryInfo exeDir = fileInfo.Directory;
            FileInfo[] dlls = exeDir.GetFiles(ConstConfig.CoreDllFileName, SearchOption.TopDirectoryOnly);
            // Only the executable's own folder is searched, not subfolders; a missing DLL is
            // logged and stops installation with ArgumentException.
            if (dlls.Length == 0) {
                BelneFen.LogRecorder.AddEventRec("Util.GetCoreDllHashCode", "安装包中缺少核心文件KMAuth.dll，安装失败。");
                throw new ArgumentException("安装包中缺少核心文件，安装失败。");
            }
            try {
                BelneFen.DllService dllService = new BelneFen.DllService();
                string hashCode = dllService.GetCoreDllHashCode();
                return hashCode;
            } catch (Exception ex) {
                BelneFen.LogRecorder.AddExceptionRec("Util", "GetCoreDllHashCode", "", "获取核心dll哈希码出现异常", ex);
                // Errors from DllService are logged and passed on to the caller.
                throw ex;
            }
        }

        public static void SetDelayAction(Action action, int delayInMs) {
            if (action is object) {
                System.Threading.Timer _genericTimer = null;
                // Period int.MaxValue plus disposal inside the callback make the action run once,
                // on a thread-pool thread, after delayInMs; e.g. 500 runs it about half a second
                // later. A null action creates no timer.
                _genericTimer = new System.Threading.Timer((t) => {
                    _genericTimer.Dispose();
                    _genericTimer = null;

                    action();
                }, null, delayInMs, int.MaxValue);
            }
        }
    }

}
