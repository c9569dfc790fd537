/*
 * Records the screen, optionally with audio, through ffmpeg.exe in the application's ffmpeg
 * folder, and supports pause and resume by recording each stretch to a separate TS segment. Start
 * writes a gdigrab command line into a hidden cmd.exe and stores the segment path in lsPaths at
 * position index. Stop ends capture by writing "q", then force-kills ffmpeg.exe processes and,
 * unless pausing, merges every segment into one MP4 and deletes the segments after a successful
 * merge. A pause is Stop(true) followed by Start(..., true), and a fresh Start(false) must come
 * first so that videoName and the list are set. ConvertAviFile separately remuxes one file,
 * deletes the source on success, optionally opens the result and then runs a callback. All state
 * is held in static fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Zalverex.JalteVio.Common;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Windows;


namespace Zalverex.QCamera.Main
{
    /// <summary>
    /// Because every member is static, there is one recording session and one ffmpeg process handle
    /// for the whole process.
    /// </summary>
    public class FfmpegHelper
    {
        [DllImport("kernel32.dll")]
        static extern bool GenerateConsoleCtrlEvent(int dwCtrlEvent, int dwProcessGroupId);

        [DllImport("kernel32.dll")]
        static extern bool SetConsoleCtrlHandler(IntPtr handlerRoutine/*=NULL*/, bool add);

        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll")]
        static extern bool FreeConsole();

        /// <summary>
        /// Values passed as nShowCmd to ShellExecute; ConvertAviFile uses SW_SHOWNORMAL.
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

        [DllImport("shell32.dll")]
        static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile,
          string lpParameters, string lpDirectory, ShowCommands nShowCmd);

        /// <summary>
        /// BaseDirectory normally ends with a separator, so the executable is expected at "&lt;app
        /// folder&gt;\ffmpeg\ffmpeg.exe".
        /// </summary>
        static string ffmpegPath = AppDomain.CurrentDomain.BaseDirectory + "ffmpeg\\ffmpeg.exe";

        //录制路径
        public static string videoName = "";
        /// <summary>
        /// videoName is the base path without an extension. Segment files add an index and ".ts",
        /// and the merged file adds "All.mp4". videoPath first names the first segment and, once
        /// concatFile runs, the MP4.
        /// </summary>
        public static string videoPath = "";

        //进程
        static Process p;

        //文件列表
        public static List<string> lsPaths = new List<string>();

        //用于暂停
        public static int index = 0;

        /// <summary>
        /// Stored only on a fresh Start; a resume leaves it as it was, and the resumed command uses
        /// the device name passed in that call.
        /// </summary>
        public static string audioName = "";

        /// <summary>
        ///  用于各地图片还原默认比例判断
        /// </summary>
        public static double xScale = 1.0;

        /// <summary>
        /// 用于各地图片还原默认比例判断
        /// </summary>
        public static double yScale = 1.0;

        //录制区域，默认主屏幕
        static double x = SystemParameters.WorkArea.Width;
        /// <summary>
        /// These values are read once, when the class is first used, so later display changes are
        /// not seen; x1 and y1 appear only in Start's trace line.
        /// </summary>
        static double y = SystemParameters.WorkArea.Height;
        static double x1 = SystemParameters.PrimaryScreenWidth;
        static double y1 = SystemParameters.PrimaryScreenHeight;

        /// <summary>
        /// 开始录制
        /// </summary>
        /// <param name="bPauseStart">是否继续暂停的录制</param>
        public static void Start(string audioDeviceName, Rectangle rc, double scaleX, double scaleY, bool bPauseStart = false)
        {
            // Fresh start: index goes to 0 and the list is emptied. Resume: if the segment at
            // index exists, index advances; otherwise that entry is dropped. For example, [A.ts]
            // with A.ts on disk gives index 1, and the resumed segment A1.ts is added as [A.ts,
            // A1.ts]; if A.ts is missing, the list becomes empty and index stays 0.
            if (!bPauseStart)
            {
                audioName = audioDeviceName;
                xScale = scaleX;
                yScale = scaleY;
                index = 0;
                lsPaths.Clear();
            }
            else
            {
                //暂停之后继续生成
                if (System.IO.File.Exists(lsPaths.ElementAt(index)))
                {
                    index++;
                }
                else //删除暂停所增加的地址
                {
                    lsPaths.RemoveAt(index);
                }
            }

            // While a process is still held, no command is started, although the index bookkeeping
            // above has already run.
            if (p == null)
            {
                System.Console.WriteLine("W,h: " + x1.ToString() + ", " + y1.ToString() + ", scele: " + scaleX.ToString() + ", " + scaleY.ToString());
                string path = "";

                var videoprefix = SettingService.Get("Config-" + Environment.UserName, "ImagePrefix", string.Empty);
                // Quotes and percent signs are stripped because the prefix ends up inside a quoted
                // cmd.exe command line, where % would trigger variable expansion.
                videoprefix = (videoprefix ?? string.Empty).Replace("\"", string.Empty).Replace("%", string.Empty);
               
                if (bPauseStart)
                {
                    path = videoName + index + ".ts";
                }
                else
                {                  
                    // The name is the TEMP folder, plus the prefix, plus a timestamp down to
                    // ten-thousandths of a second. For example, prefix "rec" gives
                    // "<TEMP>\rec<timestamp>", with the first segment at
                    // "<TEMP>\rec<timestamp>.ts".
                    videoName = string.Format(Environment.GetEnvironmentVariable("TEMP") + "\\{0}{1}", videoprefix, DateTime.Now.ToString("yyyyMMddhhmmssffff"));
                    videoPath = videoName + ".ts";
                    path = videoPath;
                }

                lsPaths.Add(path);

                string filePath = "\"" + path + "\" ";

                p = new Process();
                string cmd = "\"" + ffmpegPath + "\" ";
                string cmd1 = cmd;

                // The command runs through cmd.exe and is written to its standard input, which
                // lets the audio variant use a shell pipe between two ffmpeg instances.
                ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe");
                startInfo.UseShellExecute = false;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardInput = true;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;

                bool isSmallSize = false;

                // The capture offset and size come from the original rectangle; the downscaling
                // below only builds the scale filter. Rectangle is a struct, so changing rc has no
                // effect on the caller.
                string args = string.Format("-offset_x {0} -offset_y {1} -video_size {2}x{3}", rc.Left, rc.Top, rc.Width, rc.Height);
                string scaleFilter = "";

                // Integer arithmetic keeps the aspect ratio at width 1920 and makes the height
                // even. For example, 2100x1200 gives 1200*1920/2100 = 1097, which is odd, so the
                // height becomes 1096 and the filter is scale=1920:1096. The filter is appended
                // only to the audio command.
                if (rc.Width >= 1920 && rc.Height >= 1080)
                {
                    isSmallSize = true;
                    //按比例缩小尺寸
                    rc.Height = rc.Height * 1920 / rc.Width;
                    if (rc.Height % 2 != 0)//过滤奇偶数
                    {
                        rc.Height--;
                    }

                    rc.Width = 1920;

                    scaleFilter = " -vf scale=" + rc.Width + ":" + rc.Height + " ";
                }
                else
                {
                    isSmallSize = false;
                }

                // crf is inserted as stored, with a default of 23. Convert.ToInt32 throws if the
                // preset setting is not numeric; 0, 1 and 2 map to three presets, and any other
                // number falls back to ultrafast.
                string crf = SettingService.Get("Config-" + Environment.UserName, "crf", "23");

                string preset = SettingService.Get("Config-" + Environment.UserName, "preset", "0");

                string presetValue = "";

                switch (Convert.ToInt32(preset))
                {
                    case 0:
                        presetValue = "ultrafast";
                        break;
                    case 1:
                        presetValue = "superfast";
                        break;
                    case 2:
                        presetValue = "veryfast";
                        break;
                    default:
                        presetValue = "ultrafast";
                        break;
                }

                // With audio, the first ffmpeg encodes the dshow audio and the 24 fps screen
                // capture to MPEG-TS on stdout, and a second ffmpeg stream-copies that into the
                // segment file with h264_mp4toannexb. Without audio, a single ffmpeg writes the
                // file directly.
                if (!string.IsNullOrWhiteSpace(audioDeviceName))
                {
                    string deviceName = audioDeviceName.Replace("\"", string.Empty).Replace("%", string.Empty);

                    if (isSmallSize)
                    {
                        cmd += "-f dshow -i audio=\"" + deviceName + "\" -f gdigrab -framerate 24 " + args + " -i desktop -pix_fmt yuv420p -vcodec libx264 -crf " + crf + " -acodec aac -preset " + presetValue + scaleFilter + " -f mpegts - | "
                            + cmd1 + "-f mpegts -i - -vcodec copy -acodec copy -vbsf h264_mp4toannexb " + filePath;
                    }
                    else
                    {
                        cmd += "-f dshow -i audio=\"" + deviceName + "\" -f gdigrab -framerate 24 " + args + " -i desktop -pix_fmt yuv420p -vcodec libx264 -crf " + crf + " -acodec aac -preset " + presetValue + " -f mpegts - | "
                            + cmd1 + "-f mpegts -i - -vcodec copy -acodec copy -vbsf h264_mp4toannexb " + filePath;
                    }
                }
                else
                {
                    if (isSmallSize)
                    {
                        cmd += "-f gdigrab -framerate 24 " + args + " -i desktop -pix_fmt yuv420p -vcodec libx264 -crf " + crf + " -acodec aac -preset " + presetValue + " " + filePath;
                    }
                    else
                    {
                        cmd += "-f gdigrab -framerate 24 " + args + " -i desktop -pix_fmt yuv420p -vcodec libx264  -crf " + crf + " -acodec aac -preset " + presetValue + " " + filePath;
                    }
                }

                System.Console.WriteLine(cmd);
                LogService.Info(cmd);

                // The shell starts before the command line is written to it. The asynchronous
                // reads keep the redirected output and error pipes drained while the recording
                // runs.
                p.StartInfo = startInfo;
                p.Start();
                p.StandardInput.WriteLine(cmd);
                p.BeginErrorReadLine();
                p.BeginOutputReadLine();
            }
        }

        /// <summary>
        /// Stop writes "q" to the shell's input and waits up to one second before releasing the
        /// handle; errors are only logged. killProcess and concatFile then run whether or not that
        /// step succeeded.
        /// </summary>
        public static void Stop(bool bPause = false)
        {
            if (p != null)
            {
                try
                {
                    p.StandardInput.WriteLine("q");
                    p.StandardInput.AutoFlush = true;

                    p.WaitForExit(1000);
                    p.Close();
                    p.Dispose();

                    p = null;
                }
                catch (Exception err)
                {
                    System.Console.WriteLine(err.Message);
                    LogService.Info(err.Message);
                }
            }

            killProcess();

            concatFile(bPause);

        }

        public static void killProcess()
        {
            // /im matches by image name, so every running ffmpeg.exe the user may end is killed,
            // including ones started elsewhere.
            string strCmd = "taskkill /f /t /im ffmpeg.exe";

            using (Process myPro = new Process())
            {
                myPro.StartInfo.FileName = "cmd.exe";
                myPro.StartInfo.UseShellExecute = false;
                myPro.StartInfo.RedirectStandardInput = true;
                myPro.StartInfo.RedirectStandardOutput = true;
                myPro.StartInfo.RedirectStandardError = true;
                myPro.StartInfo.CreateNoWindow = true;
                myPro.Start();
                myPro.StandardInput.WriteLine(strCmd);
                myPro.StandardInput.AutoFlush = true;
                myPro.WaitForExit(1000);
                myPro.Close();
                myPro.Dispose();

                // The static handle is cleared here too, so the next Start launches a new process
                // even if Stop's own cleanup threw.
                p = null;
            }
        }

        static Task _task = null;

        /// <summary>
        /// Starts at -1; ConvertAviFileByFfmpeg sets it to ffmpeg's exit code, and ConvertAviFile
        /// deletes the source only when it is 0.
        /// </summary>
        static int convertExitCode = -1;

        /// <summary>
        /// 连接文件
        /// </summary>
        private static void concatFile(bool bPause)
        {
            // When pausing, nothing is merged, so the segments stay in lsPaths for the resume.
            if (!bPause)
            {
                // The last segment is dropped if ffmpeg never wrote it, for example after a very
                // short stretch.
                if (!File.Exists(lsPaths.ElementAt(index)))
                {
                    lsPaths.RemoveAt(index);
                }

                if (lsPaths.Count == 0)
                {
                    LogService.Info("可能由于录制时间小于10秒并移除了语音设备，造成录制文件失败！");
                    return;
                }

                LogService.Info("准备合成文件");
                // videoPath switches to the MP4 name before the merge runs, so it names that file
                // even if the merge fails.
                videoPath = videoName + "All.mp4";
                string filePath = "\"" + videoPath + "\" ";

                // This local variable hides the static process field, so the merge leaves the
                // recording handle untouched.
                Process p = new Process();
                string cmd = "";

                // The concat protocol joins the TS segments byte for byte, in list order. For
                // example, [A.ts, A1.ts] yields -i concat:"A.ts|A1.ts", and the result is remuxed
                // into AAll.mp4 with aac_adtstoasc and no re-encoding.
                if (lsPaths.Count > 1)
                {
                    cmd = " -i concat:\"";
                    for (int i = 0; i < lsPaths.Count; i++)
                    {
                        if (i > 0)
                        {
                            cmd += "|";
                        }

                        cmd += lsPaths.ElementAt(i);
                    }

                    cmd += "\" -acodec copy -vcodec copy -absf aac_adtstoasc " + filePath;
                }
                else
                {
                    cmd += " -i \"" + lsPaths.ElementAt(0) + "\" -acodec copy -vcodec copy -absf aac_adtstoasc " + filePath;
                }

                System.Console.WriteLine(cmd);
                LogService.Info(cmd);

                try
                {
                    // Here ffmpeg receives the command as Arguments and runs directly, not through
                    // cmd.exe; the same text is also written to its standard input.
                    ProcessStartInfo startInfo = new ProcessStartInfo(ffmpegPath);
                    startInfo.UseShellExecute = false;
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                    startInfo.CreateNoWindow = true;
                    startInfo.RedirectStandardInput = true;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.RedirectStandardError = true;
                    startInfo.Arguments = cmd;

                    p.StartInfo = startInfo;
                    p.Start();
                    p.StandardInput.WriteLine(cmd);
                    p.StandardInput.AutoFlush = true;
                    p.BeginErrorReadLine();
                    p.BeginOutputReadLine();
                    // The wait has no timeout. A nonzero exit code returns before the cleanup, so
                    // the segments stay on disk.
                    p.WaitForExit();
                    int exitCode = p.ExitCode;
                    p.Close();
                    p.Dispose();

                    if (exitCode != 0)
                    {
                        LogService.Info("合成文件失败，退出码：" + exitCode);
                        return;
                    }

                    //删除临时文件
                    string path = "";
                    for (int i = 0; i < lsPaths.Count; i++)
                    {
                        path = lsPaths.ElementAt(i);
                        if (File.Exists(path))
                            File.Delete(path);
                    }

                }
                catch (Exception ex)
                {
                    LogService.Info(ex.Message);
                }
            }
        }

        //Ffmpeg转换AVI视频
        private static void ConvertAviFileByFfmpeg(string strSrcAviPath, string strSrcAudioPath, string strDstAviPath)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(ffmpegPath);
            startInfo.UseShellExecute = false;
            startInfo.WindowStyle = ProcessWindowStyle.Normal;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            string cmd = "";
            string srcAviPath = "\"" + strSrcAviPath + "\" ";
            string dstAviPath = "\"" + strDstAviPath + "\" ";

            cmd += "-i " + srcAviPath +" -vcodec copy -acodec copy " +dstAviPath;

            LogService.Info(cmd);
            p = new Process();
            startInfo.Arguments = cmd;
            p.StartInfo = startInfo;

            p.Start();
            p.StandardInput.WriteLine(cmd);

            p.BeginErrorReadLine();
            p.BeginOutputReadLine();

            p.WaitForExit();
            convertExitCode = p.ExitCode;
            p.Close();
            p.Dispose();

            p = null;
        }

        /// <summary>
        /// 转换视频
        /// </summary>
        /// <param name="strSrcAviPath"></param>
        /// <param name="strSrcAudioPath"></param>
        /// <param name="strDstAviPath"></param>
        /// <param name="bOpenDstFile"></param>
        public static void ConvertAviFile(string strSrcAviPath, string strSrcAudioPath, string strDstAviPath, bool bOpenDstFile,Action completeAction)
        {
            // 使用Ffmpeg转换详细场景视频
            ConvertAviFileByFfmpeg(strSrcAviPath, strSrcAudioPath, strDstAviPath);

            // 删除详细场景源文件
            try
            {
                // The source is deleted only when ffmpeg exited successfully, and deletion
                // errors are swallowed.
                if (convertExitCode == 0 && File.Exists(strSrcAviPath))
                {
                    File.Delete(strSrcAviPath);
                }
            }
            catch (Exception)
            {
            }

            // 打开播放视频
            if (bOpenDstFile)
                ShellExecute(IntPtr.Zero, "open", strDstAviPath, "", "", ShowCommands.SW_SHOWNORMAL);

            // Each earlier step runs synchronously on the calling thread, so the callback runs
            // after the remux, the optional source deletion and the open request have all
            // completed.
            if (completeAction != null)
                completeAction();
        }

    }

}
