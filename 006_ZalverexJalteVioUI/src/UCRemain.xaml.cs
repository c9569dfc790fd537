/*
 * Runs the body of the trial reminder dialog. Construction loads localised strings through
 * ResService, then titles the dialog and labels its buttons. InitUI, called after RemainDays is
 * set, writes the user name, the days left and the prompt. Activate tries to start the activation
 * program and Cancel does not. Both then report through WriteRemain whether to remind again, and
 * close the dialog.
 */
using Zalverex.JalteVio.Common;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Interaction logic for UCRemain.xaml: the reminder shown when the trial has 5 days or fewer
    /// left.
    /// </summary>
    public partial class UCRemain : UserControl
    {
        IDialog Dialog;

        /// <summary>
        /// English defaults, which InitText replaces with ResService's strings during construction.
        /// </summary>
        string TXT_ACTIVATION_WIZARD = "Activation Wizard";
        string TXT_TRIAL_VERSION = "Trial version";
        string TXT_DAYS_LEFT = "day(s) left";
        string TXT_CLICK_ACTIVATE_TO_START = "Click on the Activate button to start.";
        string TXT_ACTIVATE = "Activate";
        string TXT_CANCEL = "Cancel";
        private UCRemain()
        {
            InitializeComponent();
            InitText();
        }

        public UCRemain(IDialog dialog)
            : this()
        {
            Dialog = dialog;
            Dialog.DisplayTitle = TXT_ACTIVATION_WIZARD;
            Dialog.SetContent(this);
            btnOK.Content = TXT_ACTIVATE;
            btnCancel.Content = TXT_CANCEL;
        }

        void InitText()
        {
            TXT_ACTIVATION_WIZARD = ResService.GetString("TXT_ACTIVATION_WIZARD");
            TXT_TRIAL_VERSION = ResService.GetString("TXT_TRIAL_VERSION");
            TXT_DAYS_LEFT = ResService.GetString("TXT_DAYS_LEFT");
            TXT_CLICK_ACTIVATE_TO_START = ResService.GetString("TXT_CLICK_ACTIVATE_TO_START");
            TXT_ACTIVATE = ResService.GetString("TXT_ACTIVATE");
            TXT_CANCEL = ResService.GetString("TXT_CANCEL");
        }

        public int RemainDays = 0;
        public void InitUI()
        {
            // With RemainDays 3 and the default strings, the middle line reads "Trial version:
            // 3day(s) left.", placed between the user name and a blank line before the prompt.
            rtxtUser.Text = string.Format("{0}\n{1}\n\n{2}", Environment.UserName,
                string.Format("{0}: {1}{2}.", TXT_TRIAL_VERSION, RemainDays, TXT_DAYS_LEFT), TXT_CLICK_ACTIVATE_TO_START);
        }

        /// <summary>
        /// Raised when the reminder closes by a button, with whether it shall come again.
        /// </summary>
        public event Action<bool> WriteRemain;
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Any failure to start the program is swallowed, so the reminder still closes.
            try
            {
                string appPath = System.AppDomain.CurrentDomain.BaseDirectory;
                // Adds a trailing backslash when it is missing, so the Update folder joins onto
                // the base directory.
                if (appPath.LastIndexOf(@"\") != (appPath.Length - 1))
                    appPath += @"\";
                string lang = SettingService.Get("General", "Language", "English");
                // activation.exe receives the language setting, English by default, followed by
                // QCamera.
                Process.Start(new ProcessStartInfo() { FileName = appPath + @"Update\" + "activation.exe", Arguments = lang + " QCamera" });
            }
            catch { }//cancel "X"
            CloseRemain();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseRemain();
        }

        void CloseRemain()
        {
            if (WriteRemain != null)
            {
                // A ticked box sends false, and an unticked or undetermined one sends true. The
                // event fires before the dialog closes.
                WriteRemain(chkNoRemind.IsChecked != true);
            }
            Dialog.Close();
        }
    }
}
