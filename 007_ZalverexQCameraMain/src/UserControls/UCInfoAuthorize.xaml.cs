/*
 * Authenticates a stored name and password against YouTube in the background as soon as it is
 * built, showing a status label meanwhile, and then closes its dialog. When the dialog reports
 * BeforeClosed, LoginClosed receives the name, the password and the token, which stays null unless
 * the query succeeded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Zalverex.JalteVio.UI;
using MessageBox = System.Windows.MessageBox;
using Zalverex.JalteVio.Common;

using Google.GData.Client;
using Google.GData.YouTube;

using System.Text;
using System.Security.Cryptography;

namespace Zalverex.QCamera.Main.UserControls
{
    /// <summary>
    /// UCInfoAuthorize.xaml 的交互逻辑
    /// </summary>
    public partial class UCInfoAuthorize : UserControl
    {
        IDialog dialog;
        string name;
        string password;
        string token;

        BackgroundWorker bgWorker;

        public event Action<string, string, string> LoginClosed;

        public UCInfoAuthorize()
        {
            InitializeComponent();
        }

        public UCInfoAuthorize(QDialog dialog, string name, string password)
            : this()
        {
            this.dialog = dialog;
            this.dialog.DisplayTitle = ResService.GetString("AUTHENTICATING");
            this.dialog.SetContent(this);
            this.dialog.BeforeClosed += new Action(dialog_BeforeClosed);

            this.name = name;
            this.password = password;

            bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);

            // Work starts from the constructor, after the dialog already holds this control as
            // content.
            bgWorker.RunWorkerAsync();
        }

        private void dialog_BeforeClosed()
        {
            if (LoginClosed != null)
                LoginClosed(name, password, token);
        }

        void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a worker thread, so label changes go through the Dispatcher; Invoke
            // waits until the UI thread has applied them.
            this.Dispatcher.Invoke(new Action(() =>
            {
                lblMessage.Visibility = System.Windows.Visibility.Visible;
                lblMessage.Content = ResService.GetString("AUTHENTICATING") + "...";
            }));

            authenticate();
        }

        void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Completion closes the dialog whether or not a token was obtained.
            this.Dispatcher.Invoke(new Action(() =>
            {
                lblMessage.Visibility = System.Windows.Visibility.Collapsed;
                lblMessage.Content = "";
                dialog.Close();
            }));
        }

        public void authenticate()
        {
            YouTubeService service = new YouTubeService("QCamera");
            service.setUserCredentials(name, password);
            try
            {
                // A failed query shows its message and leaves token as it was.
                token = service.QueryClientLoginToken();
            }
            catch (Exception caughtException)
            {
                MessageBox.Show(caughtException.Message);
            }

        }
    }
}
