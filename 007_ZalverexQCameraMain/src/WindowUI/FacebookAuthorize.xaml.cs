/*
 * Window that runs the Facebook OAuth token login in an embedded WinForms browser and passes the
 * resulting access token to listeners. On load it builds the dialog URL from app settings and
 * navigates to it. Each navigation is inspected, and once the URL fragment carries an access_token
 * the token is parsed out and the window closes. Closing raises LoginResult on every path, with a
 * null token if the window closes before a token arrives.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Input;
using Zalverex.JalteVio.Common;
using System.Configuration;

namespace Zalverex.QCamera.Main.WindowUI
{
    /// <summary>
    /// FacebookAuthorize.xaml 的交互逻辑
    /// </summary>
    public partial class FacebookAuthorize : Window
    {
        public event EventHandler<LoginEventArgs> LoginResult;
        /// <summary>
        /// These read app settings; a missing key gives null, which string.Format writes into the
        /// URL as empty text.
        /// </summary>
        public string ApplicationId
        {
            get
            {
                return ConfigurationManager.AppSettings["Facebook_ApplicationId"];
            }
        }

        public string ExtendedPermissions
        {
            get
            {
                return ConfigurationManager.AppSettings["Facebook_ExtendedPermissions"];
            }
        }

        public string AppSecret
        {
            get
            {
                return ConfigurationManager.AppSettings["Facebook_ApplicationSecret"];
            }
        }

        /// <summary>
        /// Stays null until a redirect fragment supplies a token.
        /// </summary>
        public string AccessToken
        {
            get;
            set;
        }

        public FacebookAuthorize()
        {
            InitializeComponent();
            InitText();
        }

        private void InitText()
        {
            lblTitle.Content = ResService.GetString("FACEBOOK_AUTHORIZE");
        }

        #region 画面请求事件

        private void outborder_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnClosed_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With response_type=token the token comes back in the redirect URL fragment rather
            // than in a query string, which is why wbAuthorize_Navigated reads the fragment.
            string authorizeUri = string.Format("https://www.facebook.com/dialog/oauth?client_id={0}&scope={1}&redirect_uri=http://www.facebook.com/connect/login_success.html&response_type=token", ApplicationId, ExtendedPermissions);
            wbAuthorize.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(wbAuthorize_Navigated);
            wbAuthorize.Navigate(authorizeUri);
        }

        /// <summary>
        /// Runs on every close, including the close button and the close after a successful login,
        /// so subscribers must treat a null FBAccessToken as a login that did not finish.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (LoginResult != null)
            {
                LoginResult(this, new LoginEventArgs(AccessToken));
            }
        }

        #endregion 画面请求事件

        private void wbAuthorize_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            try
            {
                System.Uri uri = e.Url;
                string authorizeStr = uri.Fragment;
                // Example: "#access_token=abc&expires_in=60" becomes
                // "?access_token=abc&expires_in=60" after only the first '#' is replaced, and
                // ParseQueryString then returns "abc".
                if (authorizeStr.Contains("access_token") && authorizeStr.Contains("#"))
                {
                    var regex = new Regex("#");
                    authorizeStr = regex.Replace(authorizeStr, "?", 1);
                    AccessToken = HttpUtility.ParseQueryString(authorizeStr).Get("access_token");
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Parsing errors are shown to the user and the window stays open.
                MessageBox.Show(ex.Message);
            }
        }
    }

    /// <summary>
    /// Carries the token captured by FacebookAuthorize; it cannot be changed after construction.
    /// </summary>
    public class LoginEventArgs : EventArgs
    {
        public string FBAccessToken
        {
            get;
            private set;
        }
        public LoginEventArgs(string token)
        {
            FBAccessToken = token;
        }
    }
}
