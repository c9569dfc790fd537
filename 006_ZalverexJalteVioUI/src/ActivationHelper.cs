/*
 * Decides at startup whether the application may run, using a License.lic file and an RSA public
 * key kept in the Update subfolder of the base directory. IsLicensed decrypts the file through
 * GetLicenseData, rejects a wrong product code and works out the days left; CheckLicense turns
 * that into a bool. Activation maps the license type and days left to a result code, and that code
 * picks which dialog to show. Machine binding compares the first twelve characters of the
 * license's computer code with this machine's adapter addresses, after digits are mapped to
 * letters the same way GetComputerCode maps them. State is held in static fields that persist
 * between calls, and AppCount is overwritten whenever IsLicensed accepts a file.
 */
using Microsoft.Win32;
using OpenSSL.Core;
using OpenSSL.Crypto;
using Zalverex.JalteVio.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using RSA = OpenSSL.Crypto.RSA;
namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// Holds the decrypted license fields in file order. MaxMobilesNum starts at 10, and
    /// GetLicenseData also substitutes 10 when the field is empty or zero.
    /// </summary>
    public class LicenseData
    {
        public string ComputerCode;
        public string SerialNum;
        /// <summary>
        /// Stays DateTime.MinValue when the license's date field is empty, and IsLicensed then
        /// counts days from the stored RunTime setting instead.
        /// </summary>
        public DateTime LoginDate;
        public int EffectivePeriod;
        public int LicType;
        public string ProductCode;
        public int MaxMobilesNum = 10;
    }
    public class ActivationHelper
    {
        /// <summary>
        /// blTrial and blLicense are static, so values set by one Activation call carry into the
        /// next.
        /// </summary>
        private static bool blTrial = false;
        private static bool blLicense = false;
        private static string appPath = "";
        /// <summary>
        /// Stays 10 until IsLicensed accepts a license and copies MaxMobilesNum into it; Activation
        /// passes it to the trial dialog.
        /// </summary>
        public static int AppCount = 10;

        /// <summary>
        /// Returns VL_NoError only when both files exist and the text decrypts and parses with the
        /// expected or an empty product code. licFileDir must end in a separator because the file
        /// names are appended directly. leftDays is written only on success.
        /// </summary>
        private static VL_RetCode IsLicensed(string licFileDir, ref LicenseData ld, ref int leftDays)
        {
            VL_RetCode ret = VL_RetCode.VL_NoError;
            string licPath = licFileDir + @"License.lic";
            string pemPath = licFileDir + @"publicSharp.pem";
            if (!File.Exists(licPath))
            {
                ret = VL_RetCode.VL_License_File_Not_Exist;
                return ret;
            }
            if (!File.Exists(pemPath))
            {
                ret = VL_RetCode.VL_Public_Key_File_Not_Exist;
                return ret;
            }

            string txt = File.ReadAllText(licPath);
            ld = GetLicenseData(pemPath, txt);
            // An empty product code passes here, but Activation's enterprise branch still requires
            // the exact code.
            if (ld == null || (ld.ProductCode != "QCamera" && !string.IsNullOrEmpty(ld.ProductCode)))
            {
                ret = VL_RetCode.VL_Illegal_License_file;
                return ret;
            }
            AppCount = ld.MaxMobilesNum;

            if (ld.LoginDate == DateTime.MinValue)
            {
                // The RunTime setting is decrypted and parsed, and DateTime.Parse throws when the
                // result is not a date. The round trip through ToLongDateString drops the time of
                // day, so the difference counts whole calendar days. For example, a 30-day period
                // that started 10 days ago gives 20, and one that started 31 days ago gives -1.
                DateTime dLast = DateTime.Parse(DateTime.Parse(DecryptDES(SettingService.Get("Activation", "RunTime", ""))).ToLongDateString());
                int ltDiff = (DateTime.Parse(DateTime.Now.ToLongDateString()) - dLast).Days;
                leftDays = ld.EffectivePeriod - ltDiff; //still left days
            }
            else
            {
                // Both dates are cut to midnight, so a license dated earlier today still has the
                // full EffectivePeriod left.
                DateTime curDate = DateTime.Parse(DateTime.Now.ToLongDateString());
                DateTime oDate = DateTime.Parse(ld.LoginDate.ToLongDateString());
                int ltDiff = (curDate - oDate).Days;
                leftDays = ld.EffectivePeriod - ltDiff; //still left days
            }

            return ret;
        }

        /// <summary>
        /// Base64-decodes the text and recovers the plain bytes with the public key using PKCS#1
        /// padding. It decodes them with the system default code page and splits on character 20.
        /// The fields come in order as computer code, serial, date (invariant culture, may be
        /// empty), period, type, product code and mobile count. Any exception is logged, and the
        /// method returns whatever ld held at that point: null if the failure came before the
        /// object was built, or a partly filled object if it came after.
        /// </summary>
        private static LicenseData GetLicenseData(string pemPath, string txt)
        {
            LicenseData ld = null;
            try
            {
                using (var pub = CryptoKey.FromPublicKey(BIO.File(pemPath, "r"), null).GetRSA())
                {
                    var orginalText = pub.PublicDecrypt(Convert.FromBase64String(txt), RSA.Padding.PKCS1);

                    string[] ss = Encoding.Default.GetString(orginalText).Split(Convert.ToChar(20));
                    ld = new LicenseData { ComputerCode = ss[0], SerialNum = ss[1] };
                    if (ss[2] != "")
                    {
                        ld.LoginDate = Convert.ToDateTime(ss[2], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    ld.EffectivePeriod = int.Parse(ss[3]);
                    ld.LicType = int.Parse(ss[4]);
                    ld.ProductCode = ss[5];
                    // An empty or "0" count falls back to 10, the same default as LicenseData and
                    // GetMaxMobile.
                    if (ss[6] == "" || ss[6] == "0")
                    {
                        ld.MaxMobilesNum = 10;
                    }
                    else
                    {
                        ld.MaxMobilesNum = int.Parse(ss[6]);
                    }
                }
                return ld;
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
                return ld;
            }
        }

        /// <summary>
        /// check whether App is authorized by offical license file or trial
        /// </summary>
        /// <param name="licFileDir">dir of license.lic and publicSharp.pem</param>
        /// <param name="ld">what is in license.lic</param>
        /// <param name="leftDays">left days for decrypted license.lic or left days for trial</param>
        /// <returns></returns>
        public static bool CheckLicense(string licFileDir, ref LicenseData ld, ref int leftDays)
        {
            return IsLicensed(licFileDir, ref ld, ref leftDays) == VL_RetCode.VL_NoError;
        }

        /// <summary>
        /// Result codes: 0 valid enterprise license, 1 expired evaluation, 2 evaluation with at
        /// most 5 days left, 3 with 6–60 days, 4 with more than 60 days, 5 check failed, 6 expired
        /// enterprise, 7 enterprise for another machine or product. Any other LicType leaves the
        /// code at 0 and blLicense unchanged. The method returns true when the enterprise license
        /// is valid or a trial is in effect.
        /// </summary>
        public static bool Activation()
        {
            appPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // A trailing backslash is added so "Update\" can be appended directly.
            if (appPath.LastIndexOf(@"\") != (appPath.Length - 1))
                appPath += @"\";

            string strDir = appPath + @"Update\";

            // Convert.ToBoolean throws if the stored setting is not "true" or "false" text.
            blTrial = Convert.ToBoolean(SettingService.Get("Activation", "Trial", "false"));
            bool blRemind = Convert.ToBoolean(SettingService.Get("Activation", "Remind", "false"));

            int returnType = 0;
            int leftDays = 0;
            LicenseData ld = null;
            bool ret = CheckLicense(strDir, ref ld, ref leftDays);
            if (ret)
            {
                switch (ld.LicType)
                {
                    case 0://EvalLicense
                        // Worked example: leftDays -1 gives 1, 5 gives 2, 6 and 60 give 3, and 61
                        // gives 4.
                        if (leftDays < 0)     //TestDays
                        {
                            //试用过期
                            returnType = 1;
                        }
                        else
                        {
                            if (leftDays <= 5)
                            {
                                returnType = 2;
                            }
                            else if (leftDays <= 60)
                            {
                                returnType = 3;//60 days
                            }
                            else
                            {
                                returnType = 4;//over than 60 days
                            }
                        }
                        break;
                    case 1://EnterPriseLicense:
                        if (leftDays >= 0)
                        {
                            // This check is stricter than IsLicensed, since it needs a matching
                            // adapter address and the exact product code, not an empty one.
                            if (CheckMacAddr(ld.ComputerCode)
                                && ld.ProductCode== "QCamera")
                            {
                                returnType = 0;
                                blLicense = true;
                            }
                            else
                            {
                                returnType = 7;
                                blLicense = false;
                            }
                        }
                        else
                        {
                            //企业证书已经过期
                            returnType = 6;
                            blLicense = false;
                        }
                        break;
                }
            }
            else
            {
                //证书验证失败
                returnType = 5;
                blLicense = false;
            }

            // The failure codes clear blTrial, so the result rests on blLicense alone. Codes 5, 6
            // and 7 have just cleared it, while 1 and 4 keep its previous value, which is false on
            // the first call.
            switch (returnType)
            {
                case 1:
                case 4:
                case 5:
                case 6:
                case 7:
                    blTrial = false;
                    QDialog failureDialog = new QDialog();
                    // The UCFailure constructor attaches itself to the dialog, so the instance
                    // needs no variable.
                    new UCFailure(failureDialog);
                    failureDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    failureDialog.ShowDialog();
                    break;
                case 2:
                    // Code 2 runs as a trial regardless. The reminder appears only while the
                    // Remind setting is true, and the dialog's WriteRemain callback stores the new
                    // value.
                    blTrial = true;
                    if (blRemind)
                    {
                        QDialog deactivationDialog = new QDialog();
                        UCRemain ucRemain = new UCRemain(deactivationDialog);
                        ucRemain.RemainDays = leftDays;
                        ucRemain.InitUI();
                        ucRemain.WriteRemain += (remain) =>
                        {
                            SettingService.Set("Activation", "Remind", remain.ToString());
                            blTrial = true;
                        };
                        deactivationDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        deactivationDialog.ShowDialog();
                    }
                    break;
                case 3:
                    // The offer is skipped once a trial was accepted. Choosing Trial persists the
                    // flag and sets blTrial, so this call returns true. Closing any other way
                    // leaves blTrial false.
                    if (!blTrial)
                    {
                        QDialog trailDialog = new QDialog();
                        UCTrail uCTrail = new UCTrail(trailDialog);
                        uCTrail.AppsCount = ActivationHelper.AppCount;
                        uCTrail.TrialDays = leftDays;
                        uCTrail.InitUI();
                        uCTrail.WriteTrial += () =>
                        {
                            SettingService.Set("Activation", "Trial", "True");
                            blTrial = true;
                        };
                        trailDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        trailDialog.ShowDialog();
                    }
                    break;
                case 0:
                    break;
                default:
                    break;
            }
            if (blLicense || blTrial)
                blLicense = true;
            return blLicense;
        }

        //获得磁盘ID  
        private static string GetDiskSN()
        {
            // Returns the volume serial number of logical disk C: from WMI, or null when no such
            // disk is listed.
            using (ManagementClass cimobject1 = new ManagementClass("win32_logicaldisk"))
            {
                using (ManagementObjectCollection moc = cimobject1.GetInstances())
                {
                    foreach (ManagementObject mo in moc)
                    {
                        if (mo["DeviceID"].ToString() == "C:")
                        {
                            return mo["VolumeSerialNumber"].ToString();
                        }
                    }
                }
            }
            return null;
        }


        private static string GetMacAddr()
        {
            // Returns the address of the first IP-enabled adapter in WMI enumeration order, or
            // null when there is none, so the result depends on that order.
            using (ManagementClass MC = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                using (ManagementObjectCollection Moc = MC.GetInstances())
                {
                    foreach (ManagementObject MO in Moc)
                    {
                        if ((bool)MO["IPEnabled"] == true)
                        {
                            return MO["MacAddress"].ToString();
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Repeats the decoding done by GetLicenseData but catches nothing and checks no product
        /// code. A missing file or malformed text throws to the caller. licFileDir must end in a
        /// separator.
        /// </summary>
        public static int GetMaxMobile(string licFileDir)
        {
            int maxMobile = 10;
            string licPath = licFileDir + @"License.lic";
            string pemPath = licFileDir + @"publicSharp.pem";
            string txt = File.ReadAllText(licPath);
            using (var pub = CryptoKey.FromPublicKey(BIO.File(pemPath, "r"), null).GetRSA())
            {
                var orginalText = pub.PublicDecrypt(Convert.FromBase64String(txt), RSA.Padding.PKCS1);
                string[] ss = Encoding.Default.GetString(orginalText).Split(Convert.ToChar(20));
                if (ss[6] == "" || ss[6] == "0")
                {
                    maxMobile = 10;
                }
                else
                {
                    maxMobile = int.Parse(ss[6]);
                }
            }
            return maxMobile;
        }
        /// <summary>
        /// 获得机器吗
        /// </summary>
        /// <returns></returns>
        public static string GetComputerCode()
        {
            // Builds a 25-letter code from the MAC and C: volume serial, and returns an empty
            // string when either is unavailable. The MAC always leads, which is what CheckMacAddr
            // relies on.
            string guid = "";
            string mac = GetMacAddr();
            string sn = GetDiskSN();
            if (mac == null || sn == null)
            {
                return guid;
            }
            mac = mac.Replace(":", "");

            guid = mac + sn;
            //不足补位25位
            //三个位为一组
            int diff = 25 - guid.Length;
            // Short input is padded between MAC and serial with letters stepping by three from
            // 'A'. For example, a 12-character MAC plus an 8-character serial gives a diff of 5
            // and the padding "ADGJM". From i=9 the code passes 'Z', so 92 is reflected to
            // 180-92=88, which is 'X'.
            if (diff > 0)
            {
                string str = "";
                for (int i = 0; i < diff; i++)
                {
                    char c = Convert.ToChar((65 + i * 3));
                    //如果加减之后的超过字母
                    if (c > 90)
                        c = Convert.ToChar(180 - c);
                    str += c.ToString();
                }
                guid = mac + str + sn;
            }
            else
            {
                // Longer input is truncated to 25, keeping the MAC at the front.
                guid = guid.Substring(0, 25);
            }

            guid = guid.ToUpper();
            // Digits map to letters, '0'→'A' through '9'→'J', so the code holds only letters. For
            // example, "001A" becomes "AABA".
            for (int i = 0; i < 25; i++)
            {
                var p = guid[i];
                if (p >= 48 && p <= 57)
                {
                    char key = Convert.ToChar(65 + p - 48);
                    guid = guid.Remove(i, 1);
                    guid = guid.Insert(i, key.ToString());
                }
            }
            // Splits the 25 letters into five hyphenated groups of five.
            guid = string.Format("{0}-{1}-{2}-{3}-{4}", guid.Substring(0, 5),
                guid.Substring(5, 5), guid.Substring(10, 5), guid.Substring(15, 5), guid.Substring(20, 5));
            return guid;
        }

        /// <summary>
        /// 检测混合Mac值
        /// </summary>
        /// <param name="lic"></param>
        /// <returns></returns>
        public static bool CheckMacAddr(string lic)
        {
            // Collects every adapter's address, not just IP-enabled ones, normalized like
            // GetComputerCode and without duplicates. Adapters with no address or one shorter than
            // 12 characters throw and are skipped by the empty catch.
            List<string> macs = new List<string>();
            using (ManagementClass MC = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                using (ManagementObjectCollection Moc = MC.GetInstances())
                {
                    foreach (ManagementObject MO in Moc)
                    {
                        try
                        {
                            string mac = MO["MacAddress"].ToString();
                            mac = mac.Replace(":", "");
                            mac = mac.ToUpper();
                            for (int i = 0; i < 12; i++)
                            {
                                var p = mac[i];
                                if (p >= 48 && p <= 57)
                                {
                                    char key = Convert.ToChar(65 + p - 48);
                                    mac = mac.Remove(i, 1);
                                    mac = mac.Insert(i, key.ToString());
                                }
                            }
                            if (!macs.Contains(mac))
                                macs.Add(mac);
                        }
                        catch { }
                    }
                }
            }
            if (macs.Count == 0)
                return false;
            // Removing the hyphens and keeping 12 characters recovers the MAC part. For example,
            // 00:1A:2B:3C:4D:5E becomes "AABACBDCEDFE". Substring throws if lic has fewer than 12
            // characters.
            string newLic = lic.Replace("-", "");
            newLic = newLic.Substring(0, 12);
            return macs.Contains(newLic);
        }

        /// <summary>
        /// Base64-decodes the input and decrypts it with DES in its default mode, using the same
        /// fixed UTF-8 bytes as key and IV. On any failure it returns the input unchanged, so plain
        /// stored text passes through.
        /// </summary>
        public static string DecryptDES(string decryptString)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes("CHANGEME");
                byte[] rgbIV = rgbKey;
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                return decryptString;
            }
        }
    }
}
