/*
 * A WPF settings panel for a capture application. It reads per-user settings from SettingService
 * into its controls, lets the user edit them, and writes them back when Save is pressed. The
 * public constructor runs the private one, which builds the controls and sets their localized
 * labels. It then places the control in the given IDialog and calls InitConfig. OK_Click validates
 * the save path, writes every field back and reloads the language only when the selection changed,
 * then closes the dialog. YouTube and Facebook login state is handled differently: it is persisted
 * as soon as authorization succeeds or a box is unchecked, so Cancel does not undo it.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using Zalverex.QCamera.Main.UserControls;
using Zalverex.QCamera.Main.WindowUI;

using Facebook;
using Microsoft.Win32;

using Path = System.IO.Path;

using Binding = System.Windows.Data.Binding;
using RadioButton = System.Windows.Controls.RadioButton;
using System.Drawing;
using Image = System.Windows.Controls.Image;
using System.Windows.Data;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using Cursors = System.Windows.Input.Cursors;
using DataObject = System.Windows.DataObject;
using DataFormats = System.Windows.DataFormats;
using CheckBox = System.Windows.Controls.CheckBox;
#endregion

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Interaction logic for SettingUserControl.xaml
    /// </summary>
    public partial class SettingUserControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Language key selected when the settings were loaded; OK_Click compares the current
        /// selection with it to decide whether to save the language and reload all text.
        /// </summary>
        string firstLanguage;
        /// <summary>
        /// Brush of the chosen clock stamp color, set by InitClockStampColor on load and by
        /// RbtnColor_Click when a color radio button is clicked.
        /// </summary>
        System.Windows.Media.SolidColorBrush selectedBrush;
        /// <summary>
        /// Color string written to "Clock Stamp Color" on save; Color.ToString gives the #AARRGGBB
        /// form, the same form as the default "#FFFF0000".
        /// </summary>
        string selectedColor;
        /// <summary>
        /// Builds the controls and labels but leaves dialog_ unset, so only the public constructor
        /// produces a usable panel.
        /// </summary>
        private SettingUserControl()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because it assigns text to the named elements that
            // call creates.
            InitText();
        }

        private void InitText()
        {
            TabVideo.Header = ResService.GetString("SCREENSHOT_VIDEO");

            GBoxTimeShot.Header = ResService.GetString("TIMESHOT_2");
            GBoxScreenRecorder.Header = ResService.GetString("SCREEN_RECORDER");
            txtblk_AutoCapture.Text = ResService.GetString("AUTO_CAPTURE_IMAGE_EVERY");
            txtblk_H.Text = ResService.GetString("H");
            txtblk_M.Text = ResService.GetString("M");
            txtblk_S.Text = ResService.GetString("S");

            txtblk_ImageType.Text = ResService.GetString("IMAGE_TYPE");

            GBoxSave.Header = ResService.GetString("SAVE");
            txtblkPrefix.Text = ResService.GetString("PREFIX");
            txtblkImageSize.Text = ResService.GetString("DRAGGING_IMAGE_SIZE");

            chkShowVideoSavedWindow.Content = ResService.GetString("DISPLAY_THE_SAVE_VIDEO_RECORD");
            IsDefault.Content = ResService.GetString("USE_DEFAULT_SAVE_PATH");
            txtblkSavePath.Text = ResService.GetString("SAVE_PATH");
            txtblkSaveSettings.Text = ResService.GetString("SAVE_PATH_SETTING");

            GBoxOther.Header = ResService.GetString("OTHER");
            txtblkColor.Text = ResService.GetString("CLOCK_STAMP_COLOR");
            txtblkLanguage.Text = ResService.GetString("LANGUAGE");

            TabSiteLogin.Header = ResService.GetString("SITE_LOGIN");
            lbl1.Content = ResService.GetString("USERNAME");
            lbl2.Content = ResService.GetString("PASSWORD");
            lbl3.Content = ResService.GetString("VALIDATE");

            Save.Content = ResService.GetString("SAVE");
            Cancle.Content = ResService.GetString("CANCLE");


            crf.Text = ResService.GetString("VIDEOQUALITY");
            preset.Text = ResService.GetString("COMPRESSIONRATION");
            // The list order fixes the index that is saved under "preset", so entry 0 is both the
            // load default and the value set by the compression reset.
            List<string> rationList = new List<string>() { ResService.GetString("ULTRAFAST"), ResService.GetString("SUPERFAST"), ResService.GetString("VERYFAST") };
            presetComboBox.ItemsSource = rationList;
            // The handler is attached before SelectedIndex is set, so that assignment raises
            // SelectionChanged once; InitConfig later replaces the index with the stored one.
            presetComboBox.SelectionChanged += cmbPreset_SelectionChanged;
            presetComboBox.SelectedIndex = 0;
            texCrfInfo.Text = ResService.GetString("VALUEQUALITYREL");
            texPresetInfo.Text = ResService.GetString("PRESETTYPEREL");
            resetCrf.Content = ResService.GetString("RESET");
            resetCpmpress.Content = ResService.GetString("RESET");
        }

        /// <summary>
        /// Create a instance for SettingUserControl.
        /// </summary>
        /// <param name="dlg">The parent of SettingUserControl</param>
        public SettingUserControl(IDialog dlg)
            : this()
        {
            // Kept so that the Save and Cancel handlers can close the hosting dialog.
            dialog_ = dlg;
            dialog_.DisplayTitle = ResService.GetString("SETTING");
            dialog_.SetContent(this);
            // Runs last, after the control has been placed in the dialog, and fills every field
            // from the stored settings.
            InitConfig();
        }

        IDialog dialog_;

        #region Second

        /// <summary>
        /// Hour, Minute and Second each raise PropertyChanged on every set, even when the value is
        /// unchanged; InitConfig sets them from the "Time" setting together with the up-down
        /// controls.
        /// </summary>
        private decimal _Second = 0;
        public decimal Second
        {
            set
            {
                _Second = value;
                OnPropertyChanged("Second");
            }
            get
            {
                return _Second;
            }
        }
        #endregion

        #region Minute

        private decimal _Minute = 0;
        public decimal Minute
        {
            set
            {
                _Minute = value;
                OnPropertyChanged("Minute");
            }
            get
            {
                return _Minute;
            }
        }
        #endregion

        #region Hour

        private decimal _Hour = 0;
        public decimal Hour
        {
            set
            {
                _Hour = value;
                OnPropertyChanged("Hour");
            }
            get
            {
                return _Hour;
            }
        }
        #endregion

        /// <summary>
        /// implement Interface INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when when a property change.
        /// </summary>
        /// <param name="propertyName">The name of the property which changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Each value is read with a default under the section "Config-" plus the Windows user
        /// name. The one exception is Language, which is shared under "General".
        /// </summary>
        private void InitConfig()
        {
            //capture setting
            string isDefaultStr = SettingService.Get("Config-" + System.Environment.UserName, "IsDefault", "true");
            try
            {
                // bool.Parse accepts only true/false text, ignoring case. Anything else is logged
                // and the checkbox keeps its XAML state.
                IsDefault.IsChecked = bool.Parse(isDefaultStr);
            }
            catch (Exception exp)
            {
                LogService.Error(exp.Message);
            }
            // IsChecked is a nullable bool, and the comparison is true only for an explicit false,
            // so an indeterminate state also disables the path controls.
            if (IsDefault.IsChecked == false)
            {
                SavePath.IsEnabled = true;
                OpenFile.IsEnabled = true;
            }
            else
            {
                SavePath.IsEnabled = false;
                OpenFile.IsEnabled = false;
            }
            // The stored path is shown even when the default option is on; the box is then
            // disabled, so it only displays the text.
            SavePath.Text = SettingService.Get("Config-" + System.Environment.UserName, "DirectoryPath", JalteVioCommon.WebcamResourceRootPath);

            DdlImageType.Text = SettingService.Get("Config-" + System.Environment.UserName, "ImageType", ".Png");
            txtPrefix.Text = SettingService.Get("Config-" + System.Environment.UserName, "ImagePrefix", string.Empty);
            ddlImageSize.Text = SettingService.Get("Config-" + System.Environment.UserName, "ImageSize", "200");

            //captue timeshot setting
            string time = SettingService.Get("Config-" + System.Environment.UserName, "Time", string.Empty);
            // Time is stored as "H,M,S". For example, "1,30,0" sets Hour 1, Minute 30 and Second 0
            // and copies each into its up-down control. With fewer than three parts nothing is
            // set, and parts after the third are ignored.
            if (time != "")
            {
                string[] times = time.Trim().Split(',');
                if (times.Length > 2)
                {
                    // An empty part leaves that field at its initial 0.
                    if (times[0] != "")
                        Hour = btnHour.Value = Decimal.Parse(times[0].ToString());
                    if (times[1] != "")
                        Minute = btnMinute.Value = Decimal.Parse(times[1].ToString());
                    if (times[2] != "")
                        Second = btnSecond.Value = Decimal.Parse(times[2].ToString());
                }
            }

            ctrlWebcam.SelectdWebcam = SettingService.Get("Config-" + System.Environment.UserName, "Webcamera Name", string.Empty);

            //site login
            InitSiteInfo();

            // Convert.ToBoolean parses "True" or "false" text; anything unparsable falls back to
            // checked.
            string showVideoSavedWindow = SettingService.Get("Config-" + System.Environment.UserName, "ShowVideoSavedWindow", "true");
            try
            {
                chkShowVideoSavedWindow.IsChecked = Convert.ToBoolean(showVideoSavedWindow);
            }
            catch (Exception)
            {
                chkShowVideoSavedWindow.IsChecked = true;
            }

            //other
            string clockStamp = SettingService.Get("Config-" + System.Environment.UserName, "Clock Stamp Color", "#FFFF0000");
            // Selects the matching color radio button, or red when the stored color matches none
            // of them.
            InitClockStampColor(JalteVioCommon.ToColor(clockStamp));
            // Must run before SelectedValue is assigned, because it supplies the ItemsSource and
            // sets SelectedValuePath to the dictionary key.
            InitLanguageSetting();
            cbxLanguage.SelectedValue = SettingService.Get("General", "Language", "English");
            // Snapshot of the language at load time, which OK_Click compares against.
            firstLanguage = cbxLanguage.SelectedValue.ToString();

            //video setting
            string crf = SettingService.Get("Config-" + System.Environment.UserName, "crf", "23");
            // crf is saved from the slider value and read back here as an integer, with "23" as
            // the default.
            crfSlider.Value = Convert.ToInt32(crf);
            string preset = SettingService.Get("Config-" + System.Environment.UserName, "preset", "0");
            presetComboBox.SelectedIndex = Convert.ToInt32(preset);
        }
        private void ResetCrf_Click(object sender,RoutedEventArgs e)
        {
            // 23 is the same default that InitConfig uses when no crf is stored.
            crfSlider.Value = 23;
        }
        private void ResestCompress_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is the first preset entry, matching the load default of "0".
            presetComboBox.SelectedIndex = 0;
        }
        /// <summary>
        /// Select save file path.
        /// </summary>
        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // The browser starts at the stored path, not at the text currently in the box, so a
            // folder picked earlier but not yet saved is not the starting point.
            dialog.SelectedPath = SettingService.Get("Config-" + System.Environment.UserName, "DirectoryPath", JalteVioCommon.WebcamResourceRootPath);
            dialog.Description = ResService.GetString("STR_SELECT_A_FOLDER");
            // The DialogResult is compared by name, so only OK changes the box.
            if (dialog.ShowDialog().ToString().ToLower() == "ok")
            {
                // Only the text box changes here; the path is persisted when Save is pressed.
                SavePath.Text = dialog.SelectedPath;
            }
        }

        private void NumericUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
        }

        private void txtPrefix_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text usually arrives one character at a time and is checked alone. A letter
            // passes, but a typed space always fails, because the pattern needs a word character
            // first. Spaces can therefore only enter through paste.
            if (!ValidPrefix(e.Text))
            {
                e.Handled = true;
                return;
            }

            e.Handled = false;
        }

        private void txtPrefix_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        private void txtPrefix_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data is accepted, and the pasted text alone must match the prefix
            // pattern. For example, "my shot" is accepted, while " ab" or "a-b" is rejected; any
            // other data format cancels the paste.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!ValidPrefix(text))
                {
                    e.CancelCommand();
                    return;
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Every key press, typed character and paste on the save path box is swallowed or
        /// cancelled. As a result, only the folder browser or the default-path checkbox can change
        /// its text.
        /// </summary>
        private void SavePath_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void SavePath_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = true;
        }

        private void SavePath_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
        }

        /// <summary>
        /// 四舍五入
        /// </summary>
        private double Round(double value, int decimals)
        {
            // For a negative value, 5×10^-(decimals+1) is added before rounding away from zero.
            // With -1.25 and one decimal this gives -1.20, which rounds to -1.2, so negative
            // midpoints move toward zero. Positive midpoints go away from zero, so 1.25 becomes
            // 1.3.
            if (value < 0)
                return Math.Round(value + 5 / Math.Pow(10, (decimals + 1)), decimals, MidpointRounding.AwayFromZero);
            else
                return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        private void SliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        /// <summary>
        /// Ok button click
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Checked before anything is written. An invalid path clears the box, shows a warning
            // and leaves the dialog open with nothing saved.
            if (!ValidSavePath())
            {
                SavePath.Text = String.Empty;
                Zalverex.JalteVio.UI.MessageBox.Show(ResService.GetString("STR_SAVE_THE_PATH_IS_INVALID"), ResService.GetString("WARNING"),
                                  MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            //capture
            SettingService.Set("Config-" + System.Environment.UserName, "Time", btnHour.Value.ToString() + "," + btnMinute.Value.ToString() + "," + btnSecond.Value.ToString());
            SettingService.Set("Config-" + System.Environment.UserName, "ImagePrefix", txtPrefix.Text.Trim());
            SettingService.Set("Config-" + System.Environment.UserName, "ImageType", DdlImageType.Text.ToString());
            SettingService.Set("Config-" + System.Environment.UserName, "ImageSize", ddlImageSize.Text.ToString());
            // Also updated in memory, so the new image size applies at once without reading the
            // setting back.
            JalteVioCommon.DefaultSize = Convert.ToDouble(ddlImageSize.Text);

            SettingService.Set("Config-" + System.Environment.UserName, "IsDefault", IsDefault.IsChecked.Value.ToString());
            SettingService.Set("Config-" + System.Environment.UserName, "DirectoryPath", SavePath.Text.ToString());
            //webcam setting
            SettingService.Set("Config-" + System.Environment.UserName, "Webcamera Name", ctrlWebcam.SelectdWebcam);
            SettingService.Set("Config-" + System.Environment.UserName, "ShowVideoSavedWindow", chkShowVideoSavedWindow.IsChecked.Value.ToString());
            //other
            SettingService.Set("Config-" + System.Environment.UserName, "Clock Stamp Color", selectedColor);
            //video
            SettingService.Set("Config-" + System.Environment.UserName, "crf", crfSlider.Value.ToString());
            // The preset is saved as an index rather than text, because the entries are localized
            // labels that change with the language.
            SettingService.Set("Config-" + System.Environment.UserName, "preset", presetComboBox.SelectedIndex.ToString());

            string language = cbxLanguage.SelectedValue.ToString();
            // Only when the selection differs from the one loaded is the language saved, its
            // resource file loaded and the main window's text reloaded through ReLoadText.
            if (!firstLanguage.Equals(language))
            {
                SettingService.Set("General", "Language", language);
                ResService.LoadLanguageFile(language);
                (System.Windows.Application.Current.MainWindow as MainWindow).ReLoadText();
            }

            // Closes only after every setting has been written.
            dialog_.Close();
        }

        /// <summary>
        /// Cancel button click
        /// </summary>
        private void Cancle_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing the edited fields. YouTube and Facebook changes already
            // persisted by the login handlers remain.
            dialog_.Close();
        }

        private void IsDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Turning the default option on restores the default root path in the box; turning
                // it off enables editing but keeps the current text.
                if (IsDefault.IsChecked.GetValueOrDefault())
                {
                    SavePath.IsEnabled = false;
                    OpenFile.IsEnabled = false;
                    SavePath.Text = JalteVioCommon.WebcamResourceRootPath;
                }
                else
                {
                    SavePath.IsEnabled = true;
                    OpenFile.IsEnabled = true;
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.Message);
            }
        }

        /// <summary>
        /// Validate prefix
        /// </summary>
        /// <param name="str">prefix str</param>
        private bool ValidPrefix(string str)
        {
            // The first character must be a letter, digit or underscore, followed by word
            // characters or whitespace. "Shot 1" and "_a" match; an empty string, " a" and "a.b"
            // do not.
            Regex regex = new Regex(@"^\w[\w\s]*$");

            return regex.IsMatch(str);
        }

        private bool ValidSavePath()
        {
            // With the default option on, the path box is not checked at all.
            if (IsDefault.IsChecked.Value)
                return true;

            string savePath = SavePath.Text.Trim();
            if (string.IsNullOrWhiteSpace(savePath))
                return false;

            // The folder must already exist; nothing here creates it.
            if (!System.IO.Directory.Exists(savePath))
                return false;

            return true;
        }

        #region  Caputre Site Setting

        /// <summary>
        /// Current Facebook token. It is written to the settings each time it is cleared or
        /// replaced, not on Save.
        /// </summary>
        string facebookToken;
        /// <summary>
        /// 初始化站点信息
        /// </summary>
        private void InitSiteInfo()
        {
            // The name and password are stored in the matching text boxes and in yb_name/yb_pwd.
            // The password uses the GetProtected/SetProtected pair, unlike the other values.
            txtName_YouTube.Text = yb_name = SettingService.Get("Config-" + System.Environment.UserName, "YouTubeUserName", string.Empty);
            txtPwd_YouTube.Password = yb_pwd = SettingService.GetProtected("Config-" + System.Environment.UserName, "YouTubePassWord", string.Empty);
            facebookToken = SettingService.Get("Config-" + System.Environment.UserName, "FacebookToken", string.Empty);

            // YouTube is shown as connected when both values are non-empty; no check against the
            // service is made here.
            if (yb_name != string.Empty && yb_pwd != string.Empty)
                chkYoutube.IsChecked = true;

            // Loading the panel validates the stored Facebook token with a call to the service. A
            // failing or empty token is replaced by an empty one in the settings.
            if (ValidateFBToken(facebookToken))
                chkFacebook.IsChecked = true;
            else
            {
                facebookToken = string.Empty;
                SettingService.Set("Config-" + System.Environment.UserName, "FacebookToken", facebookToken);
            }
        }
        /// <summary>
        /// 验证Facebook的token
        /// </summary>
        private bool ValidateFBToken(string fbToken)
        {
            try
            {
                // An empty token fails without a request. Otherwise the "me" request is made, and
                // any exception it or the name read raises makes the result false.
                if (fbToken == string.Empty)
                    return false;

                FacebookClient fbc = new FacebookClient(fbToken);
                dynamic dy = fbc.Get("me");
                string name = dy.name;

                return true;
            }
            catch (Exception)
            { return false; }
        }
        private void chkFacebook_Click(object sender, RoutedEventArgs e)
        {
            // Checking opens the authorization window only when the current token fails
            // validation. Unchecking clears the token and persists the empty value at once.
            if (chkFacebook.IsChecked.GetValueOrDefault())
            {
                if (!ValidateFBToken(facebookToken))
                {
                    //授权
                    FacebookAuthorize facebookAuthorize = new FacebookAuthorize();
                    facebookAuthorize.LoginResult += new EventHandler<LoginEventArgs>(facebookAuthorize_LoginResult);
                    facebookAuthorize.Owner = Window.GetWindow(this);
                    facebookAuthorize.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // ShowDialog blocks until the window closes; the token arrives through the
                    // LoginResult handler.
                    facebookAuthorize.ShowDialog();
                }
            }
            else
            {
                facebookToken = string.Empty;
                SettingService.Set("Config-" + System.Environment.UserName, "FacebookToken", facebookToken);
            }
        }

        protected void facebookAuthorize_LoginResult(object sender, LoginEventArgs e)
        {
            // A null or empty token unchecks the box. Otherwise the token is stored in memory and
            // in the settings, and the box is checked.
            if (e.FBAccessToken == null || e.FBAccessToken == string.Empty)
            {
                chkFacebook.IsChecked = false;
                return;
            }
            facebookToken = e.FBAccessToken;
            SettingService.Set("Config-" + System.Environment.UserName, "FacebookToken", facebookToken);
            chkFacebook.IsChecked = true;
        }


        /// <summary>
        /// Values captured when the YouTube box is checked; they are persisted once authorization
        /// returns a token.
        /// </summary>
        private string yb_name = "";
        private string yb_pwd = "";
        private void chkYoutube_Click(object sender, RoutedEventArgs e)
        {
            if (chkYoutube.IsChecked.GetValueOrDefault())
            {
                // The trimmed values are captured before the authorization window opens, while the
                // boxes keep their untrimmed text.
                yb_name = txtName_YouTube.Text.Trim();
                yb_pwd = txtPwd_YouTube.Password.Trim();

                QDialog window = new QDialog();
                UCInfoAuthorize authorizeWindow = new UCInfoAuthorize(window, yb_name, yb_pwd);
                // The handler receives a name and password, but it persists yb_name and yb_pwd
                // captured above instead.
                authorizeWindow.LoginClosed += new Action<string, string, string>(InfoAuthorize_LoginClosed);
                window.Owner = Window.GetWindow(this);
                window.ShowDialog();

            }
            else
            {
                // Unchecking clears both boxes and both stored values immediately.
                yb_name = txtName_YouTube.Text = string.Empty;
                yb_pwd = txtPwd_YouTube.Password = string.Empty;
                SettingService.Set("Config-" + System.Environment.UserName, "YouTubeUserName", yb_name);
                SettingService.SetProtected("Config-" + System.Environment.UserName, "YouTubePassWord", yb_pwd);
            }
        }

        private void InfoAuthorize_LoginClosed(string name, string pwd, string token)
        {
            // An empty or null token unchecks the box and saves nothing; the token itself is never
            // stored.
            if (token == null || token.Equals(string.Empty))
            {
                chkYoutube.IsChecked = false;
                return;
            }
            else
            {
                chkYoutube.IsChecked = true;
            }
            SettingService.Set("Config-" + System.Environment.UserName, "YouTubeUserName", yb_name);
            SettingService.SetProtected("Config-" + System.Environment.UserName, "YouTubePassWord", yb_pwd);
        }

        #endregion
        private void submaingrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Refreshes the webcam control only when the second tab becomes selected.
            if (submaingrid.SelectedIndex == 1)
            {
                ctrlWebcam.UpdateVideo();
            }
        }

        private void chkShowVideoSavedWindow_Click(object sender, RoutedEventArgs e)
        {

        }

        private void RbtnColor_Click(object sender, RoutedEventArgs e)
        {
            // Requires each color radio button's Background to be a SolidColorBrush; its color
            // becomes the value saved on OK.
            selectedBrush = (sender as RadioButton).Background as System.Windows.Media.SolidColorBrush;
            selectedColor = selectedBrush.Color.ToString();
        }

        private void InitClockStampColor(System.Windows.Media.Color color)
        {
            selectedBrush = new System.Windows.Media.SolidColorBrush(color);
            selectedColor = color.ToString();
            // The loaded color is compared with the backgrounds of the red, yellow and blue
            // buttons in that order, and the first match is checked.
            if ((RbtnRed.Background as System.Windows.Media.SolidColorBrush).Color.Equals(color))
            {
                RbtnRed.IsChecked = true;
                return;
            }
            if ((RbtnYellow.Background as System.Windows.Media.SolidColorBrush).Color.Equals(color))
            {
                RbtnYellow.IsChecked = true;
                return;
            }
            if ((RbtnBlue.Background as System.Windows.Media.SolidColorBrush).Color.Equals(color))
            {
                RbtnBlue.IsChecked = true;
                return;
            }
            // No match: red is checked and selectedColor is reset to red, so saving replaces an
            // unrecognized stored color.
            RbtnRed.IsChecked = true;
            selectedColor = (RbtnRed.Background as System.Windows.Media.SolidColorBrush).Color.ToString();
        }

        private void InitLanguageSetting()
        {
            Dictionary<string, string> languageKeys;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Adds a trailing backslash if needed, so the file is read from
            // BaseDirectory\Lang\LanguageSetting.ini.
            if (dir.LastIndexOf("\\") != dir.Length - 1)
                dir += "\\";
            string path = string.Format(@"{0}Lang\{1}.ini", dir, "LanguageSetting");

            languageKeys = new Dictionary<string, string>();
            using (TextReader tr = new StreamReader(path))
            {
                while (tr.Peek() >= 0)
                {
                    string line = tr.ReadLine();
                    // Only lines starting with "$" are used. "$Deutsch = German" gives key
                    // "Deutsch" and value "German". The split limit of 2 keeps any later '=' in
                    // the value, and a repeated key keeps the last value.
                    if (line.StartsWith(@"$"))
                    {
                        string[] arrKey = line.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        string key = arrKey[0].Substring(1).Trim();
                        string value = arrKey[1].Trim();
                        if (languageKeys.ContainsKey(key))
                        {
                            languageKeys[key] = value;
                        }
                        else
                            languageKeys.Add(key, value);
                    }
                }
            }
            // The combo box shows each Value, while its SelectedValue is the Key; that key is what
            // gets saved under "General" "Language" and passed to LoadLanguageFile.
            cbxLanguage.ItemsSource = languageKeys;
            cbxLanguage.DisplayMemberPath = "Value";
            cbxLanguage.SelectedValuePath = "Key";
        }

        private void CrfSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void cmbPreset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
