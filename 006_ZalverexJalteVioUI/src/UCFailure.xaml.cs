/*
 * Failure panel shown by ActivationHelper.Activation for rejected, expired or mismatched licenses.
 * The constructor loads localized text, titles the dialog, installs itself as content and fills
 * the error and support lines. OK launches the external activation program from the Update folder
 * under the base directory, passing the language setting. Both buttons then close the dialog.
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
    /// Interaction logic for UCFailure.xaml
    /// </summary>
    public partial class UCFailure : UserControl
    {
        IDialog Dialog;

        string TXT_ACTIVATION_WIZARD = "Activation Wizard";
        string TXT_ACTIVATION_FAILURE = "Activation failure.";
        string TXT_SUPPORT_FOR_ANY_QUESTION = "For any questions, please contact Zalverex Support at 1-800-555-0100 or support@helpdesk.example to get an activation file.";

        private UCFailure()
        {
            InitializeComponent();
            InitText();
        }

        public UCFailure(IDialog dialog)
            : this()
        {

            Dialog = dialog;
            Dialog.DisplayTitle = TXT_ACTIVATION_WIZARD;
            Dialog.SetContent(this);
            tblError.Text = TXT_ACTIVATION_FAILURE;
            tblSupport.Text = TXT_SUPPORT_FOR_ANY_QUESTION;
        }

        void InitText()
        {
            TXT_ACTIVATION_WIZARD = ResService.GetString("TXT_ACTIVATION_WIZARD");
            TXT_ACTIVATION_FAILURE = ResService.GetString("TXT_ACTIVATION_FAILURE");
            TXT_SUPPORT_FOR_ANY_QUESTION = ResService.GetString("TXT_SUPPORT_FOR_ANY_QUESTION");
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The trailing backslash is added so "Update\" can be appended, as Activation
                // does.
                string appPath = System.AppDomain.CurrentDomain.BaseDirectory;
                if (appPath.LastIndexOf(@"\") != (appPath.Length - 1))
                    appPath += @"\";
                string lang = SettingService.Get("General", "Language", "English");
                // Any exception from starting the program is ignored, so the dialog still closes.
                Process.Start(new ProcessStartInfo() { FileName = appPath + @"Update\" + "activation.exe", Arguments = lang + " QCamera" });
            }
            catch { }//cancel "X"
            Dialog.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Dialog.Close();
        }
    }
}
