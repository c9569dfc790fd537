/*
 * Drives the main window's start menu: it fills the menu headers from localized resource strings
 * and shows or removes the webcam and media panels as their items are checked. It also opens the
 * settings, about, activation and help windows and starts the external updater. The webcam and
 * media controls are created once, and the same instances are added and removed each time. After
 * every webcam or media check or uncheck, the main window is told whether any of the webcam, media
 * or document items is checked. The main window can flip an item itself through
 * changeMenuItemCheckedState; the flag it sets stops the matching Unchecked handler from calling
 * RemoveUserControl.
 */
using Zalverex.JalteVio.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// StartPanel.xaml 的交互逻辑
    /// </summary>
    public partial class StartPanel : UserControl
    {
        /// <summary>
        /// Single instances reused for every check and uncheck, so RemoveUserControl receives the
        /// same object that AddUserControl received.
        /// </summary>
        private WebCamUserControl webcam = new WebCamUserControl();
        private MediaUserControl media = new MediaUserControl();
        /// <summary>
        /// Set once the webcam panel has been added; the webcam Unchecked handler removes the panel
        /// only after that.
        /// </summary>
        private bool isShowed = false;
        /// <summary>
        /// Set by changeMenuItemCheckedState, then read and cleared by the webcam and media
        /// Unchecked handlers; while true, an uncheck leaves the main window's panels alone.
        /// </summary>
        private bool _MenuItemCheckedStateMsfFromMainW = false;

        public StartPanel()
        {
            InitializeComponent();

            // Headers are filled here and again in UserControl_Loaded, so each load re-reads the
            // resource strings.
            InitText();
        }

        private void InitText()
        {
            mulWinMenuItem.Header = ResService.GetString("SPLIT_VIEW");
            webcamMenuItem.Header = ResService.GetString("WEBCAM");
            mediaMenuItem.Header = ResService.GetString("MEDIA");
            documentMenuItem.Header = ResService.GetString("DOCUMENT");
            viewFileMenuItem.Header = ResService.GetString("VIEWFILES");
            helpMenuItem.Header = ResService.GetString("HELP");
            help2MenuItem.Header = ResService.GetString("HELP");
            activateMenuItem.Header = ResService.GetString("ACTIVATE");
            updateMenuItem.Header = ResService.GetString("UPDATES");
            aboutMenuItem.Header = ResService.GetString("ABOUT");
            setttingMenuItem.Header = ResService.GetString("SETTING");
            S_setttingMenuItem.Header = ResService.GetString("SYSTEM_SETTING");
            cameraSetttingMenuItem.Header = ResService.GetString("CAMERA_SETTING");
            exitMenuItem.Header = ResService.GetString("EXIT");

        }

        private void webcamMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).AddUserControl(webcam);
            isShowed = true;

            NotifyOpenDiagramPanelDragdropLabel();
        }

        private void webcamMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_MenuItemCheckedStateMsfFromMainW == false)
            {
                if (isShowed)
                {
                    (Application.Current.MainWindow as MainWindow).RemoveUserControl(webcam);
                }
            }
            
            // Cleared on every uncheck, so a later uncheck made by the user removes the panel
            // again.
            _MenuItemCheckedStateMsfFromMainW = false;

            NotifyOpenDiagramPanelDragdropLabel();
        }

        private void mediaMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).AddUserControl(media);

            NotifyOpenDiagramPanelDragdropLabel();
        }

        private void mediaMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_MenuItemCheckedStateMsfFromMainW == false)
            {
                (Application.Current.MainWindow as MainWindow).RemoveUserControl(media);
            }

        
            _MenuItemCheckedStateMsfFromMainW = false;

            NotifyOpenDiagramPanelDragdropLabel();
        }

        private void documentMenuItem_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void documentMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void setttingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal and centered on the main window; the settings control receives
            // the dialog in its constructor.
            var dlg = new Zalverex.JalteVio.UI.QDialog();
            SettingUserControl control = new SettingUserControl(dlg);
            dlg.Owner = Application.Current.MainWindow as MainWindow;
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }


        private void aboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Zalverex.JalteVio.UI.QDialog();
            AboutUserControl control = new AboutUserControl(dlg);
            dlg.Owner = Application.Current.MainWindow as MainWindow;
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }

        private void exitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).ShutdownApplicationBefore();
        }

        /// <summary>
        /// The flag is set before IsChecked because changing IsChecked raises Checked or Unchecked
        /// at once, and those handlers read the flag. If the item already has the requested state,
        /// no event fires and the flag stays set until the next Unchecked. A control of any other
        /// type changes only the flag.
        /// </summary>
        public void changeMenuItemCheckedState(UserControl uc, bool bChecked, bool msfFromMain)
        {
            _MenuItemCheckedStateMsfFromMainW = msfFromMain;    
            if (uc is DocumentUserControl)
            {
                documentMenuItem.IsChecked = bChecked;
            }
            else if (uc is MediaUserControl)
            {
                mediaMenuItem.IsChecked = bChecked;
            }
            else if (uc is WebCamUserControl)
            {
                webcamMenuItem.IsChecked = bChecked;
            }
        }


        private void NotifyOpenDiagramPanelDragdropLabel()
        {
            // Passes true when at least one of the three items is checked, and false only when all
            // three are unchecked; the document item counts even though its own handlers do
            // nothing.
            if ((webcamMenuItem.IsChecked == false) &&
                (mediaMenuItem.IsChecked == false) &&
                (documentMenuItem.IsChecked == false))
            {
                (Application.Current.MainWindow as MainWindow).ControlMainDiagramPanelDragdropVisibily(false);
            }
            else
            {
                (Application.Current.MainWindow as MainWindow).ControlMainDiagramPanelDragdropVisibily(true);
            }
        }

        private void activateMenuItem_Click(object sender, RoutedEventArgs e)
        {
            string strAppPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // Ensures a trailing backslash so file names can be appended directly: "D:\Tools"
            // becomes "D:\Tools\", and a path already ending in a backslash is kept.
            if (strAppPath.LastIndexOf("\\") != strAppPath.Length - 1)
            {
                strAppPath = strAppPath + "\\";
            }

            var dlg = new Zalverex.JalteVio.UI.QDialog();
            Zalverex.JalteVio.UI.UCActivation control = new Zalverex.JalteVio.UI.UCActivation(dlg);
            control.AppPath = strAppPath;
            control.InitUI();

            // Choosing the trial in the activation dialog raises OnWriteTrial, handled by
            // ucActivation_OnWriteTrial, which records the trial in the settings.
            control.OnWriteTrial += new Zalverex.JalteVio.UI.UCActivation.WriteTrialEventHandler(ucActivation_OnWriteTrial);
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }

        private void updateMenuItem_Click(object sender, RoutedEventArgs e)
        {
            string strAppPath = System.AppDomain.CurrentDomain.BaseDirectory;
            if (strAppPath.LastIndexOf("\\") != strAppPath.Length - 1)
            {
                strAppPath = strAppPath + "\\";
            }
            // Falls back to English when no language is stored.
            string language = SettingService.Get("General", "Language", "English");
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
            string strUpDateProject = strAppPath + "Update\\UpdateProject.exe";

            LogService.Info(strUpDateProject + "-----文件是否存在：" + File.Exists(strUpDateProject).ToString());
            try
            {
                info.FileName = strAppPath + "Update\\UpdateProject.exe";
                // The arguments are a 1 followed by the quoted language with any quotes removed,
                // e.g. English gives  1 "English", so the language name always stays a single
                // argument.
                info.Arguments = " 1 \"" + (language ?? string.Empty).Replace("\"", string.Empty) + "\"";
                // A failure to start, such as a missing executable, is caught and only logged; the
                // existence check above is logged but does not stop the attempt.
                Process.Start(info);
            }
            catch (Exception abc)
            {
                LogService.Error(abc.Message);
            }
        }

        /// <summary>
        /// 点击了试用
        /// </summary>
        private void ucActivation_OnWriteTrial()
        {
            // Stored as the string True under section Activation, key Trial.
            SettingService.Set("Activation", "Trial", "True");
        }

        /// <summary>
        /// 摄像头配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cameraSetttingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).sendMessageToCanvasButton(null);
            (Application.Current.MainWindow as MainWindow).ShowVideoPropertyPage();
        }

        /// <summary>
        /// 帮助体系
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void help2MenuItem_Click(object sender, RoutedEventArgs e)
        {
            string strAppPath = System.AppDomain.CurrentDomain.BaseDirectory;
            if (strAppPath.LastIndexOf("\\") != strAppPath.Length - 1)
            {
                strAppPath = strAppPath + "\\";
            }

            try
            {
                string language = SettingService.Get("General", "Language", "English");
                // Russian is the only language that opens a PDF manual, handed to the shell so the
                // default viewer opens it; every other language uses a .chm file.
                if (language == "Russian")
                {
                    System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = Path.Combine(strAppPath, "Manual\\QCamera User Manual_Russian.pdf"),
                        UseShellExecute = true
                    };
                    System.Diagnostics.Process.Start(processStartInfo);
                }
                else
                {
                    // The manual name follows the language setting, e.g. German gives
                    // Manual\QCamera User Manual_German.chm under the application folder.
                    string strFile = strAppPath + "Manual\\QCamera User Manual_" + language + ".chm";
                    LogService.Info(strFile + "-----文件是否存在：" + File.Exists(strFile).ToString());

                    string strFileEnglish = strAppPath + "Manual\\QCamera User Manual_English.chm";
                    // Switches to the English manual only when the language's own file is missing
                    // and the English one exists; if neither exists, nothing opens.
                    if (!File.Exists(strFile) && File.Exists(strFileEnglish))
                    {
                        strFile = strFileEnglish;
                    }

                    if (File.Exists(strFile))
                    {
                        // Ends every running process named hh, compared in lower case, before
                        // starting hh.exe, so only the newly opened manual is left in a help
                        // viewer.
                        foreach (Process p in Process.GetProcesses())
                        {
                            if (p.ProcessName.ToLower() == "hh")
                            {
                                p.Kill();
                            }
                        }
                        System.Diagnostics.Process.Start("hh.exe", strFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from opening the manual, including a failure to end a process, are logged
                // and not rethrown.
                LogService.Error(ex.Message);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitText();
        }

        private void viewFilesMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
