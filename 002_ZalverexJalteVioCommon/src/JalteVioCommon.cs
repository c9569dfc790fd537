using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Paths, camera sizes and small helpers shared by every part. Settings and logs live under
    /// the user's application-data folder, in the ZalverexBoard folder that App also uses.
    /// </summary>
    public static class JalteVioCommon
    {
        /// <summary>Pixel size the camera is asked for; MainWindow sets it per device.</summary>
        public static int CameraRatioWidth = 640;
        public static int CameraRatioHeight = 480;

        /// <summary>Size of the camera picture on the canvas; MainWindow fits it to the diagram.</summary>
        public static double CameraDisplayWidth = 640;
        public static double CameraDisplayHeight = 480;

        /// <summary>Default size of an inserted image (App sets it from the ImageSize setting).</summary>
        public static double DefaultSize = 200;

        /// <summary>
        /// Holds Config.ini and Common.log. The folder is created on first use, so the log
        /// fallback works before App has made any folder.
        /// </summary>
        public static string ConfigRootPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalverexBoard");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Root of the user's own resource library. Category folder paths ("\Math\Algebra") are
        /// appended to it, and its index file sits in it, which is why an export of a copied
        /// category folder removes CustomerResourcesIndex.xml from the copy.
        /// </summary>
        public static string CustomerResourceRootPath
        {
            get { return Path.Combine(ConfigRootPath, "CustomerResources"); }
        }

        /// <summary>The folder App creates for the library; the index file is inside it.</summary>
        public static string CustomerResourceFolderPath
        {
            get { return CustomerResourceRootPath; }
        }

        public static string CustomerResourceFilePath
        {
            get { return Path.Combine(CustomerResourceFolderPath, "CustomerResourcesIndex.xml"); }
        }

        /// <summary>
        /// Default folder for captured pictures and videos, inside My Pictures, which App creates
        /// before this folder.
        /// </summary>
        public static string WebcamResourceRootPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.DoNotVerify), "QCamera"); }
        }

        /// <summary>
        /// Counterpart of ActivationHelper.DecryptDES: DES with the same key and IV, Base64 output.
        /// </summary>
        public static string EncryptDES(string encryptString)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes("CHANGEME");
                byte[] rgbIV = rgbKey;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
                return encryptString;
            }
        }

        /// <summary>
        /// Gives the "vid_xxxx&amp;pid_xxxx" part of a device path such as
        /// \\?\usb#vid_eb1a&amp;pid_279e&amp;mi_00#..., or an empty string when it has none.
        /// </summary>
        public static void GetUSB_Pid_Vid(string devicePath, out string pidVid)
        {
            Match m = Regex.Match(devicePath ?? string.Empty, @"vid_[0-9a-f]{4}&pid_[0-9a-f]{4}", RegexOptions.IgnoreCase);
            pidVid = m.Success ? m.Value : string.Empty;
        }

        /// <summary>Parses a colour setting such as "#FFFF0000" or "Red".</summary>
        public static Color ToColor(string color)
        {
            return (Color)ColorConverter.ConvertFromString(color);
        }
    }
}
