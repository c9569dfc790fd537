/*
 * Login form: the user types a name and password, and the button starts a background YouTube
 * ClientLogin query that closes the dialog when it finishes. When the dialog reports BeforeClosed,
 * LoginClosed receives the text box contents at that moment and the token, which is null unless a
 * query succeeded. The status label is hidden until an attempt starts.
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
    /// Interaction logic for UCLoginAuthorize.xaml
    /// </summary>
    public partial class UCLoginAuthorize : UserControl
    {
        IDialog dialog;
        string name;
        string password;
        string token;
        BackgroundWorker bgWorker;


        public event Action<string, string, string> LoginClosed;

        public UCLoginAuthorize()
        {
            InitializeComponent();
            // Labels come from ResService, so the form shows the loaded language resources.
            InitText();
        }

        void InitText()
        {
            lblUsername.Content = ResService.GetString("USERNAME");
            lblPassword.Content = ResService.GetString("PASSWORD");
            btnOK.Content = ResService.GetString("LOGIN");
        }

        public UCLoginAuthorize(QDialog dialog)
            : this()
        {
            this.dialog = dialog;
            this.dialog.DisplayTitle = ResService.GetString("LOGIN");
            this.dialog.SetContent(this);
            this.dialog.BeforeClosed += new Action(dialog_BeforeClosed);

            lblMessage.Visibility = System.Windows.Visibility.Collapsed;
        }

        void dialog_BeforeClosed()
        {
            // Reads the boxes again at close time rather than the fields captured on click, so
            // edits made after clicking are what is reported.
            if (LoginClosed != null)
                LoginClosed(txtName.Text, passwordBox.Password, token);
        }

        void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                lblMessage.Visibility = System.Windows.Visibility.Visible;
                // Shown on the UI thread through Invoke, because this handler runs on the worker
                // thread.
                lblMessage.Content = ResService.GetString("PLEASE_WAITING");
            }));

            authenticate();
        }

        void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                lblMessage.Visibility = System.Windows.Visibility.Collapsed;
                lblMessage.Content = "";
                dialog.Close();
            }));
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Copies the inputs into fields before starting, because the worker thread cannot read
            // WPF controls.
            name = txtName.Text;
            password = passwordBox.Password;

            // A new worker is created on each click, and each one closes the dialog when it
            // completes.
            bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);

            bgWorker.RunWorkerAsync();
        }

        public void authenticate()
        {
            YouTubeService service = new YouTubeService("QCamera");
            service.setUserCredentials(name, password);
            try
            {
                 // On failure the exception message is shown and token keeps its earlier value.
                 token= service.QueryClientLoginToken();
            }
            catch (Exception caughtException)
            {
                MessageBox.Show(caughtException.Message);
            }

        }
    }
}
