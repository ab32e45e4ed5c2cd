/*
 * Drives the installer's step indicator, where each step label is a text block styled active or
 * inactive and setting CurrentStep highlights one of them. When Util.CityPlatForm is true, the
 * fourth step is hidden. The constructor then relabels the later labels, and the setter shifts
 * incoming step numbers so the highlight stays on the matching label.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ServiceProcess;
using System.Windows.Controls.Primitives;
using System.Data.OleDb;
using System.Security.Principal;
using System.DirectoryServices;
using BelneFen;
using System.Data.SqlClient;
using System.Windows.Threading;
using Quanerel.Core;
using Microsoft.Win32;


namespace WebShopInstaller
{
    /// <summary>
    /// StepNav.xaml 的交互逻辑
    /// </summary>
    public partial class StepNav : UserControl
    {
        public StepNav()
        {
            InitializeComponent();
            // On the city platform, tb4 is removed from the menu and tb5 to tb7 are renumbered 4
            // to 6, so the visible sequence stays continuous.
            if (Util.CityPlatForm)
            {
                Menu.Children.Remove(tb4);
                tb5.Text = "4.网站配置";
                tb6.Text = "5.信息确认";
                tb7.Text = "6.安装进度";
            }
        }

        private string _currentStep;
        public string CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                // The labels tb1 to tb6 are reset to the inactive style before one is activated.
                tb1.Style = this.Resources["DeActivedText"] as Style;
                tb2.Style = this.Resources["DeActivedText"] as Style;
                tb3.Style = this.Resources["DeActivedText"] as Style;
                tb4.Style = this.Resources["DeActivedText"] as Style;
                tb5.Style = this.Resources["DeActivedText"] as Style;
                tb6.Style = this.Resources["DeActivedText"] as Style;

                _currentStep = value;

                // On the city platform, steps 4 and above are shifted by one. For example, step 4
                // becomes 5 and highlights tb5, which reads "4.网站配置". The getter then returns the
                // shifted value.
                if (Util.CityPlatForm && BaseUtil.VarToInt(_currentStep) >= 4)
                {
                    _currentStep = (BaseUtil.VarToInt(_currentStep) + 1).ToString();
                }
                switch (_currentStep)
                {
                    case "1":
                        tb1.Style = this.Resources["ActivedText"] as Style;
                        break;
                    case "2":
                        tb2.Style = this.Resources["ActivedText"] as Style;
                        break;
                    case "3":
                        tb3.Style = this.Resources["ActivedText"] as Style;
                        break;
                    case "4":
                        tb4.Style = this.Resources["ActivedText"] as Style;
                        break;
                    case "5":
                        tb5.Style = this.Resources["ActivedText"] as Style;
                        break;
                    case "6":
                        tb6.Style = this.Resources["ActivedText"] as Style;
                        break;
                    case "7":
                        tb7.Style = this.Resources["ActivedText"] as Style;
                        break;
                    // Any value outside 1 to 7 activates no label.
                    default:
                        break;
                }
            }
        }
    }
}
