using Newtonsoft.Json.Linq;
using PaddleOCRSharp;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Zalverex.JalteVio.Common;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// What one run of the PaddleOCR runner gave: its output text and, if it drew one, the
    /// picture with the text boxes marked ("" when none).
    /// </summary>
    public class PaddleOCRRunResult
    {
        public string ResultText { get; set; } = "";
        public string ResultPicturePath { get; set; } = "";
    }

    /// <summary>
    /// Runs the PaddleOCR runner, PaddleOCRRunner.exe in the program's PaddleOCRRunner folder, as
    /// PaddleOCRRunner.exe "image" "language" "output picture". It prints the result as JSON, e.g.
    /// {"TextBlocks":[{"Text":"ABC","BoxPoints":[{"X":10,"Y":5},{"X":60,"Y":5},{"X":60,"Y":20},{"X":10,"Y":20}]}]},
    /// and writes the picture with the boxes drawn to the output path.
    /// </summary>
    public static class PaddleOCRRunHelper
    {
        private static readonly string RunnerFileName = Path.Combine("PaddleOCRRunner", "PaddleOCRRunner.exe");

        public static Task<PaddleOCRRunResult> PaddleOCR_Recog_Bat(string strExeDir, string strImagePath, string strLang)
        {
            return Task.Run(() =>
            {
                var result = new PaddleOCRRunResult();
                string outputImage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".png");
                var startInfo = new ProcessStartInfo(Path.Combine(strExeDir, RunnerFileName),
                    string.Format("\"{0}\" \"{1}\" \"{2}\"", strImagePath, strLang, outputImage))
                {
                    WorkingDirectory = strExeDir,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = Encoding.UTF8
                };
                try
                {
                    using (Process process = Process.Start(startInfo))
                    {
                        result.ResultText = process.StandardOutput.ReadToEnd().Trim();
                        process.WaitForExit();
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("PaddleOCR: " + ex.Message);
                    return result;
                }
                if (File.Exists(outputImage))
                {
                    result.ResultPicturePath = outputImage;
                }
                return result;
            });
        }

        /// <summary>
        /// Reads the runner's JSON into ocrResultParam and returns the texts, one per line.
        /// </summary>
        public static string ParseResult(string strResult, out OcrResultParam ocrResultParam)
        {
            ocrResultParam = new OcrResultParam();
            StringBuilder strAllText = new StringBuilder();
            foreach (JToken block in (JArray)JObject.Parse(strResult)["TextBlocks"] ?? new JArray())
            {
                OcrBlockParam param = new OcrBlockParam();
                param.Text = (string)block["Text"] ?? "";
                foreach (JToken point in (JArray)block["BoxPoints"] ?? new JArray())
                {
                    param.BoxPoints.Add(new PointF((float)point["X"], (float)point["Y"]));
                }
                ocrResultParam.TextBlocks.Add(param);
                strAllText.Append(param.Text + "\r\n");
            }
            return strAllText.ToString();
        }
    }

    /// <summary>
    /// Recognition in one call through the PaddleOCR runner, for callers off the UI thread.
    /// </summary>
    public class PaddleOCRHelper
    {
        public static PaddleOCRHelper Instance { get; } = new PaddleOCRHelper();

        /// <summary>
        /// Recognises strImagePath; outputImage receives the runner's marked picture, or a copy of
        /// strSourceImage when the runner drew none.
        /// </summary>
        public void PaddleOCR_Recog(string strImagePath, string strSourceImage, string outputImage, out OcrResultParam ocrResultParam)
        {
            string strLang = SettingService.Get("General", "Language", "English");
            PaddleOCRRunResult result = PaddleOCRRunHelper.PaddleOCR_Recog_Bat(AppDomain.CurrentDomain.BaseDirectory, strImagePath, strLang).Result;
            ocrResultParam = new OcrResultParam();
            if (!string.IsNullOrEmpty(result.ResultText))
            {
                PaddleOCRRunHelper.ParseResult(result.ResultText, out ocrResultParam);
            }
            File.Copy(string.IsNullOrEmpty(result.ResultPicturePath) ? strSourceImage : result.ResultPicturePath, outputImage, true);
        }
    }
}
