/*
 * Uploads one file to Facebook and/or YouTube from inside a host dialog. The constructor takes the
 * file path, fills the default title from the file name and loads the stored YouTube credentials.
 * Ticking a site's checkbox checks that site's stored credentials and opens a login window if they
 * fail; the upload button is enabled while either box is checked. Clicking upload reads the title
 * and description and works out the MIME type from the file extension. Facebook is posted through
 * the client's async call and event callbacks, and YouTube runs on a BackgroundWorker. flag_fb and
 * flag_yb are false while an upload is pending; the completion handlers set them back to true,
 * which decides when the button re-enables and whether Cancel asks for confirmation.
 */
using Facebook;
using Google.GData.Client;
using Google.GData.YouTube;
using Google.GData.Extensions.MediaRss;
using Google.YouTube;
using Zalverex.JalteVio.UI;
using Zalverex.JalteVio.Common;
using Zalverex.QCamera.Main.WindowUI;
using Zalverex.QCamera.Main.UserControls;
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Windows;
using System.Security.Cryptography;
using System.Configuration;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using Zalverex.JalteVio.Controls;


namespace Zalverex.QCamera.Main
{
    public partial class UCPublish : UserControl
    {
        /// <summary>
        /// Host dialog whose title and content this control sets; closing it is how Cancel ends the
        /// publish.
        /// </summary>
        private QDialog dialog;
        /// <summary>
        /// Built by InitialYoutube from the current credentials; UploadVideoToYoutube calls
        /// yourequest, so YouTube must be initialised before an upload starts.
        /// </summary>
        private YouTubeRequestSettings yousettings;
        private YouTubeRequest yourequest;
        /// <summary>
        /// Loaded from per-user settings in the constructor and replaced by whatever the YouTube
        /// login window returns.
        /// </summary>
        private string username = "";
        private string password = "";
        /// <summary>
        /// fileMime and fileType are rewritten by GetFileMime on every upload click, before either
        /// upload reads them.
        /// </summary>
        private string fileMime;
        private FileType fileType;
        /// <summary>
        /// Starts as the file name without extension; SetFiled overwrites it only when the title
        /// box is not blank.
        /// </summary>
        private string title;
        private string fileName;
        private string description;
        private string filePath;
        private BackgroundWorker bgWorkerFacebook;
        private BackgroundWorker bgWorkerYoutube;
        /// <summary>
        /// Written by the upload methods; for Facebook it only records that the post was started.
        /// </summary>
        private bool result_fb;
        private bool result_yb;
        /// <summary>
        /// True means no upload to that site is pending; both start true so Cancel closes at once
        /// before any upload.
        /// </summary>
        private bool flag_fb = true;
        private bool flag_yb = true;
        /// <summary>
        /// Shared by the completion handlers, which run on the UI thread through the Dispatcher.
        /// </summary>
        private string result_message = string.Empty;

        public UCPublish()
        {
            InitializeComponent();
            InitText();
        }

        private void InitText()
        {
            gbxPublish.Header = ResService.GetString("PUBLISH_SETTING");
            lblTitle.Content = ResService.GetString("TITLE_2");
            lblDescription.Content = ResService.GetString("DESCRIPTION");
            btnSave.Content = ResService.GetString("UPLOAD");
            btnCancel.Content = ResService.GetString("CANCLE");
        }

        /// <summary>
        /// Example: path "C:\clips\beach.mov" gives the title box, title and fileName the value
        /// "beach". The upload button stays disabled until a site checkbox is ticked.
        /// </summary>
        public UCPublish(QDialog dialog, string path)
            : this()
        {
            this.dialog = dialog;
            this.dialog.DisplayTitle = ResService.GetString("PUBLISH");
            this.dialog.SetContent(this);
            this.filePath = path;
            FileInfo info = new FileInfo(path);
            this.txtTitle.Text = this.title = this.fileName = Path.GetFileNameWithoutExtension(info.Name);
            this.SetUploadSite(path);
            // Settings are stored under a section named "Config-" plus the Windows user name, so
            // each local user keeps their own credentials; the password is read through the
            // protected getter.
            this.username = SettingService.Get("Config-" + Environment.UserName, "YouTubeUserName", string.Empty);
            this.password = SettingService.GetProtected("Config-" + Environment.UserName, "YouTubePassWord", string.Empty);
            this.btnSave.IsEnabled = false;
        }

        /// <summary>
        /// SetFiled and GetFileMime must run first, because UploadToFacebook and
        /// UploadVideoToYoutube read title, description, fileMime and fileType.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SetFiled();
            GetFileMime(filePath);
            lblMessage.Text = string.Empty;
            lblMessage2.Text = string.Empty;
            lblMessage.Visibility = Visibility.Collapsed;
            lblMessage2.Visibility = Visibility.Collapsed;
            // Disabled while uploads run; SetUploadButton re-enables it once both flags are true
            // again.
            btnSave.IsEnabled = false;

            if (chkFacebook.IsChecked == true)
            {
                // Marking Facebook as pending makes Cancel ask for confirmation until
                // fb_PostCompleted resets the flag.
                flag_fb = false;
                lblMessage.Visibility = Visibility.Visible;
                FacebookClient fbApp = new FacebookClient(FBAccessToken);
                fbApp.UploadProgressChanged += new EventHandler<FacebookUploadProgressChangedEventArgs>(fb_UploadProgressChanged);
                fbApp.PostCompleted += new EventHandler<FacebookApiEventArgs>(fb_PostCompleted);
                // UploadToFacebook only starts the post; the real outcome arrives later in
                // fb_PostCompleted through the handlers attached above.
                result_fb = UploadToFacebook(fbApp, filePath, FBAccessToken);
            }

            if (chkYoutube.IsChecked == true)
            {
                flag_yb = false;
                // A fresh worker is created on each click, so the handlers are attached exactly
                // once per upload.
                bgWorkerYoutube = new BackgroundWorker();
                bgWorkerYoutube.DoWork += new DoWorkEventHandler(bgWorkerYoutube_DoWork);
                bgWorkerYoutube.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorkerYoutube_RunWorkerCompleted);
                bgWorkerYoutube.RunWorkerAsync();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Both flags true means nothing is uploading, so the dialog closes without asking.
            if (flag_fb && flag_yb)
            {
                dialog.Close();
            }
            else
            {
                if (Zalverex.JalteVio.UI.MessageBox.Show(ResService.GetString("FILE_IS_UPLOADING"), ResService.GetString("QCAMERA"), MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    dialog.Close();
                }
            }
        }

        /// <summary>
        /// Attachments hide the YouTube option, while Image, Media and News show it; any other
        /// resource type leaves the visibility as declared in the markup.
        /// </summary>
        private void SetUploadSite(string filePath)
        {
            ResourceType type = FileUtility.GetResourceType(filePath);
            if (type == ResourceType.Attachments)
            {
                chkYoutube.Visibility = Visibility.Collapsed;
            }
            if (type == ResourceType.Image || type == ResourceType.Media || type == ResourceType.News)
            {
                chkYoutube.Visibility = Visibility.Visible;
            }
        }

        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Set from the stored setting when the Facebook box is ticked, or from the login window's
        /// result.
        /// </summary>
        public string FBAccessToken
        {
            get;
            set;
        }
  
        private void chkDradaren_Click(object sender, RoutedEventArgs e)
        {
        }

        // Facebook.
        private void chkFacebook_Click(object sender, RoutedEventArgs e)
        {
            if (this.chkFacebook.IsChecked == true)
            {
                // If the stored token fails validation, a modal login window opens. Its
                // LoginResult handler runs before ShowDialog returns and may untick the box, so
                // the button check below sees the final state.
                FBAccessToken = SettingService.Get("Config-" + Environment.UserName, "FacebookToken", string.Empty);
                if (!ValidateFBToken(FBAccessToken))
                {
                    // login to facbook.
                    var flogin = new FacebookAuthorize();
                    flogin.LoginResult += new EventHandler<LoginEventArgs>(facebookAuthorize_LoginResult);
                    flogin.Owner = Window.GetWindow(this);
                    flogin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    flogin.ShowDialog();
                }
            }

            if (chkFacebook.IsChecked == true || chkYoutube.IsChecked == true)
            {
                btnSave.IsEnabled = true;
            }
            else
            {
                btnSave.IsEnabled = false;
            }
        }

        protected void facebookAuthorize_LoginResult(object sender, LoginEventArgs e)
        {
            // An empty or null token means the login did not succeed, so the Facebook box is
            // unticked.
            if (e.FBAccessToken == null || e.FBAccessToken == string.Empty)
            {
                chkFacebook.IsChecked = false;
                return;
            }
            else
            {
                FBAccessToken = e.FBAccessToken;
                chkFacebook.IsChecked = true;
            }
        }

        // Youtube.
        private void chkYoutube_Click(object sender, RoutedEventArgs e)
        {
            if (this.chkYoutube.IsChecked == true)
            {
                // Stored credentials are tried first. If they fail, the login dialog reports back
                // through log_LoginClosed, which sets the checkbox state before the button check
                // below runs.
                if (AuthenticateYoutube(username, password))
                {
                    InitialYoutube();
                }
                else
                {
                    QDialog dialog = new QDialog();
                    UCLoginAuthorize log = new UCLoginAuthorize(dialog);
                    log.LoginClosed += new System.Action<string, string, string>(log_LoginClosed);
                    dialog.Owner = Window.GetWindow(this);
                    dialog.ShowDialog();
                    dialog.ShowInTaskbar = false;
                }
            }

            if (chkFacebook.IsChecked == true || chkYoutube.IsChecked == true)
            {
                btnSave.IsEnabled = true;
            }
            else
            {
                btnSave.IsEnabled = false;
            }
        }

        private void log_LoginClosed(string name, string pwd, string token)
        {
            // An empty token from the login dialog means the login failed or was closed, so
            // YouTube is unticked and the old credentials stay.
            if (token == null || token.Equals(string.Empty))
            {
                chkYoutube.IsChecked = false;
                return;
            }

            username = name;
            password = pwd;

            // InitialYoutube runs here because the new credentials must be built into yourequest
            // before an upload.
            InitialYoutube();

            chkYoutube.IsChecked = true;
        }
        
        /// <summary>
        /// Returns true only if a ClientLogin token can be obtained with these credentials. Any
        /// exception, such as bad credentials or a network error, yields false, which makes
        /// chkYoutube_Click show the login dialog.
        /// </summary>
        public bool AuthenticateYoutube(string username, string pwd)
        {
            YouTubeService ytService = new YouTubeService("QCamera");
            ytService.setUserCredentials(username, pwd);
            try
            {
                ytService.QueryClientLoginToken();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool InitialYoutube()
        {
            try
            {
                // The developer key is read from the application config; a missing key or any
                // failure shows the exception message and returns false.
                this.yousettings = new YouTubeRequestSettings("QCamera", ConfigurationManager.AppSettings["Youtube_Devkey"], username, password);
                // Timeout is in milliseconds: 3600000 ms is one hour, which leaves room for long
                // video uploads.
                this.yousettings.Timeout = 3600000;
                this.yourequest = new YouTubeRequest(this.yousettings);
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }

        private void GetFileMime(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            // The extension is upper-cased so ".jpg" and ".JPG" match the same case. Example:
            // "photo.Png" gives ".PNG", so image/png and Image.
            string tmpExtension = fi.Extension.ToUpper();
            string fileMime;
            switch (tmpExtension)
            {
                case ".JPG":
                case ".JPEG":
                    fileMime = "image/jpeg";
                    fileType = FileType.Image;
                    break;
                case ".PNG":
                    fileType = FileType.Image;
                    fileMime = "image/png";
                    break;
                case ".GIF":
                    fileType = FileType.Image;
                    fileMime = "image/gif";
                    break;
                case ".FLV":
                    fileMime = "video/x-flv";
                    fileType = FileType.Video;
                    break;
                case ".AVI":
                    fileMime = "video/avi";
                    fileType = FileType.Video;
                    break;
                case ".3GP":
                    fileMime = "video/3gpp";
                    fileType = FileType.Video;
                    break;
                case ".MOV":
                    fileMime = "video/quicktime";
                    fileType = FileType.Video;
                    break;
                // Any extension not listed, including a file with no extension, is treated as a
                // QuickTime video.
                default:
                    fileMime = "video/quicktime";
                    fileType = FileType.Video;
                    break;
            }
            this.fileMime = fileMime;
        }

        /// <summary>
        /// Reads the whole file into memory and posts it to the photos endpoint for images or the
        /// videos endpoint for videos. Images get only a name, while videos also get the
        /// description. The returned task is not awaited, so true means the request was started;
        /// only synchronous failures, such as a read error, reach the catch.
        /// </summary>
        private bool UploadToFacebook(FacebookClient fbApp, string ImagePath, string token)
        {
            bool isUpload = false;
            try
            {
                if (fileType == FileType.Image)
                {
                    FacebookMediaObject mediaObj = new FacebookMediaObject();
                    mediaObj.ContentType = fileMime;
                    mediaObj.FileName = ImagePath;
                    byte[] data = File.ReadAllBytes(ImagePath);
                    mediaObj.SetValue(data);
                    var parameters = new Dictionary<string, object>();
                    // An empty title falls back to the file name.
                    parameters.Add("name", title != string.Empty ? title : fileName);
                    parameters.Add("no_story", "1");
                    parameters.Add("access_token", token);
                    parameters.Add("source", mediaObj);
                    fbApp.PostTaskAsync("me/photos", parameters);
                    isUpload = true;
                }
                else if (fileType == FileType.Video)
                {
                    FacebookMediaObject mediaObj = new FacebookMediaObject();
                    mediaObj.ContentType = fileMime;
                    mediaObj.FileName = ImagePath;
                    byte[] data = File.ReadAllBytes(ImagePath);
                    mediaObj.SetValue(data);
                    dynamic parameters = new System.Dynamic.ExpandoObject();
                    parameters.source = mediaObj;
                    parameters.name = title != string.Empty ? title : fileName;
                    parameters.description = description;
                    parameters.no_story = 1;
                    fbApp.PostTaskAsync("/me/videos", parameters);
                    isUpload = true;
                }
            }
            catch (Exception)
            {
                isUpload = false;
            }
            return isUpload;
        }

        /// <summary>
        /// Runs on the YouTube worker thread and blocks inside Upload until it finishes. The video
        /// is uploaded as private. It returns true only if no exception was thrown and the created
        /// video has a non-empty Id.
        /// </summary>
        public bool UploadVideoToYoutube()
        {
            bool retmsgAll = false;
            bool retmsgUplaod = false;
            try
            {
                Video newVideo = new Video();
                newVideo.Title = title != string.Empty ? title : fileName;
                newVideo.Tags.Add(new MediaCategory("Education", "http://gdata.youtube.com/schemas/2007/categories.cat"));
                newVideo.Keywords = "zalverex";
                newVideo.Description = description;
                newVideo.Private = true;
                newVideo.MediaSource = new MediaFileSource(filePath, fileMime);
                Video createdVideo = this.yourequest.Upload(newVideo);
                if (createdVideo.Id != null && createdVideo.Id != string.Empty)
                {
                    retmsgUplaod = true;
                }
                retmsgAll = true;
            }
            catch (Exception)
            {
                retmsgAll = false;
            }
            return retmsgUplaod && retmsgAll;
        }

        /// <summary>
        /// DoWork runs off the UI thread, so label changes go through the Dispatcher.
        /// </summary>
        private void bgWorkerFacebook_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lblMessage.Text = ResService.GetString("START_UPLOAD_TO_FACEBOOK");
            }));
            FacebookClient fbApp = new Facebook.FacebookClient(FBAccessToken);
            result_fb = UploadToFacebook(fbApp, filePath, FBAccessToken);
        }

        /// <summary>
        /// Shows success or failure from result_fb on the UI thread.
        /// </summary>
        private void bgWorkerFacebook_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result_fb)
                {
                    result_message = ResService.GetString("UPLOAD_TO_FACEBOOK_SUCCESSFULL");
                }
                else
                {
                    result_message = ResService.GetString("UPLOAD_TO_FACEBOOK_FAILED");
                }
                lblMessage.Text = result_message;
            }));
        }

        /// <summary>
        /// The label change is queued to the UI thread, while the blocking upload runs here on the
        /// worker thread.
        /// </summary>
        private void bgWorkerYoutube_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lblMessage2.Visibility = Visibility.Visible;
                lblMessage2.Text = "Youtube:" + ResService.GetString("UPLOADING");
            }));
            result_yb = UploadVideoToYoutube();
        }

        /// <summary>
        /// Sets flag_yb and then calls SetUploadButton on the UI thread. The button comes back only
        /// if the Facebook upload is not still pending.
        /// </summary>
        private void bgWorkerYoutube_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result_yb)
                    {
                        result_message = "Youtube:" + ResService.GetString("UPLOAD_SUCCESSFULL");
                    }
                    else
                    {
                        result_message = "Youtube:" + ResService.GetString("UPLOAD_FAILED");
                    }
                    lblMessage2.Text = result_message;
                    flag_yb = true;
                    this.SetUploadButton();
                }));
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
            }
        }

        /// <summary>
        /// An empty token returns false without a network call. Otherwise the token is valid only
        /// if a Graph API "me" request succeeds, and any exception, such as an expired token or no
        /// network, returns false.
        /// </summary>
        private bool ValidateFBToken(string fbToken)
        {
            try
            {
                if (fbToken == string.Empty)
                {
                    return false;
                }
                FacebookClient fb = new FacebookClient(fbToken);
                dynamic result = fb.Get("me");
                string username = result.name;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A blank title keeps the previous title, which is either the file name or an earlier
        /// entry. The description is always replaced, even with an empty string.
        /// </summary>
        private void SetFiled()
        {
            if (txtTitle.Text.Trim() != string.Empty)
            {
                this.title = txtTitle.Text.Trim();
            }
            this.description = txtDescription.Text.Trim();
        }

        /// <summary>
        /// Enables the button only when neither site has an upload pending.
        /// </summary>
        private void SetUploadButton()
        {
            if (flag_fb == true && flag_yb == true)
            {
                btnSave.IsEnabled = true;
            }
            else
            {
                btnSave.IsEnabled = false;
            }
        }

        /// <summary>
        /// Shows only a generic uploading message; the progress values in the event are not used.
        /// </summary>
        void fb_UploadProgressChanged(object sender, FacebookUploadProgressChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lblMessage.Text = "Facebook:" + ResService.GetString("UPLOADING");
            }));
        }

        /// <summary>
        /// Builds the label text from the error message or the success string, then on the UI
        /// thread marks Facebook as finished and updates the button. Exceptions raised while
        /// building the message are logged rather than thrown.
        /// </summary>
        void fb_PostCompleted(object sender, FacebookApiEventArgs e)
        {
            string mes = "Facebook:";
            try
            {
                if (e.Cancelled)
                {
                    mes += e.Error.Message;
                }
                else if (e.Error == null)
                {
                    mes += ResService.GetString("UPLOAD_SUCCESSFULL");
                }
                else
                {
                    mes += e.Error.Message;
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lblMessage.Text = mes;
                    flag_fb = true;
                    System.Threading.Thread.Sleep(1000);
                    this.SetUploadButton();
                }));
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
            }
        }
    }
}
