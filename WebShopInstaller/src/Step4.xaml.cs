/*
 * A WPF installer step collects the web site name and port, validates them, stores them in
 * GlobalConfig and previews the URLs of the live site and its "_Test" sibling. The constructor
 * adjusts the default name and environment labels from MultiVersion_Type and wires the focus
 * handlers, and Grid_Loaded can rewrite the name again for the "wx" type. OnSaveConfig copies
 * trimmed values without checking them, so it depends on OnValidate having passed first.
 * RefreshPreviewUrl runs on load and on every text change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using WebShopInstaller;


namespace WebShopInstaller
{
    /// <summary>
    /// Step4.xaml 的交互逻辑
    /// </summary>
    public partial class Step4 : Grid, WebShopInstaller.IStep
    {
        public Step4()
        {
            InitializeComponent();
            // Captured so the delayed callbacks can marshal their work back to the UI thread
            // through Invoke.
            var uiDispatcher = Dispatcher.CurrentDispatcher;
            #region 值替换
            if (!String.IsNullOrEmpty(MultiVersion.MultiVersion_Type))
            {
                // For example, a name "X" with type "zhj" becomes "X_zhj".
                this.txtWebSiteName.Text = this.txtWebSiteName.Text + "_" + MultiVersion.MultiVersion_Type;
                if (MultiVersion.MultiVersion_Type == "zhj")
                {
                    this.desc.Text = "云帆正式环境";
                    this.descTest.Text = "云帆测试环境";
                }
                else if (MultiVersion.MultiVersion_Type == "jdcloud")
                {
                    this.desc.Text = "京东云Elite正式环境";
                    this.descTest.Text = "京东云Elite测试环境";
                }
            }
            #endregion 值替换

            this.Loaded += (o, args) =>
            {
                // Focus and caret placement are deferred by 50 through Util.SetDelayAction so they
                // apply after loading finishes.
                Util.SetDelayAction(new Action(() =>
                {
                    uiDispatcher.Invoke(new Action(() =>
                    {
                        txtWebSiteName.Focus();
                        //光标置于最后
                        txtWebSiteName.SelectionStart = txtWebSiteName.Text.Length;
                    }));
                }), 50);
                RefreshPreviewUrl();
            };

            txtWebSiteName.GotFocus += (o, args) =>
            {
                // Selecting all is deferred so it takes effect after the focusing input has been
                // handled.
                Util.SetDelayAction(new Action(() =>
                {
                    uiDispatcher.Invoke(new Action(() =>
                    {
                        txtWebSiteName.SelectAll();
                    }));
                }), 50);
            };
            txtWebSitePort.GotFocus += (o, args) =>
            {
                Util.SetDelayAction(new Action(() =>
                {
                    uiDispatcher.Invoke(new Action(() =>
                    {
                        txtWebSitePort.SelectAll();
                    }));
                }), 50);
            };
        }


        #region IStep 成员

        public void OnValidate(Action onConfirm, Action onCancel)
        {
            #region 数据验证
            var webSiteName = this.txtWebSiteName.Text;
            int port = 80;
            string errorMsg = string.Empty;
            if (string.IsNullOrEmpty(webSiteName.Trim())) errorMsg += Environment.NewLine + "网站名称不能为空。";
            if (string.IsNullOrEmpty(this.txtWebSitePort.Text)) errorMsg += Environment.NewLine + "网站端口不能为空。";
            // A failed parse leaves port at 0, so the range message below is also added, and an
            // empty field produces all three port messages.
            if (!int.TryParse(this.txtWebSitePort.Text, out port)) errorMsg += Environment.NewLine + "网站端口只能输入数字。";
            if (port < 1 || port > 65535) errorMsg += Environment.NewLine + "网站端口范围1~65535。";

            // Each character of the name is tested on its own against ASCII letters, digits,
            // space, slash, backslash, colon, underscore and parentheses, and the loop reports
            // only the first character that fails.
            Regex myReg = new Regex(@"[0-9a-zA-Z /\\:_\(\)]");
            foreach (var c in webSiteName)
            {
                if (!myReg.IsMatch(c.ToString()))
                {
                    errorMsg += string.Format("网站名称包含非法字符({0})，请重新选择。", c.ToString(), MsgType.Warning);
                    break;
                }
            }
            #endregion

            // Messages are joined with leading newlines, onCancel runs before the alert, and
            // closing the alert returns focus to the name field.
            if (!string.IsNullOrEmpty(errorMsg) && onCancel != null)
            {
                onCancel();
                Util.Alert("提示", errorMsg, MsgType.Warning, () =>
                {
                    this.txtWebSiteName.Focus();
                });
            }
            else if (onConfirm != null) onConfirm();
        }
        public void OnSaveConfig()
        {
            GlobalConfig.WebShopWebSiteName = this.txtWebSiteName.Text.Trim();
            int port = 80;
            // With no check here, unparseable text would store 0, so this relies on OnValidate.
            int.TryParse(this.txtWebSitePort.Text.Trim(), out port);
            GlobalConfig.WebSitePort = port;
        }

        /// <summary>
        /// 修改数据库账户
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ShowDialog opens the account window modally and blocks until it closes.
            DbAccount dbAccount = new DbAccount();
            dbAccount.ShowDialog();
        }
        #endregion
        #region IStep 成员


        public void OnBusyStateChanged(bool busy)
        {

        }

        #endregion

        private void txtWebConfig_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshPreviewUrl();
        }
        private void RefreshPreviewUrl()
        {
            // The guard is needed because TextChanged can fire during InitializeComponent, before
            // every named element is assigned.
            if (this.txtWebSitePort == null || this.txtWebSiteName == null || this.tbPreviewUrl == null) return;
            var ip = Installer.RetrieveIpAddress();
            var port = this.txtWebSitePort.Text.Trim();
            var appName = this.txtWebSiteName.Text.Trim();
            this.tbPreviewUrl.Text = string.Format("http://{0}:{1}/{2}", ip, port, appName);
            // The test site shares the IP and port and only appends "_Test" to the name.
            this.tbPreviewUrlTest.Text = string.Format("http://{0}:{1}/{2}_Test", ip, port, appName);
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            if ("wx".Equals(MultiVersion.MultiVersion_Type, StringComparison.CurrentCultureIgnoreCase))
            {
                if (MultiVersion.WxProduceType != null)
                {
                    // The constructor has already appended "_wx", so for example "Shop_wx" with
                    // abbreviation "pro" becomes "Shop_pro", and Replace removes every "_wx" in
                    // the name.
                    this.txtWebSiteName.Text = this.txtWebSiteName.Text.Replace("_wx", "") + "_" + MultiVersion.WxProduceType.VersionAbbreviation;
                }
            }
        }
    }
}
