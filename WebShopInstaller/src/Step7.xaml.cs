/*
 * Wizard step that chooses the product type. When MultiVersion.MultiVersion_Type is "wx" in any
 * letter case, it lists the fixed WxProduceTypes and requires a choice. Otherwise it hides the
 * list, shows ConstConfig.ProdChsName and lets the user continue. It raises
 * NextStepAvalibaleChanged so the host can enable or disable Next, and OnSaveConfig stores the
 * chosen entry in MultiVersion.WxProduceType.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WebShopInstaller
{
    /// <summary>
    /// 软件类型：蛙笑(wx)版本在此选择产品类型(MultiVersion.WxProduceType)，其余版本无需选择。
    /// </summary>
    public partial class Step7 : Grid, IStep
    {
        /// <summary>
        /// The bool argument is true when Next may be enabled.
        /// </summary>
        public event EventHandler<EventArgsWithType<bool>> NextStepAvalibaleChanged;
        protected void OnNextStepAvalibaleChanged(bool nextStepAvaliable)
        {
            // This check avoids a NullReferenceException when no handler has subscribed.
            if (NextStepAvalibaleChanged != null)
            {
                NextStepAvalibaleChanged(this, new EventArgsWithType<bool>(nextStepAvaliable));
            }
        }

        /// <summary>
        /// The editions that Installer.SetProduceVer knows: SqlType picks the edition script, TypeValue
        /// is the ident written to SysSetting (the description there lists them), and the
        /// abbreviation that Step4 appends to the site name is that ident.
        /// </summary>
        private static readonly List<ProduceType> WxProduceTypes = new List<ProduceType>
        {
            new ProduceType { ID = 1, Name = "通用版", SqlType = "Z", TypeValue = "Web1", VersionAbbreviation = "Web1" },
            new ProduceType { ID = 2, Name = "美妆", SqlType = "A", TypeValue = "Web1", VersionAbbreviation = "Web1" },
            new ProduceType { ID = 3, Name = "食品", SqlType = "B", TypeValue = "WEBXXSP", VersionAbbreviation = "WEBXXSP" },
            new ProduceType { ID = 4, Name = "水果", SqlType = "E", TypeValue = "WEBSG", VersionAbbreviation = "WEBSG" },
            new ProduceType { ID = 5, Name = "酒水", SqlType = "H", TypeValue = "WEBJS", VersionAbbreviation = "WEBJS" },
            new ProduceType { ID = 6, Name = "食材", SqlType = "I", TypeValue = "", VersionAbbreviation = "Web1" },
        };

        /// <summary>
        /// Evaluated on every access instead of being cached, so it follows MultiVersion_Type if
        /// that value changes while the step exists.
        /// </summary>
        private bool IsWx
        {
            // Calling Equals on the literal means a null MultiVersion_Type gives false instead of
            // throwing.
            get { return "wx".Equals(MultiVersion.MultiVersion_Type, StringComparison.CurrentCultureIgnoreCase); }
        }

        public Step7()
        {
            InitializeComponent();
            if (IsWx)
            {
                // Every Step7 shares the same static list instance, so its entries are shared
                // across instances too.
                lbProduceTypes.ItemsSource = WxProduceTypes;
            }
            else
            {
                tbTip.Text = ConstConfig.ProdChsName;
                lbProduceTypes.Visibility = Visibility.Collapsed;
            }

            // Next is open at once where there is nothing to choose, else only with a choice made.
            this.Loaded += (o, args) =>
            {
                // Raised on Loaded rather than in the constructor, because a handler attached
                // after construction would miss a call made during it.
                OnNextStepAvalibaleChanged(!IsWx || lbProduceTypes.SelectedItem != null);
            };
        }

        private void lbProduceTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the Loaded check, this ignores IsWx and reports only whether an item is
            // selected, so clearing the selection sends false.
            OnNextStepAvalibaleChanged(lbProduceTypes.SelectedItem != null);
        }

        #region IStep 成员

        public void OnValidate(Action onConfirm, Action onCancel)
        {
            // Applies the same rule as the Loaded handler, so Next and validation agree on when a
            // choice is required.
            if (!IsWx || lbProduceTypes.SelectedItem != null)
            {
                if (onConfirm != null) onConfirm();
            }
            else
            {
                // As in the other steps, onCancel runs before the warning is shown.
                if (onCancel != null) onCancel();
                Util.Alert("提示", "请选择软件类型。", MsgType.Warning);
            }
        }

        public void OnSaveConfig()
        {
            // The as cast yields null rather than throwing if the item is not a ProduceType;
            // outside wx, WxProduceType is left as it was.
            if (IsWx)
                MultiVersion.WxProduceType = lbProduceTypes.SelectedItem as ProduceType;
        }

        public void OnBusyStateChanged(bool busy)
        {
        }

        #endregion
    }
}
