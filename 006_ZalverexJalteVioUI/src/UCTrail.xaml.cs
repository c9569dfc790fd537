/*
 * Trial offer panel shown by ActivationHelper.Activation for evaluation licenses with 6 to 60 days
 * left. The caller sets TrialDays, calls InitUI to render the message, and subscribes to
 * WriteTrial. OK launches the external activation program from the Update folder with the language
 * setting. Cancel raises WriteTrial before closing, which Activation uses to persist the trial
 * flag and let the application run.
 */
using Zalverex.JalteVio.Common;
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Interaction logic for UCTrail.xaml
    /// </summary>
    public partial class UCTrail : UserControl
    {
        IDialog Dialog;

        string TXT_ACTIVATION_WIZARD = "Activation Wizard";
        string TXT_ACTIVATE_BY_BUILTIN_LICENSE_KEY = "This software comes with a built-in license key. Please click the \"Activate\" button to activate the software.";
        string TXT_TRIAL_VERSION = "Trial version";
        string TXT_DAYS_LEFT = "day(s) left";
        string TXT_CLICK_ACTIVATE_TO_START = "Click on the Activate button to start.";
        string TXT_CLICK_TRIAL_TO_START = "Click on the Trial button to start 60-day trial.";
        private UCTrail()
        {
            InitializeComponent();
            InitText();
        }

        public UCTrail(IDialog dialog)
            : this()
        {
            Dialog = dialog;
            Dialog.DisplayTitle = TXT_ACTIVATION_WIZARD;
            Dialog.SetContent(this);
            // Shows the plain message until InitUI replaces it with the user name and days left.
            rtxtUser.Text = TXT_ACTIVATE_BY_BUILTIN_LICENSE_KEY;
        }

        void InitText()
        {
            TXT_ACTIVATION_WIZARD = ResService.GetString("TXT_ACTIVATION_WIZARD");
            TXT_ACTIVATE_BY_BUILTIN_LICENSE_KEY = ResService.GetString("TXT_ACTIVATE_BY_BUILTIN_LICENSE_KEY");
            TXT_TRIAL_VERSION = ResService.GetString("TXT_TRIAL_VERSION");
            TXT_DAYS_LEFT = ResService.GetString("TXT_DAYS_LEFT");
            TXT_CLICK_ACTIVATE_TO_START = ResService.GetString("TXT_CLICK_ACTIVATE_TO_START");
            TXT_CLICK_TRIAL_TO_START = ResService.GetString("TXT_CLICK_TRIAL_TO_START");
        }

        /// <summary>
        /// Must be assigned before InitUI, which reads it once.
        /// </summary>
        public int TrialDays = 0;
        public int AppsCount = 10;
        public void InitUI()
        {
            rtxtUser.Text = string.Format("{0}\n\n{1}\n{2}.", TXT_ACTIVATE_BY_BUILTIN_LICENSE_KEY,
                Environment.UserName, string.Format("{0}: {1}{2}.", TXT_TRIAL_VERSION, TrialDays, TXT_DAYS_LEFT));
            
        }

        /// <summary>
        /// Raised only by the Cancel button, before the dialog closes.
        /// </summary>
        public event Action WriteTrial;
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string appPath = System.AppDomain.CurrentDomain.BaseDirectory;
                if (appPath.LastIndexOf(@"\") != (appPath.Length - 1))
                    appPath += @"\";
                string lang = SettingService.Get("General", "Language", "English");
                // Exceptions from launching are ignored, so OK closes the dialog without raising
                // WriteTrial.
                Process.Start(new ProcessStartInfo() { FileName = appPath + @"Update\" + "activation.exe", Arguments = lang + " QCamera" });
            }
            catch { }//cancel "X"
            Dialog.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (WriteTrial != null)
            {
                WriteTrial();
            }
            Dialog.Close();
        }
    }
}
