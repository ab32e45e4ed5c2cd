/*
 * Wizard step that sets the install folder. It starts from GlobalConfig.InstallLocation and lets
 * the user browse for another folder. On validation it checks the trimmed path one character at a
 * time, and it writes the value back to GlobalConfig only in OnSaveConfig.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace WebShopInstaller
{
    /// <summary>
    /// 安装位置
    /// </summary>
    public partial class Step2 : Grid, IStep
    {
        public Step2()
        {
            InitializeComponent();
            this.txtInstallLocation.Text = GlobalConfig.InstallLocation;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            // If the dialog is cancelled, the text box keeps its current value.
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtInstallLocation.Text = fbd.SelectedPath;
            }
        }

        #region IStep 成员

        /// <summary>
        /// The location must be given and hold only the characters of ConstConfig.ValidNameRegText.
        /// </summary>
        public void OnValidate(Action onConfirm, Action onCancel)
        {
            var location = this.txtInstallLocation.Text.Trim();
            string errorMsg = string.Empty;
            if (location.Length == 0) errorMsg = "请选择安装位置。";
            // Each character is matched alone, so the pattern must accept single characters. In a
            // path such as C:\Shop, the ':' and '\' must pass too. An empty path skips the loop
            // and keeps the missing-location message.
            Regex myReg = new Regex(ConstConfig.ValidNameRegText);
            foreach (var c in location)
            {
                if (!myReg.IsMatch(c.ToString()))
                {
                    errorMsg = string.Format("安装位置包含非法字符({0})，请重新选择。", c.ToString());
                    // Only the first invalid character is reported; it replaces the empty-location
                    // message, which cannot apply here anyway.
                    break;
                }
            }

            if (!string.IsNullOrEmpty(errorMsg))
            {
                // onCancel runs before the alert, and the text box gets focus only after the user
                // closes the alert.
                if (onCancel != null) onCancel();
                Util.Alert("提示", errorMsg, MsgType.Warning, () =>
                {
                    this.txtInstallLocation.Focus();
                });
            }
            else if (onConfirm != null) onConfirm();
        }

        public void OnSaveConfig()
        {
            // Trimmed again here, so the saved value matches what OnValidate checked, provided the
            // text did not change in between.
            GlobalConfig.InstallLocation = this.txtInstallLocation.Text.Trim();
        }

        public void OnBusyStateChanged(bool busy)
        {
            this.btnBrowse.IsEnabled = !busy;
        }

        #endregion
    }
}
