/*
 * Wraps calls to a web service rooted at a caller-supplied base URL. Two GET checks read the whole
 * UTF-8 reply and count it as success when it contains "true". The other three methods upload a
 * file, upload an image tagged with a product id, and post a product's metadata as a form. Each
 * method appends a fixed path to the base URL exactly as given, so a base ending in "/" produces a
 * double slash. The methods are static and share no state. Network failures and non-success HTTP
 * statuses surface to the caller as exceptions, such as WebException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Specialized;

namespace Zalverex.QCamera.Main.Controls
{
    public class DradaRenResHelp
    {
        /// <summary>
        /// Null user names are sent as an empty username. Escaping keeps characters such as &amp;
        /// or = from splitting the query string. The check is case-insensitive: "True" or a JSON
        /// body like {"valid":true} returns true, while an empty body or "false" returns false.
        /// </summary>
        public static bool ValidateUser(string strURL, string strUser)
        {
            string strValue = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(
                string.Format("{0}/flowinterface/Zalverex_Flow_ValidateUser.ashx?username={1}",
                strURL, Uri.EscapeDataString(strUser ?? string.Empty)));
            request.Method = "GET";
            WebResponse response = request.GetResponse();
            StreamReader myStreamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            strValue = myStreamReader.ReadToEnd();
            // The whole body has already been read, so closing the response here does not cut off
            // the reader's result.
            response.Close();
            myStreamReader.Close();

            if (string.IsNullOrEmpty(strValue))
            {
                return false;
            }

            if (strValue.ToLower().Contains("true"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Calls the same endpoint as ValidateUser with an extra oldpassword parameter. Both values
        /// are escaped, and null becomes an empty string. The result uses the same case-insensitive
        /// "true" test.
        /// </summary>
        public static bool ValidateUserPassword(string strURL, string strUser, string strPwd)
        {
            string strValue = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(
                string.Format("{0}/flowinterface/Zalverex_Flow_ValidateUser.ashx?username={1}&oldpassword={2}",
                strURL, Uri.EscapeDataString(strUser ?? string.Empty), Uri.EscapeDataString(strPwd ?? string.Empty)));
            request.Method = "GET";
            WebResponse response = request.GetResponse();
            StreamReader myStreamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            strValue = myStreamReader.ReadToEnd();
            response.Close();
            myStreamReader.Close();

            if (string.IsNullOrEmpty(strValue))
            {
                return false;
            }

            if (strValue.ToLower().Contains("true"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// WebClient.UploadFile sends the local file at strFileName as a multipart POST. It throws
        /// if the file cannot be read.
        /// </summary>
        public static string UploadFile(string strURL, string strFileName)
        {
            string strValue = string.Empty;
            WebClient myWebClient = new WebClient();
            byte[] responseArray = myWebClient.UploadFile(
                string.Format("{0}/flowinterface/Zalverex_Flow_Upload.ashx?post=file", strURL),
                "POST", strFileName);

            // The reply bytes are decoded with Encoding.Default rather than the UTF-8 used by
            // InsertProduct.
            return Encoding.Default.GetString(responseArray);
        }

        /// <summary>
        /// The product id goes in the pID query parameter. The server's reply is discarded, so only
        /// an exception signals failure.
        /// </summary>
        public static void UploadImage(string strURL, string strImage, int intProductId)
        {
            WebClient myWebClient = new WebClient();
            myWebClient.UploadFile(string.Format("{0}/flowinterface/Zalverex_Flow_Upload.ashx?post=image&pID={1}", strURL, intProductId),
                "POST", strImage);
        }

        /// <summary>
        /// UploadValues with "POST" sends the fields form-urlencoded. The language and filesize
        /// numbers are sent as their ToString text, and the reply is returned decoded as UTF-8.
        /// </summary>
        public static string InsertProduct(string strURL, string strFileName, string strTitle, string strFull, string strShort,
                                          string strTags, string strType, string strGrade, string strSubject, string strStandard,
                                          int intLanguage, string strUserName, string strOldFileName, string strFileType, long lngFileSize)
        {
            string strValue = string.Empty;
            WebClient webClient = new WebClient();
            NameValueCollection vals = new NameValueCollection();
            vals.Add("filename", strFileName);
            vals.Add("title", strTitle);
            vals.Add("full_description", strFull);
            vals.Add("short_description", strShort);
            vals.Add("search_tags", strTags);
            vals.Add("res_type", strType);
            vals.Add("grade", strGrade);
            vals.Add("subject", strSubject);
            vals.Add("standard", strStandard);
            vals.Add("language", intLanguage.ToString());
            vals.Add("username", strUserName);
            vals.Add("oldfilename",strOldFileName);
            vals.Add("filetype", strFileType);
            vals.Add("filesize", lngFileSize.ToString());

            byte[] responseArray = webClient.UploadValues(string.Format("{0}/flowinterface/zalverex_flow_insertproduct.ashx", strURL), "POST", vals);
            return Encoding.UTF8.GetString(responseArray);
        }
    }
}
