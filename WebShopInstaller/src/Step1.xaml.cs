/*
 * Gates the installer's first wizard page on an agreement checkbox. Each change of PactCheck, and
 * the page's Loaded event, raises NextStepAvalibaleChanged with the checkbox state so the host can
 * enable or disable moving on. OnValidate runs onConfirm only while the box is checked. Two link
 * handlers open the legal notice pages through Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Security.Principal;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Forms;

namespace WebShopInstaller
{
    /// <summary>
    /// Interaction logic for Step1.xaml
    /// </summary>
    public partial class Step1 : Grid, IStep
    {
        #region IStep Members

        /// <summary>
        /// Carries true while PactCheck is checked and false otherwise; an unset (null) IsChecked
        /// is reported as false.
        /// </summary>
        public event EventHandler<EventArgsWithType<bool>> NextStepAvalibaleChanged;
        protected void OnNextStepAvalibaleChanged(bool nextStepAvaliable)
        {
            if (NextStepAvalibaleChanged != null)
            {
                NextStepAvalibaleChanged(this, new EventArgsWithType<bool>(nextStepAvaliable));
            }
        }

        public Step1()
        {
            InitializeComponent();
            // Reports the starting state once the page is loaded, so the host's next-step control
            // matches the checkbox before the user touches it.
            this.Loaded += (o, args) =>
            {
                OnNextStepAvalibaleChanged(PactCheck.IsChecked ?? false);
            };

            // Checked and Unchecked share one handler, which reads the current value instead of
            // assuming which way it changed.
            PactCheck.Checked += new RoutedEventHandler(PactCheck_Checked);
            PactCheck.Unchecked += new RoutedEventHandler(PactCheck_Checked);
        }


        /// <summary>
        /// Sends the same notification as PactCheck_Checked but leaves LbAggre alone.
        /// </summary>
        private void rbtnIAgree_Checked(object sender, RoutedEventArgs e)
        {
            OnNextStepAvalibaleChanged(PactCheck.IsChecked ?? false);
        }

        public void OnSaveConfig()
        {
        }


        public void OnValidate(Action onConfirm, Action onCancel)
        {
            // If the box is checked but onConfirm is null, control falls to the else branch and
            // onCancel runs instead.
            if ((PactCheck.IsChecked ?? false) && onConfirm != null)
            {
                onConfirm();
            }
            else
            {
                if (onCancel != null)
                {
                    onCancel();
                }
            }
        }

        public void OnBusyStateChanged(bool busy)
        {
        }

 
        #endregion

        private void UserServicesAgreement_Click(object sender, RoutedEventArgs e)
        {
            string url = "https://files.example/front/legalNotices/userServicesAgreement.html";
            Process.Start(url);
        }

        private void PrivacyPolicy_Click(object sender, RoutedEventArgs e)
        {
            string url = "https://files.example/front/legalNotices/privacyPolicy.html";
            Process.Start(url);
        }

        private void PactCheck_Checked(object sender, RoutedEventArgs e)
        {
            // The LbAggre label is hidden while the box is checked and shown while it is not.
            LbAggre.Visibility = PactCheck.IsChecked.Value ? Visibility.Hidden : Visibility.Visible;
            OnNextStepAvalibaleChanged(PactCheck.IsChecked ?? false);
        }
    }
}
