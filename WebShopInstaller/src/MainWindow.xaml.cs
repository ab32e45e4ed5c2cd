/*
 * Main wizard window: it reads the version and product variant from VersionFile.txt beside the
 * executable, builds the ordered list of IStep pages, and shows one page at a time in
 * contentBorder. Next asks the current page to validate, then saves its settings and advances;
 * Prev saves and steps back without validating. RefreshNavUi recomputes button state, labels and
 * the step indicator after each move. The final page, Step6, governs whether closing needs
 * confirmation and when Exit is re-enabled, and the variant string picks the window style and
 * logo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Security.Principal;
using System.Windows.Threading;

using BelneFen;
using TellaVan;
using TellaVan.Model;

using System.Text;

using System.Management;


namespace WebShopInstaller
{
    public partial class MainWindow : Window
    {
        private int _currentStepIndex;

        /// <summary>
        /// 向导步骤
        /// </summary>
        private IList<IStep> StepWindows { get; set; }


        /// <summary>
        /// 窗口构造方法
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Stays empty if the file is missing or unreadable, since the catch below swallows
            // every exception.
            version = "";
            List<string> tInfos = new List<string>();
            string tFile = System.Windows.Forms.Application.StartupPath + "\\VersionFile.txt";
            try
            {
                FileStream tFs = File.Open(tFile, FileMode.Open);
                // Read as GB2312. Line one is the version number and line two the variant key,
                // lower-cased and trimmed so it matches the case labels below; for example, lines
                // "3.2" and " ZHJ " give version "3.2" and type "zhj".
                StreamReader tSr = new StreamReader(tFs, System.Text.Encoding.GetEncoding("gb2312"));
                string tLine = "";
                while ((tLine = tSr.ReadLine()) != null)
                {
                    tInfos.Add(tLine);
                }
                tSr.Close();
                tFs.Close();

                if (tInfos.Count > 0)
                {
                    version = tInfos[0].Trim();
                }
                if (tInfos.Count > 1)
                {
                    MultiVersion.MultiVersion_Type = tInfos[1].ToLower().Trim();
                }
            }
            catch (Exception) { }

            // Created before the list so the Closing handler and the Finished hookup can refer to
            // it.
            finalStep = new Step6();

            this.Closing += (o, args) =>
            {
                // Until the install finishes, closing asks for confirmation; the callback handed
                // to Util.OnConfirmExit sets Cancel and keeps the window open when it is invoked.
                if (!finalStep.finish)
                {
                    Util.OnConfirmExit(() =>
                    {
                        args.Cancel = true;
                    });
                }
            };

            StepWindows = new List<IStep>();

            Step1 step1 = new Step1();
            step1.NextStepAvalibaleChanged += (o, args) => { btnNext.IsEnabled = args.Value; }; //只有当选中软件类型后，才可进行下一步操作
            // Next starts disabled and is then driven by Step1's event until a software type is
            // chosen.
            btnNext.IsEnabled = false;
            StepWindows.Add(step1);

            Step7 step7 = new Step7();
            step7.NextStepAvalibaleChanged += (o, args) => { btnNext.IsEnabled = args.Value; };
            StepWindows.Add(step7);

            // Step3 is left out on the city platform. The list then holds six pages instead of
            // seven, and every later page shifts down one index and one number in stepNav.
            StepWindows.Add(new Step2());
            if (!Util.CityPlatForm)
                StepWindows.Add(new Step3());
            StepWindows.Add(new Step4());
            StepWindows.Add(new Step5());

            // Exit stays disabled on the last page until Step6 reports completion.
            finalStep.Finished += (o, args) => { btnExit.IsEnabled = true; };
            StepWindows.Add(finalStep);

            // Going through the setter also places Step1 in contentBorder.
            CurrentStepIndex = 0;
            RefreshNavUi();

            // Only "zhj" gets its own window style; the title is the same either way.
            if (MultiVersion.MultiVersion_Type == "zhj")
            {
                main.SetValue(StyleProperty, Application.Current.Resources["Windowzhj"]);//设置皮肤
                Title = ConstConfig.ProdChsName;
            }
            else
            {
                main.SetValue(StyleProperty, Application.Current.Resources["Window"]);//设置皮肤
                Title = ConstConfig.ProdChsName;
            }
            GlobalConfig.VersionNum = version;
            // Unknown or empty variant keys, including the empty key left by a failed file read,
            // fall to the default logo.
            switch (MultiVersion.MultiVersion_Type)
            {
                case "mrhz":
                    image_Logo.Source = new BitmapImage(new Uri("/WebShopInstaller;component/Img/Logo_mrhz.png", UriKind.Relative));
                    break;
                case "my":
                    image_Logo.Source = new BitmapImage(new Uri("/WebShopInstaller;component/Img/Logo_my.png", UriKind.Relative));
                    break;
                case "bld":
                    image_Logo.Source = new BitmapImage(new Uri("/WebShopInstaller;component/Img/Logo_bld.png", UriKind.Relative));
                    break;
                case "zhj":
                    image_Logo.Source = new BitmapImage(new Uri("/WebShopInstaller;component/Img/Logo_zhj.png", UriKind.Relative));
                    break;
                case "xxls":
                    image_Logo.Source = new BitmapImage(new Uri("/WebShopInstaller;component/Img/Logo_xxls.png", UriKind.Relative));
                    break;
                case "sg":
                    image_Logo.Source = new BitmapImage(new Uri("/WebShopInstaller;component/Img/Logo_sg.png", UriKind.Relative));
                    break;
                case "nz":
                    image_Logo.Source = new BitmapImage(new Uri("/WebShopInstaller;component/Img/Logo_nz.png", UriKind.Relative));
                    break;
                case "normevel":
                    image_Logo.Source = new BitmapImage(new Uri("/WebShopInstaller;component/Img/Logo_normevel.png", UriKind.Relative));
                    break;
                default:
                    image_Logo.Source = new BitmapImage(new Uri("/WebShopInstaller;component/Img/Logo_bg.png", UriKind.Relative));
                    break;
            }

            this.Loaded += (o, args) =>
            {
                tbVersion.Text = "版 本：" + version;
            };
        }


        private string version;
        Step6 finalStep;


        /// <summary>
        /// 当前的步骤索引
        /// </summary>
        public int CurrentStepIndex
        {
            get
            {
                return _currentStepIndex;
            }
            set
            {
                // Any index outside 0 to Count-1 throws instead of clamping, so callers must stay
                // in range.
                if (value >= 0 && value < StepWindows.Count)
                {
                    _currentStepIndex = value;
                    contentBorder.Child = StepWindows[value] as UIElement;
                }
                else
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }


        #region 窗口交互

        /// <summary>
        /// 退出窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Util.OnConfirmExit(null);
        }


        /// <summary>
        /// 点击下一步按钮处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentStepIndex > StepWindows.Count - 1)
            {
                return;
            }

            IStep currentStep = StepWindows[CurrentStepIndex];
            // Both buttons stay locked while the page validates; validation ends through one of
            // the two callbacks.
            btnNext.IsEnabled = false;
            btnPrev.IsEnabled = false;
            currentStep.OnBusyStateChanged(true);
            currentStep.OnValidate(() =>
            {
                // On success the page saves before the index moves. The button states from
                // RefreshNavUi are then overridden: Prev is enabled except on the first and last
                // page, and Next on every page but the last.
                currentStep.OnSaveConfig();
                CurrentStepIndex += 1;
                RefreshNavUi();
                btnPrev.IsEnabled = !OnFirstStep && !OnLastStep;
                btnNext.IsEnabled = !OnLastStep;
                currentStep.OnBusyStateChanged(false);
            }, () =>
            {
                // On failure the user stays on the page with both buttons re-enabled.
                currentStep.OnBusyStateChanged(false);
                btnPrev.IsEnabled = true;
                btnNext.IsEnabled = true;
            });
        }


        /// <summary>
        /// 点击上一步按钮处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentStepIndex < 0)
            {
                return;
            }

            IStep currentStep = StepWindows[CurrentStepIndex];
            // Settings are saved when going back too, so entries survive a return visit, but
            // validation is skipped. At index 0 the decrement would hit the setter's range check;
            // RefreshNavUi keeps Prev disabled on the first page.
            currentStep.OnSaveConfig();
            CurrentStepIndex -= 1;
            RefreshNavUi();
        }


        /// <summary>
        /// 刷新窗口状态
        /// </summary>
        private void RefreshNavUi()
        {
            // Both buttons are off on the first page, where Next waits for Step1's event, and on
            // the last page.
            btnPrev.IsEnabled = !OnFirstStep && !OnLastStep;
            btnNext.IsEnabled = !OnFirstStep && !OnLastStep;

            // The page before the last is the one whose Next starts installing. With seven pages
            // that is index 5, which gets the "安  装" label.
            bool isLastStep = (CurrentStepIndex == StepWindows.Count - 2);
            btnNext.Content = (isLastStep ? "安  装" : "下一步");
            btnExit.Content = (OnLastStep ? "完  成" : "取  消");
            btnExit.IsEnabled = !OnLastStep;

            // The indicator is one-based: index 0 shows "1".
            stepNav.CurrentStep = (CurrentStepIndex + 1).ToString();

            if (OnLastStep)
            {
                // On the last page Exit no longer asks for confirmation and ends the process
                // outright.
                btnExit.Click -= btnExit_Click;
                btnExit.Click += (o, args) => { Environment.Exit(0); };
            }
        }


        private bool OnFirstStep
        {
            get { return CurrentStepIndex == 0; }
        }


        private bool OnLastStep
        {
            get { return CurrentStepIndex == StepWindows.Count - 1; }
        }


        #endregion
    }

}
