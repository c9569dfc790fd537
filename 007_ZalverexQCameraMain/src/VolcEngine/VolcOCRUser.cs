/*
 * Sends a local image file to an OCR endpoint and turns the JSON reply into PaddleOCRSharp text
 * blocks. OCR_Recog checks the 6 MiB size limit, re-encoding an oversized non-JPEG file as JPEG,
 * then awaits SendOCRRequest. That method Base64-encodes the file into a form body and sends it
 * through Signer using the static AK and SK. Error replies are reduced to a message for
 * errorCallback and any other reply goes unchanged to callback; ParseResult is the separate step
 * that converts that reply into blocks, box points and newline-joined text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using PaddleOCRSharp;

namespace VolcEngine
{
    /// <summary>
    /// 对接火山识图
    /// </summary>
    public class VolcOCRUser
    {
        /// <summary>
        /// Read once when the type is first used; only the scheme and authority of this value are
        /// used, since the request path is always /.
        /// </summary>
        public static string OCR_URL = ConfigurationManager.AppSettings["VolcOCR_Url"] ?? "https://visual.volcengineapi.com";

        // 开通服务后可跳转控制台信任和秘钥页面获取AK。SK，如果没有账号，邀请链接 https://console.volcengine.com/iam/identitymanage
        public static string AK = ""; 
        /// <summary>
        /// AK and SK are read on every request, so they must be assigned before OCR_Recog is
        /// called.
        /// </summary>
        public static string SK = "";

        /// <summary>
        /// OCR识别并返回OCR结果
        /// </summary>
        public static void OCR_Recog(string strPicFilePath, Action<string> callback, Action<string> errorCallback)
        {
            // Runs on a thread-pool thread, so both callbacks fire off the UI thread and WPF
            // callers must marshal. An exception thrown inside this task is passed to errorCallback.
            Task.Run(async () =>
            {
                try
                {
                FileInfo picFile = new FileInfo(strPicFilePath);
                // JPEG is detected by file extension only.
                bool bIsJpeg = picFile.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || picFile.Extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase);

                //超过6M，压缩一下，图片分辨率要在15760 * 15760以下
                if (!bIsJpeg && picFile.Length > 6 * 1024 * 1024)
                {
                    // Re-encodes the image as JPEG into a uniquely named temp file, whose path
                    // then replaces the original for the upload.
                    string compressedPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".jpg");
                    using (Image image = Image.FromFile(strPicFilePath))
                    {
                        image.Save(compressedPath, ImageFormat.Jpeg);
                    }
                    strPicFilePath = compressedPath;
                    FileInfo compressedFile = new FileInfo(strPicFilePath);
                    // The re-encoded file can still exceed 6 MiB (6,291,456 bytes); then the same
                    // error text as for large JPEGs is reported and nothing is sent.
                    if (compressedFile.Length > 6 * 1024 * 1024)
                    {
                        errorCallback?.Invoke("LimitExceeded.TooLargeFileError");
                        return;
                    }
                }
                else if(bIsJpeg && picFile.Length > 6 * 1024 * 1024)
                {
                    // JPEG files over the limit are rejected rather than re-encoded.
                    errorCallback?.Invoke("LimitExceeded.TooLargeFileError");
                    return;
                }
                

                string strRes = await SendOCRRequest(strPicFilePath);

                // Error replies are detected by the quoted substring "Error"; SendOCRRequest
                // renames a message key to Error so failed HTTP responses match too. A reply with
                // neither ResponseMetadata.Error.Message nor a top-level Error key triggers no
                // callback.
                if (strRes.Contains("\"Error\""))
                {
                    JObject jsonHead = JObject.Parse(strRes);

                    if (jsonHead.ContainsKey("ResponseMetadata"))
                    {
                        JObject meta = (JObject)jsonHead["ResponseMetadata"];
                        if (meta.ContainsKey("Error"))
                        {
                            JObject error = (JObject)meta["Error"];
                            if (error.ContainsKey("Message"))
                            {
                                string strError = "Error Message:" + error["Message"].ToString();
                                errorCallback?.Invoke(strError);
                            }
                        }
                    }
                    else if (jsonHead.ContainsKey("Error"))
                    {
                        string strError = "Error Message:" + jsonHead["Error"].ToString();
                        errorCallback?.Invoke(strError);
                    }

                }
                else
                {
                    if(callback != null)
                    {
                        callback(strRes);
                    }
                }
                }
                catch (Exception ex)
                {
                    // Exceptions from file access, image decoding, the request or JSON parsing
                    // reach errorCallback as their message.
                    errorCallback?.Invoke(ex.Message);
                }

            });

        }
        /// <summary>
        /// 发送请求
        /// </summary>
        private static async Task<string> SendOCRRequest(string strPicFilePath)
        {
            // Region, service, action and version are fixed for every call.
            string region = "cn-beijing";
            string service = "cv";
            string schema = new Uri(OCR_URL).Scheme;
            string host = new Uri(OCR_URL).Authority;
            string path = "/";
            string action = "OCRNormal";
            string version = "2020-08-26";

            // 创建签名器
            var signer = new Signer(region, service, schema, host, path, AK, SK);

            // 设置安全协议类型
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            string resultString = "";
            string errorString = "";

            // Base64 output can contain +, / and =, which SignStringEncoder turns into %2B, %2F
            // and %3D so they survive form decoding.
            string body = "approximate_pixel=0&filter_thresh=80&image_base64=" + Signer.SignStringEncoder(ToBass64FromFile(strPicFilePath)) + "&mode=default";

            // DoRequest blocks, so it runs on a pool thread; the out values are assigned by the
            // time the await completes.
            await Task.Run(() => signer.DoRequest("POST", null, body, DateTime.UtcNow, action, version, out resultString, out errorString));

            if (!string.IsNullOrEmpty(errorString))
            {
                // Renames the key so OCR_Recog's substring check flags the reply: a body like
                // {"message":"x"} becomes {"Error":"x"} and is reported as Error Message:x through
                // the top-level Error branch.
                errorString = errorString.Replace("\"message\"", "\"Error\"");
                return errorString;
            }
            else
            {
                return resultString;
            }
        }
        /// <summary>
        /// 文件内容转Base64的方法
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal static string ToBass64FromFile(string path)
        {
            string base64Str = "";
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // The whole file is read into memory at once; Base64 grows it by a third, so a 6
                // MiB image becomes an 8 MiB string.
                byte[] imgByte = new byte[fs.Length];
                fs.Read(imgByte, 0, imgByte.Length);
                base64Str = Convert.ToBase64String(imgByte);
                fs.Close();
            }
            return base64Str;
        }
        /// <summary>
        /// 生成JSON数据
        /// </summary>
        /// <returns></returns>
        internal static string GetChatReqJsonStringForHttpClient(string strPicFilePath)
        {
            // Builds the same fields as a compact JSON object instead of a form body; the template
            // always contains image_base64, so the check always passes.
            JObject reqJson = (JObject)JsonConvert.DeserializeObject("{\"image_base64\": \"\", \"approximate_pixel\": \"0\", \"mode\": \"default\"}");
            if (reqJson.ContainsKey("image_base64"))
            {
                reqJson["image_base64"] = ToBass64FromFile(strPicFilePath); //Base64编码的图像数据。编码前的图片大小不能超过6M,长宽不能超过15760,
            }

            return reqJson.ToString(Formatting.None);
        }

        /// <summary>
        /// POCR识别结果解析
        /// </summary>
        /// <param name="strJsonResult"></param>
        /// <param name="ocrResultParam"></param>
        /// <returns></returns>
        public static string ParseResult(string strJsonResult, out PaddleOCRSharp.OcrResultParam ocrResultParam)
        {
            ocrResultParam = new PaddleOCRSharp.OcrResultParam();

            JObject jsonResult = JObject.Parse(strJsonResult);
            // A reply without data yields empty text and an empty result.
            if (!jsonResult.ContainsKey("data"))
            {
                return "";
            }
            JObject data = (JObject)jsonResult["data"];
            
            // Each entry of data.line_texts becomes one block, in order.
            foreach (JToken token in (JArray)data["line_texts"])
            {
                OcrBlockParam param = new OcrBlockParam();
                param.Text = token.ToString();

                ocrResultParam.TextBlocks.Add(param);
            }

            int index = 0;
            // Polygons are matched to blocks by position, and polygons beyond the number of texts
            // are skipped; each polygon is a list of [x, y] pairs read as integers into BoxPoints.
            foreach (JToken token in (JArray)data["polygons"])
            {
                if( index < ocrResultParam.TextBlocks.Count)
                {
                    foreach (JToken token1 in (JArray)token)
                    {
                        int x0 = token1[0].ToObject<int>();
                        int y0 = token1[1].ToObject<int>();
                        ocrResultParam.TextBlocks[index].BoxPoints.Add(new PointF() { X = x0, Y = y0 });
                    }
                }
                index++;
            }

            string strText = "";
            foreach (OcrBlockParam param in ocrResultParam.TextBlocks)
            {
                // Every block text ends with a newline: texts A and B give A, newline, B, newline.
                strText += (param.Text + "\n");
            }

            return strText;
        }
    }//end class VolcOCRUser
}
