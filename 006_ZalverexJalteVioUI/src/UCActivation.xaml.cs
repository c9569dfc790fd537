/*
 * Activation wizard panel that rechecks the license through ActivationHelper.CheckLicense and
 * fills its text and button captions by license type and days left, or switches to a failure
 * layout. The Activate button launches the external activation program in the Update folder,
 * passing the language setting and a fixed product argument. The second button raises OnWriteTrial
 * when it shows the Trial caption and otherwise just closes. AppPath must be set, ending in a
 * separator, before InitUI runs, because the license folder and program path are built from it.
 * Captions start as English defaults and are replaced from ResService in the constructor.
 */
using Zalverex.JalteVio.Common;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Interaction logic for UCActivation.xaml
    /// </summary>
    public partial class UCActivation : UserControl
    {
        public delegate void WriteTrialEventHandler();
        /// <summary>
        /// Raised by the second button only while it carries the Trial caption.
        /// </summary>
        public event WriteTrialEventHandler OnWriteTrial;
        /// <summary>
        /// Left empty, it makes both paths relative to the current directory.
        /// </summary>
        public string AppPath = "";
        IDialog Dialog;

        string TXT_ACTIVATION_WIZARD = "Activation Wizard";
        string TXT_ACTIVATE_BY_BUILTIN_LICENSE_KEY = "This software comes with a built-in license key. Please click the \"Activate\" button to activate the software.";
        string TXT_TRIAL_VERSION = "Trial version";
        string TXT_DAYS_LEFT = "day(s) left";
        string TXT_MAX_MOBILE_APPS = "Maximum allowed mobile apps is";
        string TXT_CLICK_ACTIVATE_TO_START = "Click on the Activate button to start.";
        string TXT_CLICK_TRIAL_TO_START = "Click on the Trial button to start 60-day trial.";
        string TXT_ACTIVATE = "Activate";
        string TXT_TRIAL = "Trial";
        string TXT_CLICK_REACTIVATE_TO_START = "Click on the Activate button to start over.";
        string TXT_OFFICIAL_VERSION = "Official Version";
        string TXT_CANCEL = "Cancel";
        string TXT_ACTIVATION_FAILURE = "Activation failure.";

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
        private UCActivation()
        {
            InitializeComponent();
            InitText();
        }
        /// <summary>
        /// Chains to the private constructor so the localized title exists before it is shown, then
        /// registers the control as the dialog's content.
        /// </summary>
        public UCActivation(IDialog dialog)
            : this()
        {
            Dialog = dialog;
            Dialog.DisplayTitle = TXT_ACTIVATION_WIZARD;
            Dialog.SetContent(this);
        }

        void InitText()
        {
            TXT_ACTIVATION_WIZARD = ResService.GetString("TXT_ACTIVATION_WIZARD");
            TXT_ACTIVATE_BY_BUILTIN_LICENSE_KEY = ResService.GetString("TXT_ACTIVATE_BY_BUILTIN_LICENSE_KEY");
            TXT_TRIAL_VERSION = ResService.GetString("TXT_TRIAL_VERSION");
            TXT_DAYS_LEFT = ResService.GetString("TXT_DAYS_LEFT");
            TXT_MAX_MOBILE_APPS = ResService.GetString("TXT_MAX_MOBILE_APPS");
            TXT_CLICK_ACTIVATE_TO_START = ResService.GetString("TXT_CLICK_ACTIVATE_TO_START");
            TXT_CLICK_TRIAL_TO_START = ResService.GetString("TXT_CLICK_TRIAL_TO_START");
            TXT_ACTIVATE = ResService.GetString("TXT_ACTIVATE");
            TXT_TRIAL = ResService.GetString("TXT_TRIAL");
            TXT_CLICK_REACTIVATE_TO_START = ResService.GetString("TXT_CLICK_REACTIVATE_TO_START");
            TXT_OFFICIAL_VERSION = ResService.GetString("TXT_OFFICIAL_VERSION");
            TXT_CANCEL = ResService.GetString("TXT_CANCEL");
            TXT_ACTIVATION_FAILURE = ResService.GetString("TXT_ACTIVATION_FAILURE");
           
        }

        public void InitUI()
        {
            // Used only in the displayed text.
            string str = string.Format("{0}", Environment.UserName);
            int leftDays = 0;
            string licFileDir = AppPath + @"Update\";
            LicenseData ld = null;
            if (ActivationHelper.CheckLicense(licFileDir, ref ld, ref leftDays))
            {
                // Evaluation licenses offer Activate and Trial only for 0–60 days left; negative
                // days or more than 60 show the failure layout. LicType values other than 0 and 1
                // leave the UI untouched.
                int flag = ld.LicType;
                switch (flag)
                {
                    case 0: //evaluate version
                        if (leftDays < 0)
                        {
                            ShowActivationFailureUI();
                        }
                        else if (leftDays <= 60)
                        {
                            // The serial follows the user name with no separator.
                            rtxtUser.Text = string.Format("{0}\n\n{1}{2}\n{3}.", TXT_ACTIVATE_BY_BUILTIN_LICENSE_KEY, str,
                                ld.SerialNum, string.Format("{0}: {1}{2}", TXT_TRIAL_VERSION, leftDays, TXT_DAYS_LEFT));
                            tblNoteContent.Text = string.Format("1.{0}\n2.{1}", TXT_CLICK_ACTIVATE_TO_START, TXT_CLICK_TRIAL_TO_START);

                            btnOK.Content = TXT_ACTIVATE;
                            btnCancel.Content = TXT_TRIAL;
                        }
                        else
                        {
                            ShowActivationFailureUI();

                        }
                        break;
                    case 1://official version
                        if (leftDays < 0)
                        {
                            ShowActivationFailureUI();
                        }
                        else
                        {
                            if (!ActivationHelper.CheckMacAddr(ld.ComputerCode))
                            {
                                ShowActivationFailureUI();
                                break;
                            }
                            tblNoteContent.Text = string.Format("1.{0}\n", TXT_CLICK_REACTIVATE_TO_START);

                            // Groups the serial as four blocks of four, which needs at least 16
                            // characters or Substring throws.
                            string serialnum = string.Format("{0}-{1}-{2}-{3}\n", ld.SerialNum.Substring(0, 4), ld.SerialNum.Substring(4, 4),
                                ld.SerialNum.Substring(8, 4), ld.SerialNum.Substring(12, 4));
                            rtxtUser.Text = string.Format("{0}\n{1}{2}.", str, serialnum,
                                string.Format("{0}: {1}{2}", TXT_OFFICIAL_VERSION, leftDays, TXT_DAYS_LEFT));
                            btnOK.Content = TXT_ACTIVATE;
                            btnCancel.Content = TXT_CANCEL;
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                ShowActivationFailureUI();
            }
        }

       
        /// <summary>
        /// Swaps the user text for the error and support blocks. It resets the second button to
        /// Cancel so clicking it cannot raise OnWriteTrial.
        /// </summary>
        void ShowActivationFailureUI()
        {
            rtxtUser.Visibility = Visibility.Collapsed;
            tblError.Visibility = Visibility.Visible;
            tblSupport.Visibility = Visibility.Visible;
            tblError.Text = TXT_ACTIVATION_FAILURE;

            tblNoteContent.Text = string.Format("1.{0}\n", TXT_CLICK_ACTIVATE_TO_START);
            btnOK.Content = TXT_ACTIVATE;
            btnCancel.Content = TXT_CANCEL;
        }


        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string lang = SettingService.Get("General", "Language", "English");
                // The process handle is read right after start and passed to SetForegroundWindow.
                // Exceptions from starting the program are ignored, so the dialog always closes.
                IntPtr hwnd = Process.Start(new ProcessStartInfo() { FileName = AppPath + @"Update\" + "activation.exe", Arguments = lang + " QCamera" }).MainWindowHandle;
                UCActivation.SetForegroundWindow(hwnd);
            }
            catch { }//cancel "X"
            Dialog.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Content is an object, so == compares references. It matches because InitUI assigned
            // this same TXT_TRIAL instance.
            if (btnCancel.Content == TXT_TRIAL)
            {
                if (OnWriteTrial != null)
                {
                    OnWriteTrial();
                }
            }
            Dialog.Close();
        }




    }
}
