/*
 * Wizard step for the database server and database name. It preloads both values from
 * GlobalConfig, collects every failed check into one message when validated, and saves the trimmed
 * values back only in OnSaveConfig. Clicking the account area opens the DbAccount dialog modally.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace WebShopInstaller
{
    /// <summary>
    /// 数据库配置：服务器、数据库名称与数据库账户
    /// </summary>
    public partial class Step3 : Grid, IStep
    {
        public Step3()
        {
            InitializeComponent();
            this.txtDbServerName.Text = GlobalConfig.DbServerName;
            this.txtDbName.Text = GlobalConfig.DbName;
        }

        private void DbAccount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DbAccount dbAccount = new DbAccount();
            // ShowDialog blocks until the account dialog closes; its result is not read here.
            dbAccount.ShowDialog();
        }

        #region IStep 成员

        /// <summary>
        /// Both names must be given; the database name holds only the characters of
        /// ConstConfig.ValidNameRegText.
        /// </summary>
        public void OnValidate(Action onConfirm, Action onCancel)
        {
            string errorMsg = string.Empty;
            // Messages are appended, each after a newline, so every problem shows at once, and the
            // text begins with a line break.
            if (this.txtDbServerName.Text.Trim().Length == 0) errorMsg += Environment.NewLine + "数据库服务器不能为空。";
            if (this.txtDbName.Text.Trim().Length == 0) errorMsg += Environment.NewLine + "数据库名称不能为空。";
            // Only the database name is checked for characters; the server name may hold any
            // character, such as the backslash in host\instance.
            Regex myReg = new Regex(ConstConfig.ValidNameRegText);
            foreach (var c in this.txtDbName.Text.Trim())
            {
                if (!myReg.IsMatch(c.ToString()))
                {
                    errorMsg += Environment.NewLine + string.Format("数据库名称包含非法字符({0})。", c.ToString());
                    // The loop stops at the first bad character, so a name with several bad
                    // characters reports only one of them.
                    break;
                }
            }

            if (!string.IsNullOrEmpty(errorMsg))
            {
                if (onCancel != null) onCancel();
                // Unlike Step2, no control is focused after the alert, because the message may
                // concern either field.
                Util.Alert("提示", errorMsg, MsgType.Warning);
            }
            else if (onConfirm != null) onConfirm();
        }

        public void OnSaveConfig()
        {
            GlobalConfig.DbServerName = this.txtDbServerName.Text.Trim();
            GlobalConfig.DbName = this.txtDbName.Text.Trim();
        }

        public void OnBusyStateChanged(bool busy)
        {
        }

        #endregion
    }
}
