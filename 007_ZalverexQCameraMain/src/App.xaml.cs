using Zalverex.JalteVio.Common;
using Zalverex.JalteVio.Controls;
using Zalverex.QCamera.Main.Controls;
using Zalverex.QCamera.Main.WindowUI;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public static bool HighResolutionFlag = false;
        public static int HighResolution = 1980;
        public static int LowResolution = 1024;

        private string tempFolderName;
        private ServiceContainer serviceContainer = new ServiceContainer();
        public static System.Windows.Application MainApp;
        private string[] zalverexCamera;
        /// <summary>
        /// 构造函数：初始化日志服务和资源服务
        /// </summary>
        public App()
        {
            InitializeComponent();

            try
            {
                // Logging is configured first so that later startup failures can be logged. If it
                // fails, the message goes to Common.log under the config root instead.
                LogService.Configure(AppDomain.CurrentDomain.BaseDirectory + "LoggingConfig.xml");
                LogService.Info("加载Log完成");
            }
            catch (Exception ex)
            {
                File.AppendAllText(JalteVioCommon.ConfigRootPath + "\\Common.log", "app.cs--" + DateTime.Now.ToShortTimeString() + ex.Message + "\r\n");
            }
            // Both handlers are attached before Startup and Run, so errors raised during startup
            // are also logged.
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            try
            {
                // Folders and settings are prepared before Run so MainWindow finds them. Startup
                // swallows its own exceptions, so the window still opens.
                this.Startup();
                // The licence and trial check shows its dialogs before any other window; with
                // OnExplicitShutdown (OnStartup keeps it) closing one does not end the
                // application. When it refuses, Run is never called and the program ends.
                this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                if (!Zalverex.JalteVio.UI.ActivationHelper.Activation())
                    return;
                this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);

                // Run blocks until the application shuts down, so this constructor only returns
                // then.
                this.Run();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
            }
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.LoaderOptimizationAttribute(System.LoaderOptimization.MultiDomainHost)]
        public static void Main()
        {
            try
            {
                // Check is false when another copy is already running.
                if (!SingleApplicationInstance.Instance.Check())
                {
                    Current.Shutdown();
                }
                MainApp = new Zalverex.QCamera.Main.App();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // With OnExplicitShutdown, closing the splash or any other window never ends the app;
            // only an explicit Shutdown does.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            ShowSplasher();
            base.OnStartup(e);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // Only the inner exception's message is logged. If there is no inner exception,
                // the resulting exception is caught and written to Common.log.
                LogService.Error(((Exception)e.ExceptionObject).InnerException.Message);
            }
            catch (Exception exc)
            {
                File.AppendAllText(JalteVioCommon.ConfigRootPath + "\\Common.log", "UnhandledException--" + exc.Message + "\r\n");
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                LogService.Error(e.Exception.Message);
            }
            catch (Exception exc)
            {
                File.AppendAllText(JalteVioCommon.ConfigRootPath + "\\Common.log", "App_DispatcherUnhandledException--" + exc.Message + "\r\n");
            }
        }

        /// <summary>
        /// 应用程序启动：启动所有服务
        /// </summary>
        public void Startup()
        {
            try
            {
                // The order matters: folders are created before the settings that point into them,
                // and the camera is chosen last. Any exception stops the remaining steps without
                // notice.
                this.CreateTemplateFolder();
                this.CreateCustomerResouceFolder();
                this.CreateWebcamResourceFolder();
                this.LoadServices();
                this.LoadDocCamera();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 加载所有服务
        /// </summary>
        private void LoadServices()
        {
            //初始化SettingService
            SettingService.SetFile(JalteVioCommon.ConfigRootPath + "\\Config.ini");
            // A missing language is written back as English, so later runs read a stored value.
            String language = SettingService.Get("General", "Language", String.Empty);
            if (String.IsNullOrWhiteSpace(language))
            {
                SettingService.Set("General", "Language", "English");
                language = "English";
            }

            ResService.LoadLanguageFile(language);

            String Trial = SettingService.Get("Activation", "Trial", String.Empty);
            String Remind = SettingService.Get("Activation", "Remind", String.Empty);
            String RunTime = SettingService.Get("Activation", "RunTime", String.Empty);
            // Activation defaults are written only when the key is missing. RunTime stores the
            // encrypted time of the first run.
            if (String.IsNullOrWhiteSpace(Trial))
            {
                SettingService.Set("Activation", "Trial", "False");
            }
            if (String.IsNullOrWhiteSpace(Remind))
            {
                SettingService.Set("Activation", "Remind", "true");
            }
            if (String.IsNullOrWhiteSpace(RunTime))
            {
                SettingService.Set("Activation", "RunTime", JalteVioCommon.EncryptDES(DateTime.Now.ToString()));
            }

            // Settings are kept per Windows user; for example, the user "teacher" reads section
            // "Config-teacher".
            String MediaDirectoryPath = SettingService.Get("Config-" + Environment.UserName, "DirectoryPath", String.Empty);
            // A saved folder that no longer exists is reset to WebcamResourceRootPath. An empty
            // entry falls back to that default without being written.
            if (MediaDirectoryPath != "")
            {
                if (!Directory.Exists(MediaDirectoryPath))
                {
                    SettingService.Set("Config-" + Environment.UserName, "DirectoryPath",
                        JalteVioCommon.WebcamResourceRootPath);
                    MediaDirectoryPath = SettingService.Get("Config-" + Environment.UserName, "DirectoryPath",
                        JalteVioCommon.WebcamResourceRootPath);
                }
            }
            else
            {
                MediaDirectoryPath = SettingService.Get("Config-" + Environment.UserName, "DirectoryPath",
                    JalteVioCommon.WebcamResourceRootPath);
            }
            if (!Directory.Exists(MediaDirectoryPath))
            {
                Directory.CreateDirectory(MediaDirectoryPath);
            }
            ResourcePanel.InitMonitorDirectory = MediaDirectoryPath;
            SystemResourcePanel.InitResourceDirectory = AppPath + "Demo_Material\\Resources";

            if (SettingService.Get("Config-" + Environment.UserName, "Time", String.Empty) == "")
            {
                SettingService.Set("Config-" + Environment.UserName, "Time", "0,0,5");
            }
            if (SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", String.Empty) == "")
            {
                SettingService.Set("Config-" + Environment.UserName, "ImagePrefix", String.Empty);
            }
            if (SettingService.Get("Config-" + Environment.UserName, "ImageType", String.Empty) == "")
            {
                SettingService.Set("Config-" + Environment.UserName, "ImageType", ".Png");
            }

            // ImageSize defaults to 200. A non-numeric value makes Convert throw, and Startup's
            // catch then skips every later step.
            JalteVioCommon.DefaultSize = Convert.ToDouble(SettingService.Get("Config-" + Environment.UserName,
                "ImageSize", "200"));

            List<String> audioList = CameraDeviceManager.GetAllAudio();
            Boolean flag = false;
            // The saved microphone is kept if it is still present; otherwise the first device
            // found is stored. With no devices, nothing changes.
            String micName = SettingService.Get("Config-" + Environment.UserName, "Microphone", String.Empty);
            if (micName == "")
            {
                if (audioList.Count > 0)
                {
                    SettingService.Set("Config-" + Environment.UserName, "Microphone", audioList[0]);
                }
            }
            else
            {
                for (int i = 0; i < audioList.Count; i++)
                {
                    if (audioList[i].ToString() == micName)
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag && audioList.Count > 0)
                {
                    SettingService.Set("Config-" + Environment.UserName, "Microphone", audioList[0]);
                }
            }

            // A camera is stored only when none is saved yet; an existing name is not checked
            // against the devices.
            if (SettingService.Get("Config-" + Environment.UserName, "Webcamera Name", String.Empty) == "")
            {
                List<string> camaeraNameList = CameraDeviceManager.GetAllWebcamName();
                if (camaeraNameList.Count > 0)
                {
                    SettingService.Set("Config-" + Environment.UserName, "Webcamera Name", camaeraNameList[0]);
                }
            }

            if (SettingService.Get("Config-" + Environment.UserName, "ShowVideoSavedWindow", String.Empty) == "")
            {
                SettingService.Set("Config-" + Environment.UserName, "ShowVideoSavedWindow", "true");
            }
        }

        public string AppPath
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        #region 文件文件夹 used for open/close board file

        /// <summary>
        /// Folder name of the temperary folder
        /// </summary>
        public string TempFolderName
        {
            get
            {
                return tempFolderName;
            }
            set
            {
                tempFolderName = value;
            }
        }

        /// <summary>
        /// Create the temperary saving folder
        /// </summary>
        private void CreateTemplateFolder()
        {
            // This folder under AppData is wiped and recreated empty, with media and slides
            // subfolders, on every start. If deletion fails, a warning is shown and creation
            // continues over the existing folder.
            tempFolderName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ZalverexBoard\\Demo_Material\\ZalverexBoardFile";

            if (!Directory.Exists(tempFolderName))
            {
                Directory.CreateDirectory(tempFolderName);
                Directory.CreateDirectory(tempFolderName + "\\media");
                Directory.CreateDirectory(tempFolderName + "\\slides");
            }
            else
            {
                DeleteTemplateFolder();
                Directory.CreateDirectory(tempFolderName);
                Directory.CreateDirectory(tempFolderName + "\\media");
                Directory.CreateDirectory(tempFolderName + "\\slides");
            }
        }

        /// <summary>
        /// Delete the temporary saving folder
        /// </summary>
        private void DeleteTemplateFolder()
        {
            if (tempFolderName != string.Empty)
            {
                try
                {
                    Directory.Delete(tempFolderName, true);
                }
                catch (Exception ex)
                {
                    QMessageBox.Show(ex.Message, "Warning",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// 创建自定义素材库文件夹
        /// </summary>
        private void CreateCustomerResouceFolder()
        {
            String rootPath = JalteVioCommon.CustomerResourceFolderPath;
            String path = JalteVioCommon.CustomerResourceFilePath;
            try
            {
                if (!Directory.Exists(rootPath))
                {
                    Directory.CreateDirectory(rootPath);
                }

                CreateCustomerResourceIndexFile(path);
            }
            catch (Exception ex)
            {
                QMessageBox.Show(ex.Message, "Warning",
                     MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 创建自定义素材库索引文件
        /// </summary>
        /// <param name="path"></param>
        private void CreateCustomerResourceIndexFile(String path)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // test if the file exist, if not create a new xml file of it
            if (!File.Exists(path))
            {
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                xmlDoc.AppendChild(xmldecl);

                XmlElement resourceElement = xmlDoc.CreateElement("", "Resources", "");
                resourceElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                resourceElement.SetAttribute("Name", "My Resources");
                xmlDoc.AppendChild(resourceElement);

                xmlDoc.Save(path);
            }
        }

        /// <summary>
        /// 创建示教笔记文件夹
        /// </summary>
        private void CreateWebcamResourceFolder()
        {
            try
            {
                // DoNotVerify returns the path even when the folder does not exist, which is why
                // it is created here.
                String webcamneRootPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.DoNotVerify);

                if (!Directory.Exists(webcamneRootPath))
                {
                    Directory.CreateDirectory(webcamneRootPath);
                }

                if (!Directory.Exists(JalteVioCommon.WebcamResourceRootPath))
                {
                    Directory.CreateDirectory(JalteVioCommon.WebcamResourceRootPath);
                }
            }
            catch (Exception ex)
            {
                QMessageBox.Show(ex.Message, "Warning",
                     MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion

        private void LoadDocCamera()
        {
            CameraDeviceManager.GetInstance();
            LogService.Info("CameraDeviceManager中默认设备为：" + CameraDeviceManager.currentDocCamaraName);
            CameraDeviceManager.LogAllCameraDevice();
            // The first name in zalverexCamera that exists as a device becomes the document
            // camera. If none match, the previous default is kept.
            if (zalverexCamera == null)
            {
                return;
            }
            foreach (String name in zalverexCamera)
            {
                if (CameraDeviceManager.IsExistCameraDevice(name))
                {
                    CameraDeviceManager.currentDocCamaraName = name;
                    LogService.Info("当前指定展台为" + name);
                    return;
                }
            }
        }

        /// <summary>
        /// 创建欢迎界面
        /// </summary>
        public static void ShowSplasher()
        {
            Splasher.SplashWindow = new SplasherWindowUI();
            Splasher.Show();
            // Blocks the UI thread for 500 ms so the splash stays visible for at least that long.
            System.Threading.Thread.Sleep(500);
        }
    }
}
