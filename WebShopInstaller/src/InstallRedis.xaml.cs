/*
 * Installs Redis into an empty folder the user picks. A folder dialog fills textBox1, then the
 * install button checks the path, copies the bundled Redis files there and runs the batch script
 * that installs and starts it. The window closes once the script exits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Forms;
using WebShopInstaller;
using System.IO;

namespace WebShopInstaller
{
    /// <summary>
    /// InstallRedis.xaml 的交互逻辑
    /// </summary>
    public partial class InstallRedis : Window
    {
        public InstallRedis()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            DialogResult dr = fbd.ShowDialog();
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                textBox1.Text = fbd.SelectedPath;
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process p = null;
            // Checks run in order: empty text, missing folder, then any file directly in the
            // folder; subfolders alone do not make the folder count as non-empty.
            if (string.IsNullOrEmpty(textBox1.Text))
            {
                System.Windows.MessageBox.Show("请选择安装目录");
            }
            else if (!System.IO.Directory.Exists(textBox1.Text))
            {
                System.Windows.MessageBox.Show("安装目录不存在");
            }
            else if (System.IO.Directory.GetFiles(textBox1.Text).Length > 0)
            {
                System.Windows.MessageBox.Show("安装目录不为空");
            }
            else
            {
                try
                {
                    string strRedisPath = System.AppDomain.CurrentDomain.BaseDirectory + "Redis\\Redis-x64-3.2.100";
                    // Only top-level files of the bundled folder are copied; File.Copy does not
                    // overwrite, which the emptiness check above allows for.
                    string[] files = System.IO.Directory.GetFiles(strRedisPath);
                    foreach (string f in files)
                    {
                        string strfile = System.IO.Path.GetFileName(f);
                        string strNewFile = System.IO.Path.Combine(textBox1.Text, strfile);
                        System.IO.File.Copy(f, strNewFile);
                    }
                    p = new System.Diagnostics.Process();
                    p.StartInfo.WorkingDirectory = textBox1.Text;
                    p.StartInfo.FileName = "installAndStartRedis.bat";
                    p.Start();
                    // Blocks the UI thread until the script ends, so the window stays unresponsive
                    // during installation.
                    p.WaitForExit();
                    this.Close();
                }
                catch (Exception ex)
                {
                    // Files already copied are left behind, so a retry on the same folder stops at
                    // the non-empty check.
                    System.Windows.MessageBox.Show("安装Redis失败:" + ex.Message);
                }
            }
        }
    }
}
