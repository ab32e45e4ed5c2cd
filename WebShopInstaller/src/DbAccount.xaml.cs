/*
 * Dialog for editing the database account held in ConstConfig.DbUserId and ConstConfig.DbPwd. The
 * constructor copies the current values into the fields. Confirm writes trimmed values back only
 * when both fields are non-blank, Cancel closes without writing, and Recover writes a fixed
 * default pair at once. Text selection is deferred through Util.SetDelayAction with 50 and then
 * run through the dispatcher captured on the constructing thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows.Threading;

namespace WebShopInstaller
{
    /// <summary>
    /// DbAccount.xaml 的交互逻辑
    /// </summary>
    public partial class DbAccount : Window
    {
        /// <summary>
        /// 窗口构造方法
        /// </summary>
        public DbAccount()
        {
            InitializeComponent();

            this.txtUserId.Text = ConstConfig.DbUserId;
            this.txtPwd.Password = ConstConfig.DbPwd;

            // Captured here because the delayed actions touch the controls; Invoke on this
            // dispatcher runs the selection on the thread that owns them.
            Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;

            // Selecting the prefilled user id on load lets typing replace it at once.
            this.Loaded += (o, args) => {
                Util.SetDelayAction(() =>
                {
                    uiDispatcher.Invoke(new Action(() =>
                    {
                        this.txtUserId.SelectAll();
                    }));
                }, 50);
            };

            this.txtUserId.GotFocus += (o, args) => {
                Util.SetDelayAction(() =>
                {
                    uiDispatcher.Invoke(new Action(() =>
                    {
                        this.txtUserId.SelectAll();
                    }));
                }, 50);
            };

            this.txtPwd.GotFocus += (o, args) => {
                Util.SetDelayAction(() =>
                {
                    uiDispatcher.Invoke(new Action(() =>
                    {
                        this.txtPwd.SelectAll();
                    }));
                }, 50);
            };
        }


        /// <summary>
        /// 确认按钮处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;
            // Whitespace-only input counts as empty. The alert's callback puts focus and selection
            // back on the offending field after the 50 delay.
            if (this.txtUserId.Text.Trim().Length == 0)
            {
                Util.Alert("提 示", "请输入用户名。", MsgType.Warning, () => {
                    Util.SetDelayAction(() =>
                    {
                        uiDispatcher.Invoke(new Action(() =>
                        {
                            this.txtUserId.Focus();
                            this.txtUserId.SelectAll();
                        }));
                    }, 50);
                });
            }
            else if (this.txtPwd.Password.Trim().Length == 0)
            {
                Util.Alert("提 示", "请输入密码。", MsgType.Warning, () =>
                {
                    Util.SetDelayAction(() =>
                    {
                        uiDispatcher.Invoke(new Action(() =>
                        {
                            this.txtPwd.Focus();
                            this.txtPwd.SelectAll();
                        }));
                    }, 50);
                });
            }
            else
            {
                // Values are trimmed before they are stored, so leading or trailing spaces in the
                // password are dropped as well.
                ConstConfig.DbUserId = this.txtUserId.Text.Trim();
                ConstConfig.DbPwd = this.txtPwd.Password.Trim();

                // No DialogResult is set, so the outcome shows only through ConstConfig.
                this.Close();
            }
        }


        /// <summary>
        /// 取消按钮处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close(); 
        }


        /// <summary>
        /// 恢复初始账户按钮处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRecover_Click(object sender, RoutedEventArgs e)
        {
            // Recover updates both the fields and ConstConfig immediately, so the default account
            // applies even if the dialog is then cancelled.
            string user = "webshop";
            this.txtUserId.Text = user;
            ConstConfig.DbUserId = user;

            string pwd = "YOUR_DB_PASSWORD";
            this.txtPwd.Password = pwd;
            ConstConfig.DbPwd = pwd;
        }
    }
}
