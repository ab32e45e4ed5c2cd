/*
 * Runs the final install page. On load it starts the install once, rotates any .jpg or .png files
 * from an Ad folder beside the executable, and runs the main Installer on a BackgroundWorker.
 * Progress events come back on worker threads and are marshalled through the dispatcher captured
 * in StartInstall onto a bar whose first half tracks the main install and second half the test
 * environment. When the main pass reports Finish, a test-environment Installer is started the same
 * way; that pass's Finish raises Finished and launches the software. An exception sets HasError,
 * resets the bar and shows the failure image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using System.ServiceProcess;
using System.DirectoryServices;
using System.Windows.Forms;

namespace WebShopInstaller
{
    /// <summary>
    /// Interaction logic for Step6.xaml
    /// </summary>
    public partial class Step6 : Grid, IStep
    {
        #region IStep Members

        /// <summary>
        /// Raised from OnFinished on the UI thread, once the completion branch of the progress
        /// handler runs.
        /// </summary>
        public event EventHandler Finished;

        protected void OnFinished()
        {
            if (Finished != null)
            {
                Finished(this, new EventArgs());
            }

            // The Loaded handler starts a new install whenever this is false.
            IsInstalling = false;

            // Shows an information alert that includes ConstConfig.ProdChsName.
            Util.Alert("提 示", ConstConfig.ProdChsName + "安装完成，门店POS安装包在系统设置->下载门店销售系统菜单下载安装", MsgType.Info);
        }

        public void OnValidate(Action onConfirm, Action onCancel)
        {
            // Validating this page ends the whole process with exit code 0; neither callback is
            // invoked.
            Environment.Exit(0);
        }

        public void OnSaveConfig()
        {
        }

        public void OnBusyStateChanged(bool busy)
        {
        }
        #endregion

        #region IsInstalling

        /// <summary>
        /// Read by the Loaded handler to avoid starting the install again; set to true inside each
        /// worker.
        /// </summary>
        private bool _isInstalling = false;
        private bool IsInstalling
        {
            get
            {
                return _isInstalling;
            }
            set
            {
                _isInstalling = value;
            }
        }

        #endregion

        #region HasError
        /// <summary>
        /// Set by either worker when Install throws; after that every progress event only repeats
        /// OnError.
        /// </summary>
        private bool _hasError = false;

        private bool HasError
        {
            get
            {
                return _hasError;
            }
            set
            {
                _hasError = value;
            }
        }

        #endregion

        public bool finish = false;
        /// <summary>
        /// Kept so the completion branch can call LaunchSoftware on it.
        /// </summary>
        private Installer MainInstaller = null;
        private Installer TestEnvInstaller = null;
        /// <summary>
        /// Captured in StartInstall on the calling thread; OnError and the progress handler use it
        /// to reach the controls from worker threads, so StartInstall must run on the UI thread
        /// before any worker starts.
        /// </summary>
        Dispatcher UiDispatcher = null;

        #region Cstor
        public Step6()
        {
            InitializeComponent();

            HasError = false;

            this.Loaded += (o, args) =>
            {
                if (IsInstalling == false)
                {//如果没开始安装，就进行安装				
                    StartInstall();
                }
            };
        }
        #endregion

        #region Instal
        public void StartInstall()
        {
            // A missing Ad folder gives an empty file list, so no slideshow is started.
            string ad_path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Ad");
            var dir = new DirectoryInfo(ad_path);

            var images = new List<Image>();
            FileInfo[] fileinfos = dir.Exists ? dir.GetFiles() : new FileInfo[0];
            foreach (FileInfo info in fileinfos)
            {
                // Lowercasing the path makes the extension test match .JPG or .Png as well.
                string fileName = info.FullName.ToLower();
                if (fileName.EndsWith(".jpg") || fileName.EndsWith(".png"))
                {
                    using (var fs = File.OpenRead(fileName))
                    {
                        // The whole file is read into memory so the bitmap decodes from a
                        // MemoryStream that outlives the using block that closes the file.
                        byte[] content = new byte[fs.Length];
                        fs.Read(content, 0, content.Length);
                        BitmapImage bmpImg = new BitmapImage();
                        bmpImg.BeginInit();
                        bmpImg.StreamSource = new MemoryStream(content);
                        bmpImg.EndInit();

                        Image img = new Image();
                        img.StretchDirection = StretchDirection.Both;
                        img.Stretch = Stretch.Uniform;
                        img.Source = bmpImg;
                        images.Add(img);
                    }
                }
            }

            if (images.Count > 0)
            {
                int imgIndex = 0;
                // A Windows Forms timer raises Tick through the UI thread's message loop, so the
                // handler can set imgContainer.Content directly.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 5000;
                // The first image is shown at once and imgIndex becomes 1.
                imgContainer.Content = images[imgIndex++];
                timer.Tick += (o, args) =>
                {
                    // With three images the ticks show indexes 1, 2, then 3 % 3 = 0, and so on in
                    // a cycle.
                    imgIndex = imgIndex % images.Count;
                    imgContainer.Content = images[imgIndex];
                    ++imgIndex;
                };
                timer.Start();
            }

            UiDispatcher = Dispatcher.CurrentDispatcher;

            // The install runs off the UI thread so the page stays responsive and the progress bar
            // can repaint.
            var bgWorker = new BackgroundWorker();
            bgWorker.DoWork += (o, args) =>
            {
                MainInstaller = new Installer();
                MainInstaller.IsInstallingTestEnv = false;
                MainInstaller.InstallProgressChanged += installer_InstallProgressChanged;
                IsInstalling = true;
                try
                {
                    BelneFen.LogRecorder.AddEventRec("Step5.StartInstall", string.Format("进入实质安装环节，db服务器名称:{0};db名称:{1},安装路径:{2},网站名称：{3}，网站端口号:{4}", GlobalConfig.DbServerName, GlobalConfig.DbName, GlobalConfig.InstallLocation, GlobalConfig.WebShopWebSiteName, GlobalConfig.WebSitePort));
                    MainInstaller.Install();
                }
                catch (Exception exp)
                {
                    // OnError marshals to the UI thread itself, so it is callable from this
                    // worker.
                    HasError = true;
                    OnError();
                    BelneFen.LogRecorder.AddExceptionRec("Step5", "StartInstall", "", "安装过程出现异常", exp);
                    Util.Alert("提示", exp.Message, MsgType.Error);
                }
            };
            bgWorker.RunWorkerAsync();
        }

        private void OnError()
        {
            UiDispatcher.Invoke(new Action(() =>
            {
                radProgressBar1.Value = 0;
                this.imgFailure.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Shared by both installers; e.IsTestEnv decides which half of the bar a step fills.
        /// </summary>
        private void installer_InstallProgressChanged(object sender, InstallEventArgs e)
        {
            if (HasError)
            {
                OnError();
                return;
            }

            UiDispatcher.Invoke(new Action(() =>
            {
                // Under Util.CityPlatForm every event counts as a test-environment event, so the
                // main pass's Finish goes straight to completion and no second installer starts.
                if (Util.CityPlatForm)
                    e.IsTestEnv = true;

                double factor = 0;
                // Steps not listed leave factor at 0, which cannot lower the bar because of the
                // check below.
                switch (e.Step)
                {
                    case InstallStep.CopyPos:
                        factor = 0.1;
                        break;
                    case InstallStep.CopyWcf:
                        factor = 0.2;
                        break;
                    case InstallStep.CopyWebShop:
                        factor = 0.5;
                        break;
                    case InstallStep.SaveConfig:
                        factor = 0.6;
                        break;
                    case InstallStep.CreateWebSite:
                        factor = 0.7;
                        break;
                    case InstallStep.CopySysComponent:
                        factor = 0.8;
                        break;
                    case InstallStep.RegIIS:
                        factor = 0.9;
                        break;
                    case InstallStep.Finish:
                        factor = 1;
                        break;
                }

                // With Maximum 100, half is 50: CopyWebShop in the main pass gives 25, in the test
                // pass 50 + 25 = 75.
                double progressBge = radProgressBar1.Maximum / 2;
                factor *= progressBge;

                double val = e.IsTestEnv ? (progressBge + factor) : factor;

                // The bar only moves forward, and Math.Min keeps it at or below Maximum.
                if (val > radProgressBar1.Value)
                {
                    radProgressBar1.Value = Math.Min(radProgressBar1.Maximum, val);
                }

                if (e.Step == InstallStep.Finish)
                {
                    //测试环境的安装
                    if (!e.IsTestEnv)
                    {
                        // Started from inside the dispatcher callback; its progress events
                        // re-enter this handler, and the page completes only when a Finish arrives
                        // with IsTestEnv set.
                        var bgWorker = new BackgroundWorker();
                        bgWorker.DoWork += (o, args) =>
                        {
                            TestEnvInstaller = new Installer();
                            TestEnvInstaller.IsInstallingTestEnv = true;
                            TestEnvInstaller.InstallProgressChanged += installer_InstallProgressChanged;
                            IsInstalling = true;
                            try
                            {
                                if (!Util.CityPlatForm)
                                {
                                    BelneFen.LogRecorder.AddEventRec("Step5.installer_InstallProgressChanged", string.Format("测试环境进入实质安装环节"));
                                    TestEnvInstaller.Install();
                                }
                            }
                            catch (Exception exp)
                            {
                                HasError = true;
                                OnError();
                                BelneFen.LogRecorder.AddExceptionRec("Step5", "installer_InstallProgressChanged", "", "测试环境的安装过程出现异常", exp);
                                Util.Alert("提示", exp.Message, MsgType.Error);
                            }
                        };

                        bgWorker.RunWorkerAsync();
                        // Skips the completion code so the page finishes only after the second
                        // pass.
                        return;
                    }
                    else
                    {
                        this.imgSuccess.Visibility = Visibility.Visible;
                    }



                    //安装完成
                    this.radProgressBar1.Value = 1;
                    // Raises Finished, clears IsInstalling and shows the completion alert.
                    OnFinished();
                    finish = true;

                    //启动主程序
                    if (MainInstaller != null)
                        MainInstaller.LaunchSoftware();
                }
            }));
        }
        #endregion

    }
}
