/*
 * Lets the user move a recorded temporary video file into a chosen folder under a new name, then
 * optionally open it with the shell and upload it to Facebook and/or YouTube. The control is
 * hosted in an IDialog. A Save click first calls SetFiled, which snapshots the text boxes and
 * calls SaveVideo to validate the name and move the file. GetFileMime then classifies the saved
 * file, and the checked uploads start: Facebook through FacebookClient.PostTaskAsync with event
 * handlers, YouTube on a BackgroundWorker. The flags flag_fb and flag_yb are shared by the upload
 * callbacks, Cancel and SetUploadButton; each is false while its upload runs. Credentials are read
 * per Windows user from SettingService or gathered through login dialogs when a checkbox is
 * ticked.
 */
using Facebook;
using Google.GData.Client;
using Google.GData.Extensions.MediaRss;
using Google.GData.YouTube;
using Google.YouTube;
using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.UI;
using Zalverex.QCamera.Main.Controls;
using Zalverex.QCamera.Main.UserControls;
using Zalverex.QCamera.Main.WindowUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Dynamic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using MessageBox = Zalverex.JalteVio.UI.MessageBox;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Interaction logic for SavePublishUserControl.xaml
    /// </summary>
    public partial class SavePublishUserControl : UserControl
    {
        /// <summary>
        /// Hosting dialog; it receives this control as content and is closed after saving, opening
        /// or cancelling.
        /// </summary>
        private IDialog diglog_;
        /// <summary>
        /// Set to true when Cancel deletes the temporary file and reset to false at the start of
        /// SaveVideo, so outside code can tell whether the recording was discarded.
        /// </summary>
        public bool IsDeleted = false;
        /// <summary>
        /// Once the move succeeds, further SaveVideo calls skip validation and return the earlier
        /// savedFilePath.
        /// </summary>
        bool isSaved = false;//Avoid saving over and over again
        /// <summary>
        /// Shared by ShowWaitingWindow, ShowWaitingWindowInThread and SaveVideo; a non-null value
        /// stops ThreadStartingPoint from creating a second window.
        /// </summary>
        private WaitingWindow waitingWindow;
        #region Youtube
        /// <summary>
        /// Created by InitialYoutube from the stored username and password; UploadVideoToYoutube
        /// depends on yourequest being built from these settings first.
        /// </summary>
        private YouTubeRequestSettings yousettings = null;
        private YouTubeRequest yourequest = null;
        #endregion
        /// <summary>
        /// Set by GetFileMime from the saved file's extension and read by both upload paths.
        /// </summary>
        private string fileMime;
        private FileType fileType;
        /// <summary>
        /// Snapshots of the text boxes taken by SetFiled before each save, so the uploads use the
        /// values the user saw when clicking.
        /// </summary>
        private string title;
        private string fileName;
        private string description;
        /// <summary>
        /// Saved path returned by SaveVideo through SetFiled; it is empty when validation failed or
        /// an exception occurred.
        /// </summary>
        private string filePath;
        private BackgroundWorker bgWorkerFacebook;
        private BackgroundWorker bgWorkerYoutube;
        /// <summary>
        /// Outcome flags read on the UI thread after an upload; result_fb only records that the
        /// post was started without throwing.
        /// </summary>
        private bool result_fb;
        private bool result_yb;

        /// <summary>
        /// Win32 ShellExecute, used with the "open" verb to launch the saved file in its associated
        /// application.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern IntPtr ShellExecute(
        IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd); //Open file.

        /// <summary>
        /// Window show states passed to ShellExecute as nShowCmd; the values match the Win32 SW_
        /// constants, and several names share a value (1, 3 and 11).
        /// </summary>
        public enum ShowCommands : int
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_NORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3,
            SW_MAXIMIZE = 3,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNA = 8,
            SW_RESTORE = 9,
            SW_SHOWDEFAULT = 10,
            SW_FORCEMINIMIZE = 11,
            SW_MAX = 11
        }
        
        private string videoFileName_ = string.Empty;

        /// <summary>
        /// The temp save video path
        /// </summary>
        private string tempVideoFile_ = string.Empty;

        /// <summary>
        /// The saved file path
        /// </summary>
        private string savedFilePath = string.Empty;

        /// <summary>
        /// Audio track passed to the conversion path in SaveVideo; it defaults to empty when the
        /// constructor gets no audio path.
        /// </summary>
        private string inputAudioFilePath = string.Empty;

        /// <summary>
        /// YouTube credentials; they are loaded in the constructor and replaced by log_LoginClosed
        /// after a successful login.
        /// </summary>
        private string username = "";
        private string password = "";

        /// <summary>
        /// True means no upload of that kind is running; the click handlers clear it and the
        /// completion callbacks set it again.
        /// </summary>
        private bool flag_fb = true;
        private bool flag_yb = true;

        private string result_message = string.Empty;

        /// <summary>
        /// Builds the XAML tree and fills the localized labels; the public constructor chains here,
        /// so the controls exist before it touches them.
        /// </summary>
        private SavePublishUserControl()
        {
            this.InitializeComponent();
            InitText();
        }

        /// <summary>
        /// Each label, group header and button caption comes from ResService by key, so the visible
        /// text follows the current resource language.
        /// </summary>
        private void InitText()
        { 
            this.lblFileName.Content = ResService.GetString("FILE_NAME");
            this.lblSavePath.Content = ResService.GetString("SAVE_PATH");

            this.gbxInformation.Header = ResService.GetString("INFORMATION");
            this.gbxPublish.Header = ResService.GetString("PUBLISH_SETTING");
            this.lblTitle.Content = ResService.GetString("TITLE_2");
            this.lblDescription.Content = ResService.GetString("DESCRIPTION");
            this.btnSave.Content = ResService.GetString("SAVE");
            this.btnSaveAndOpen.Content = ResService.GetString("SAVE_ANDE_OPEN");
            this.btnCancel.Content = ResService.GetString("CANCLE");
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SavePublishUserControl"/> class.
        /// </summary>
        /// <param name="dlg">The hosting dialog.</param>
        /// <param name="filepath">The file path.</param>
        /// <param name="audioPath">The audio file path.</param>
        public SavePublishUserControl(IDialog dlg, string filepath, string audioPath = ""):this()
        {
            this.diglog_ = dlg;
            this.diglog_.DisplayTitle = ResService.GetString("SAVE");
            this.diglog_.SetContent(this);
            // BeforeClosed lets the main window regain its topmost state when this dialog goes
            // away.
            this.diglog_.BeforeClosed += diglog__BeforeClosed;

            this.inputAudioFilePath = audioPath;

            this.btnOpenFile.Click += btnOpenFile_Click;

            // Must run after InitializeComponent, since it writes into txtSavePath, txtTitle and
            // txtFileName.
            this.InitDefaultSavePath(filepath);

            this.username = SettingService.Get("Config-" + Environment.UserName, "YouTubeUserName", string.Empty);
            this.password = SettingService.GetProtected("Config-" + Environment.UserName, "YouTubePassWord", string.Empty);
        }

        /// <summary>
        /// Handles the BeforeClosed event of the diglog_ control.
        /// </summary>
        private void diglog__BeforeClosed()
        {
            (Application.Current.MainWindow as MainWindow).SetTopMost();
        }


        /// <summary>
        /// Handles the Click event of the btnOpenFile control.
        /// </summary>
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            // Uses the WinForms folder picker because WPF has no built-in folder dialog; a
            // cancelled picker leaves the current save path unchanged.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = ResService.GetString("SELECT_A_FOLDER");
            if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
                this.txtSavePath.Text = dialog.SelectedPath;
        }

        /// <summary>
        /// Handles the Click event of the btnSave control.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // SetFiled has to come first, because it performs the save and sets filePath; an empty
            // result means validation failed and nothing else happens.
            SetFiled(); 
            string path = filePath;
            if (path != string.Empty)
            { 
                // Determines fileMime and fileType from the final file, which the Facebook and
                // YouTube uploads both need.
                GetFileMime(path); 
                this.lblMessage.Text = string.Empty;
                this.lblMessage2.Text = string.Empty;
                this.lblMessage.Visibility = Visibility.Collapsed;
                this.lblMessage2.Visibility = Visibility.Collapsed;
                if (this.chkFacebook.IsChecked.GetValueOrDefault())
                {
                    // Disabling both save buttons and clearing flag_fb marks the Facebook upload
                    // as in progress; fb_PostCompleted sets the flag again and SetUploadButton
                    // re-enables the buttons.
                    this.btnSave.IsEnabled = false;
                    this.btnSaveAndOpen.IsEnabled = false;
                    flag_fb = false; 
                    this.lblMessage.Visibility = Visibility.Visible;
                    FacebookClient fb = new FacebookClient(FBAccessToken);
                    fb.UploadProgressChanged += new EventHandler<FacebookUploadProgressChangedEventArgs>(fb_UploadProgressChanged); 
                    fb.PostCompleted +=new EventHandler<FacebookApiEventArgs>(fb_PostCompleted);
                    // The progress and completion handlers must be attached before the post
                    // starts. UploadToFacebook returns as soon as the asynchronous post has been
                    // started.
                    result_fb=UploadToFacebook(fb, this.filePath, FBAccessToken);//PostTaskAsync
                }
                if (this.chkYoutube.IsChecked.GetValueOrDefault())
                {
                    this.btnSave.IsEnabled = false;
                    this.btnSaveAndOpen.IsEnabled = false;
                    flag_yb = false;
                    // A new worker is created for each click, so the long blocking YouTube upload
                    // runs off the UI thread and reports back through RunWorkerCompleted.
                    bgWorkerYoutube = new BackgroundWorker();
                    bgWorkerYoutube.DoWork += new DoWorkEventHandler(bgWorkerYoutube_DoWork);
                    bgWorkerYoutube.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorkerYoutube_RunWorkerCompleted);
                    bgWorkerYoutube.RunWorkerAsync();
                }

                // The dialog closes immediately, while uploads started above may still be running.
                this.diglog_.Close();
            }
        }

        public bool ConvertAviFile { get; set; }
        /// <summary>
        /// Handles the Click event of the btnSaveAndOpen control.
        /// </summary>
        private void btnSaveAndOpen_Click(object sender, RoutedEventArgs e)
        {
            // Same sequence as btnSave_Click, except that the file is also opened and the dialog
            // is closed in finally, even after an error.
            SetFiled(true);
            string path = filePath;
            if (string.IsNullOrEmpty(path))
                return;
            try
            {
                GetFileMime(path);
                this.lblMessage.Text = string.Empty;
                this.lblMessage2.Text = string.Empty;
                this.lblMessage.Visibility = Visibility.Collapsed;
                this.lblMessage2.Visibility = Visibility.Collapsed;
                if (this.chkFacebook.IsChecked.GetValueOrDefault())
                {
                    this.btnSave.IsEnabled = false;
                    this.btnSaveAndOpen.IsEnabled = false;
                    flag_fb = false;
                    this.lblMessage.Visibility = Visibility.Visible;
                    FacebookClient fb = new FacebookClient(FBAccessToken);
                    fb.UploadProgressChanged += new EventHandler<FacebookUploadProgressChangedEventArgs>(fb_UploadProgressChanged); 
                    fb.PostCompleted += new EventHandler<FacebookApiEventArgs>(fb_PostCompleted);
                    result_fb = UploadToFacebook(fb, this.filePath, FBAccessToken);//PostTaskAsync
                }
                if (this.chkYoutube.IsChecked.GetValueOrDefault())
                {
                    this.btnSave.IsEnabled = false;
                    this.btnSaveAndOpen.IsEnabled = false;
                    flag_yb = false;
                    bgWorkerYoutube = new BackgroundWorker();
                    bgWorkerYoutube.DoWork += new DoWorkEventHandler(bgWorkerYoutube_DoWork);
                    bgWorkerYoutube.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorkerYoutube_RunWorkerCompleted);
                    bgWorkerYoutube.RunWorkerAsync();
                }

                // Opens the saved file in the application associated with its extension, in a
                // normal window, after any uploads have been started.
                ShellExecute(IntPtr.Zero, "open", path, "", "", ShowCommands.SW_SHOWNORMAL);
            }
            catch (Exception ex)
            {
                // Any exception from the mime lookup, the upload setup or the shell call is shown
                // as a warning rather than propagated.
                MessageBox.Show(ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                this.diglog_.Close();
            }
        }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Discards the recording when it is still at its temporary location; after a
            // successful save the file has been moved, so File.Exists is false and nothing is
            // deleted.
            try
            {
                if (File.Exists(tempVideoFile_))
                {
                    File.Delete(tempVideoFile_);
                    IsDeleted = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            } 
            finally
            {
                // If either upload flag is still false, an upload is running, and the dialog
                // closes only when the user answers Yes to the localized prompt.
                if (flag_fb && flag_yb)
                    this.diglog_.Close(); 
                else
                {
                    if (MessageBox.Show(ResService.GetString("FILE_IS_UPLOADING"), ResService.GetString("QCAMERA"), MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                        this.diglog_.Close(); 
                }
            } 
        }

        /// <summary>
        /// 校验文件名的合法性
        /// </summary>
        /// <param name="str"></param>
        private bool CheckFileName(string str)
        {
            // Returns true when the name is invalid. The name must begin with a word character and
            // continue with word characters or whitespace. For example, "clip 01" matches, so the
            // method returns false, while "my-clip" and ".clip" fail to match and return true.
            Regex re = new Regex(@"^\w[\w\s]*$");
            return !re.IsMatch(str);
        }

        /// <summary>
        /// Creates the waiting window once, owned by and centred on the main window. Later calls
        /// only re-show it if it is hidden.
        /// </summary>
        private void ShowWaitingWindow()
        {
            if (waitingWindow == null)
            {
                waitingWindow = new WaitingWindow();
                waitingWindow.Owner = Application.Current.MainWindow as MainWindow;
                waitingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                waitingWindow.Show();
            }

            if (!waitingWindow.IsVisible)
                waitingWindow.Show();
        }
        /// <summary>
        /// Hides rather than closes the window, so ShowWaitingWindow can show the same instance
        /// again.
        /// </summary>
        private void CloseWaitingWindow()
        {
            if (waitingWindow != null)
                waitingWindow.Hide();
        }

        /// <summary>
        /// Runs the waiting window on its own STA background thread, so it keeps painting while the
        /// calling thread is blocked. Being a background thread, it does not keep the process
        /// alive.
        /// </summary>
        private void ShowWaitingWindowInThread()
        {
                Thread t = new Thread(ThreadStartingPoint);
                t.SetApartmentState(ApartmentState.STA);
                t.IsBackground = true;
                t.Start();             
        }

        /// <summary>
        /// Dispatcher.Run starts a message loop for this thread; it blocks until that dispatcher
        /// shuts down and keeps the window responsive meanwhile.
        /// </summary>
        private void ThreadStartingPoint()
        {
            if (waitingWindow == null)
            {
                waitingWindow = new WaitingWindow();
                waitingWindow.Topmost = true;
                waitingWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                waitingWindow.Show();
                System.Windows.Threading.Dispatcher.Run();
            }
        }

        /// <summary>
        /// A window may only be closed on the thread that owns it. When called from another thread,
        /// Close is marshalled synchronously to the window's own dispatcher. A null window is
        /// ignored.
        /// </summary>
        private void CloseWindowSafe(Window w)
        {
            if (w == null) return;
            if (w.Dispatcher.CheckAccess())
            {
                w.Close();
                return;
            }
            w.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(w.Close));
        }

        /// <summary>
        /// Returns the saved path, or savedFilePath unchanged when validation fails, or "" on an
        /// exception. Once isSaved is true, it returns the earlier path without moving anything.
        /// </summary>
        private string SaveVideo(bool bOpen = false)
        {
            string path=string.Empty; 
            IsDeleted = false;
            try
            {
                if (!isSaved)//Avoid saving over and over again
                {
                    // An empty or whitespace-only name is rejected with a warning, and the
                    // still-empty savedFilePath tells the caller to stop.
                    if (string.IsNullOrWhiteSpace(this.txtFileName.Text.Trim()))
                    {
                        MessageBox.Show(ResService.GetString("PLEASE_INPUT_THE_FILE_NAME"), ResService.GetString("WARNING"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return savedFilePath;
                    }
                    if (CheckFileName(this.txtFileName.Text.Trim()))
                    {
                        MessageBox.Show(ResService.GetString("INVALID_FILE_NAME"), ResService.GetString("WARNING"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return savedFilePath;
                    }
                    // Waits while the temporary file is locked, at most twice for one second each:
                    // delT reaches 1, then 2, and the loop breaks. After that the move is
                    // attempted even if the file is still in use.
                    int delT = 0;
                    while (FileIsUsed(tempVideoFile_))
                    {
                        Thread.Sleep(1000);
                        delT++;
                        if (delT >= 2) break;
                    }
                    // Builds the target from folder, name and the temporary file's extension. For
                    // example, "C:\Videos" with "clip" and "rec.avi" gives "C:\Videos\clip.avi".
                    path = this.savedFilePath = this.txtSavePath.Text.Trim() + "\\" + this.txtFileName.Text.Trim() + Path.GetExtension(tempVideoFile_);
                    // If the target equals the temporary path, nothing is moved and isSaved stays
                    // false.
                    if (tempVideoFile_ != path)
                    {
                        ConvertAviFile = false;
                        if (!ConvertAviFile)
                        {
                            // File.Move throws if the target already exists; the exception is
                            // caught below and reported.
                            File.Move(tempVideoFile_, path);
                            this.diglog_.Close();
                        }
                        else
                        {
                            // The waiting window is shown on its own thread during the blocking
                            // conversion, then closed through its dispatcher. The field is cleared
                            // so a later call creates a new window.
                            ShowWaitingWindowInThread();
                            FfmpegHelper.ConvertAviFile(tempVideoFile_, inputAudioFilePath, path, bOpen, null);
                            CloseWindowSafe(waitingWindow);
                            waitingWindow = null;
                            this.diglog_.Close();
                        }
                        this.isSaved = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return "";
            }
            return savedFilePath;
        }

        /// <summary>
        /// Reports a file as in use when it exists but cannot be opened for exclusive read/write;
        /// any exception counts as in use. A missing file counts as not in use.
        /// </summary>
        public static bool FileIsUsed(string fileFullName)
        {
            bool result = false;
            if (!File.Exists(fileFullName))
            {
                result = false;
            }
            else
            {
                FileStream fileStream = null;
                try
                {
                    // FileShare.None makes the open fail while any other handle is open on the
                    // file, which is what makes this a lock test.
                    fileStream = File.Open(fileFullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    result = false;
                }
                catch (IOException)
                {
                    result = true;
                }
                catch (Exception)
                {
                    result = true;
                }
                finally
                {
                    // The probe handle is released at once, so the check itself does not leave the
                    // file locked.
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Initializes the default save path.
        /// </summary>
        /// <param name="FilePath">The file path.</param>
        private void InitDefaultSavePath(string FilePath)
        {
            this.txtSavePath.Text = ResourcePanel.InitMonitorDirectory;

            this.tempVideoFile_ = FilePath;
            this.txtTitle.Text = this.txtFileName.Text = Path.GetFileNameWithoutExtension(FilePath);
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
        /// Filled from settings or from the Facebook login window, and used to create every
        /// FacebookClient in this control.
        /// </summary>
        public string FBAccessToken
        {
            get;
            set;
        }
        private void chkDradaren_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// When Facebook is ticked, the stored token is checked first. If it is invalid, the modal
        /// login window opens, and its LoginResult either stores the new token or unticks the box.
        /// </summary>
        private void chkFacebook_Click(object sender, RoutedEventArgs e)
        {
            if (chkFacebook.IsChecked.GetValueOrDefault())
            {
                this.FBAccessToken = SettingService.Get("Config-" + Environment.UserName, "FacebookToken", string.Empty);
                if (!ValidateFBToken(this.FBAccessToken))
                {
                    FacebookAuthorize facebookAuthorize = new FacebookAuthorize();
                    facebookAuthorize.LoginResult += facebookAuthorize_LoginResult;
                    facebookAuthorize.Owner = Window.GetWindow(this);
                    facebookAuthorize.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    facebookAuthorize.ShowDialog();
                    facebookAuthorize.ShowInTaskbar = false;
                }
            }
        }
        /// <summary>
        /// An empty or null token from the login window unticks Facebook, so no upload is attempted
        /// without a token.
        /// </summary>
        protected void facebookAuthorize_LoginResult(object sender, LoginEventArgs e)
        {
            if (e.FBAccessToken == null || e.FBAccessToken == string.Empty)
            {
                this.chkFacebook.IsChecked = false;
            }
            else
            {
                this.FBAccessToken = e.FBAccessToken;
                this.chkFacebook.IsChecked = true;
            }
        }
        /// <summary>
        /// When YouTube is ticked, the stored credentials are tried first. If they are rejected, a
        /// QDialog with UCLoginAuthorize collects new ones through the LoginClosed callback.
        /// </summary>
        private void chkYoutube_Click(object sender, RoutedEventArgs e)
        {

            if (chkYoutube.IsChecked.GetValueOrDefault())
            {
                if (AuthenticateYoutube(username, password))
                {
                    this.InitialYoutube();
                }
                else
                {
                    #region
                    QDialog ig = new QDialog();
                    UCLoginAuthorize login = new UCLoginAuthorize(ig);
                    login.LoginClosed += new Action<string, string, string>(log_LoginClosed);
                    ig.Owner = Window.GetWindow(this);
                    ig.ShowDialog();
                    ig.ShowInTaskbar = false;
                    #endregion
                }
            }
           
        }
        /// <summary>
        /// 关闭登录窗体时触发该事件
        /// </summary>

        private void log_LoginClosed(string name, string pwd, string token)
        {
            if (token == null || token.Equals(string.Empty))
            {
                this.chkYoutube.IsChecked = false;
            }
            else
            {
                username = name;
                password = pwd;
                this.InitialYoutube();
                this.chkYoutube.IsChecked = true;
            }
        }
        /// <summary>
        /// 身份验证
        /// </summary>
        public bool AuthenticateYoutube(string username, string pwd)
        {
            YouTubeService service = new YouTubeService("QCamera");
            service.setUserCredentials(username, pwd);
            try
            {
                service.QueryClientLoginToken();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 初始化用户名和密码
        /// </summary>
        private bool InitialYoutube()
        {
            try
            {
                yousettings = new YouTubeRequestSettings("QCamera", ConfigurationManager.AppSettings["Youtube_Devkey"], username, password);
                yousettings.Timeout = 3600000;
                yourequest = new YouTubeRequest(yousettings);
                return true;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Matches on the upper-cased extension, so ".jpg" and ".JPG" are treated alike. Any
        /// unlisted extension, for example ".mp4", falls to the default of "video/quicktime" with
        /// FileType.Video.
        /// </summary>
        private void GetFileMime(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            string fileExtension = fileInfo.Extension.ToUpper();
            string mime;
            switch (fileExtension)
            {
                case ".JPG":
                case ".JPEG":
                    mime = "image/jpeg";
                    fileType = FileType.Image;
                    break;
                case ".PNG":
                    fileType = FileType.Image;
                    mime = "image/png";
                    break;
                case ".GIF":
                    fileType = FileType.Image;
                    mime = "image/gif";
                    break;
                case ".FLV":
                    mime = "video/x-flv";
                    fileType = FileType.Video;
                    break;
                case ".AVI":
                    mime = "video/avi";
                    fileType = FileType.Video;
                    break;
                case ".3GP":
                    mime = "video/3gpp";
                    fileType = FileType.Video;
                    break;
                case ".MOV":
                    mime = "video/quicktime";
                    fileType = FileType.Video;
                    break;
                default:
                    mime = "video/quicktime";
                    fileType = FileType.Video;
                    break;
            }
            this.fileMime = mime;
        }
        /// <summary>
        /// Images are posted to "me/photos" with a dictionary of parameters, and videos to
        /// "/me/videos" with a dynamic object that also carries the description. The title is used
        /// as the name, or the file name if the title is empty. The file is read fully into memory
        /// before the post.
        /// </summary>
        private bool UploadToFacebook(FacebookClient fbApp, string ImagePath,string token)
        {
            bool result = false;
            try
            {
                if (this.fileType == FileType.Image)
                {
                    FacebookMediaObject mediaImage = new FacebookMediaObject
                    {
                        ContentType = this.fileMime,
                        FileName = ImagePath
                    };
                    byte[] imageData = File.ReadAllBytes(ImagePath);
                    mediaImage.SetValue(imageData);

                    var fbParams = new Dictionary<string, object>();
                    fbParams.Add("name", title != string.Empty ? title : this.fileName);
                    fbParams.Add("no_story", "1");
                    fbParams.Add("access_token", token);
                    fbParams.Add("source", mediaImage);
                    // The returned task is not awaited, so result only means the post started
                    // without throwing; the real outcome reaches the PostCompleted handler
                    // attached by the caller.
                    fbApp.PostTaskAsync("me/photos", fbParams);
                    result = true;
                }
                else if (this.fileType == FileType.Video)
                {
                    FacebookMediaObject mediaImage = new FacebookMediaObject
                    {
                        ContentType = this.fileMime,
                        FileName = ImagePath
                    };
                    mediaImage.SetValue(File.ReadAllBytes(ImagePath));
                    dynamic fbParams = new ExpandoObject();
                    fbParams.source = mediaImage;
                    fbParams.name = title != string.Empty ? title : this.fileName;
                    fbParams.description = description;
                    fbParams.no_story = 1;
                    fbApp.PostTaskAsync("/me/videos", fbParams);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions while reading the file or starting the post are swallowed and
                // reported only as false.
                result = false; 
            }
            return result;
        }

        /// <summary>
        /// Uploads the saved file as a private video in the Education category. It succeeds only
        /// when no exception occurs and the created video has a non-empty Id. This call blocks,
        /// which is why it runs on bgWorkerYoutube.
        /// </summary>
        public bool UploadVideoToYoutube()
        {
            bool result_up = false;
            bool result_visiable = false;
            try
            {
                Video newVideo = new Video();
                newVideo.Title = title != string.Empty ? title : this.fileName;
                newVideo.Tags.Add(new MediaCategory("Education", YouTubeNameTable.CategorySchema));
                newVideo.Keywords = "zalverex";
                newVideo.Description = description;
                newVideo.Private = true;
                // Uses filePath and fileMime set by SetFiled and GetFileMime, so those must run
                // before this method.
                newVideo.MediaSource = new MediaFileSource(this.filePath, this.fileMime);
                Video createdVideo = yourequest.Upload(newVideo);
                if (createdVideo.Id != null&&createdVideo.Id!=string.Empty)
                {
                    result_visiable = true;
                }
                
                result_up = true;
            }
            catch (Exception ex)
            {
                result_up = false; 
            }

            return result_visiable & result_up;
        }

        /// <summary>
        /// Runs on a worker thread, so the label change is posted to the UI dispatcher. The result
        /// is stored in result_fb for the completion handler.
        /// </summary>
        private void bgWorkerFacebook_DoWork(object sender, DoWorkEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.lblMessage.Text = ResService.GetString("START_UPLOAD_TO_FACEBOOK");

            }));

            FacebookClient fb = new FacebookClient(FBAccessToken);
            result_fb = UploadToFacebook(fb, this.filePath, FBAccessToken); //PostTaskAsync

        }

        /// <summary>
        /// Chooses a localized success or failure message from result_fb and shows it on the UI
        /// thread.
        /// </summary>
        private void bgWorkerFacebook_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result_fb)
                {
                    result_message = ResService.GetString("UPLOAD_TO_FACEBOOK_SUCCESSFULL");
                }
                else
                {
                    result_message = ResService.GetString("UPLOAD_TO_FACEBOOK_FAILED");
                }
                this.lblMessage.Text = result_message;
            }));
        }

        /// <summary>
        /// Runs on the worker thread; the "uploading" label is posted to the dispatcher, and the
        /// blocking upload's outcome goes into result_yb.
        /// </summary>
        private void bgWorkerYoutube_DoWork(object sender, DoWorkEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.lblMessage2.Visibility = Visibility.Visible;
                this.lblMessage2.Text ="Youtube:"+ ResService.GetString("UPLOADING");

            }));
            result_yb = UploadVideoToYoutube();
        }

        /// <summary>
        /// Shows the YouTube result, marks the upload finished and lets SetUploadButton re-enable
        /// the buttons if Facebook is also done. All of this is posted to the UI thread.
        /// </summary>
        private void bgWorkerYoutube_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result_yb)
                    {
                        result_message ="Youtube:"+ ResService.GetString("UPLOAD_SUCCESSFULL");
                    }
                    else
                    {
                        result_message = "Youtube:" + ResService.GetString("UPLOAD_FAILED");
                    }
                    this.lblMessage2.Text = result_message;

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
        /// A token counts as valid when the Graph "me" request succeeds and returns a name; an
        /// empty token or any exception means invalid.
        /// </summary>
        private bool ValidateFBToken(string fbToken)
        {
            try
            {

                if (fbToken == string.Empty)
                {
                    return false;
                }
                else
                {
                    FacebookClient fbApp = new FacebookClient(fbToken);
                    dynamic fbResult = fbApp.Get("me");
                    string userName = fbResult.name;
                    return true;
                }
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        /// <summary>
        /// Snapshots title, name and description before saving, so both uploads use the values
        /// present at click time. filePath ends up as SaveVideo's result.
        /// </summary>
        private void SetFiled(bool bOpen = false)
        {
            this.title = this.txtTitle.Text.Trim();
            this.fileName = this.txtFileName.Text.Trim();
            this.description = this.txtDescription.Text.Trim();
            filePath = SaveVideo(bOpen);
        } 

        /// <summary>
        /// The buttons are enabled only when neither upload is running, which keeps a second save
        /// from starting during an upload.
        /// </summary>
        private void SetUploadButton()
        {
            if (flag_fb && flag_yb)
            {
                this.btnSave.IsEnabled = true;
                this.btnSaveAndOpen.IsEnabled = true;
            }
            else
            {
                this.btnSave.IsEnabled = false;
                this.btnSaveAndOpen.IsEnabled = false;
            }
        }

        /// <summary>
        /// Upload progress arrives off the UI thread, so the label update is marshalled through the
        /// dispatcher.
        /// </summary>
        private void fb_UploadProgressChanged(object sender, FacebookUploadProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                this.lblMessage.Text = "Facebook:"+ResService.GetString("UPLOADING");

            }));
        }
        /// <summary>
        /// Builds a "Facebook:" message from the result: the error message for a cancelled or
        /// failed post, or the localized success text. The label update, the flag reset and the
        /// button state are applied on the UI thread.
        /// </summary>
        private void fb_PostCompleted(object sender, FacebookApiEventArgs e)
        {
            string mes = "Facebook:";
            try
            {
                if (e.Cancelled)
                {
                    mes+= e.Error.Message;
                }
                else if (e.Error == null)
                {
                    mes += ResService.GetString("UPLOAD_SUCCESSFULL");
                }
                else
                {
                    mes += e.Error.Message;
                }
                Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                {
                    this.lblMessage.Text = mes;
                    flag_fb = true;
                    // This pause runs on the UI thread, so the window is frozen for that second
                    // before the buttons are re-enabled.
                    Thread.Sleep(1000);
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
