/*
 * Final summary step of the installer wizard. Each time the grid is loaded, it copies the install
 * location, database and web-site settings from GlobalConfig into text boxes, setting each tooltip
 * to the same text so long values can be read in full. For the city platform it swaps the standard
 * web-site rows for their city counterparts and hides the database rows.
 */
using System;
using BelneFen;
using System.Windows;
using System.Windows.Controls;

namespace WebShopInstaller {
    public partial class Step5 : Grid, IStep {
        public Step5() {
            this.InitializeComponent();

            // 设置加载(Loaded)事件的处理程序，用于指定如何呈现和重新呈现此用户控件。
            this.Loaded += (o, args) => {
                this.LoadSummary();
            };
        }

        void LoadSummary() {
            tbLoc.ToolTip = tbLoc.Text = GlobalConfig.InstallLocation;
            tbDbSrvName.ToolTip = tbDbSrvName.Text = GlobalConfig.DbServerName;
            tbDbName.ToolTip = tbDbName.Text = GlobalConfig.DbName;

            tbWebSiteName.ToolTip = tbWebSiteName.Text = GlobalConfig.WebShopWebSiteName;
            tbPortName.ToolTip = tbPortName.Text = GlobalConfig.WebSitePort.ToString();

            tbCityWebSiteName.ToolTip = tbCityWebSiteName.Text = GlobalConfig.WebShopWebSiteName;
            tbCityPortName.ToolTip = tbCityPortName.Text = GlobalConfig.WebSitePort.ToString();

            // Standard website rows are removed from the panel entirely, while the database rows
            // are only hidden and so still take up layout space; both website row sets hold the
            // same site name and port.
            if (Util.CityPlatForm) {
                this.configInfo.Children.Remove(WebName);
                this.configInfo.Children.Remove(WebProt);
                this.configInfo.Children.Remove(this.tbPortName);
                this.configInfo.Children.Remove(this.tbWebSiteName);
                this.CityWebName.Visibility = Visibility.Visible;
                this.CityWebProt.Visibility = Visibility.Visible;
                this.DbSer.Visibility = Visibility.Hidden;
                this.DbName.Visibility = Visibility.Hidden;
                this.tbCityWebSiteName.Visibility = Visibility.Visible;
                this.tbCityPortName.Visibility = Visibility.Visible;
                this.tbDbSrvName.Visibility = Visibility.Hidden;
                this.tbDbName.Visibility = Visibility.Hidden;
            }
        }

        #region ---------------------实现IStep接口---------------------

        public void OnValidate(Action onConfirm, Action onCancel) {
            // The summary has nothing to check, so the step confirms at once and never calls
            // onCancel; a null onConfirm is skipped.
            if (onConfirm is object) onConfirm();
        }

        public void OnSaveConfig() {
        }

        public void OnBusyStateChanged(bool busy) {
        }

        #endregion ---------------------end 实现IStep接口---------------------
    }
}
