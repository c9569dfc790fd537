/*
 * Classifies files as image, audio or video by reading their leading bytes, and keeps a shared
 * media folder used when nodes are saved and loaded. Each path-based probe first checks that the
 * file exists, then upper-cases its extension and looks it up in a list for that kind of media,
 * and only then opens the file and passes the stream to the matching byte matcher. GetResourceType
 * chains the image, audio and video probes, and FilterFile, IsSupportFileType, IsWMA and IsGif are
 * built on those probes. The static folder path starts under the application base directory and is
 * replaced by GetUnzipFileDir, so a load that calls it changes where later CopyObjectToMedia calls
 * write.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum ImageType
    {
        JPG,
        GIF,
        TIFF,
        PNG,
        WMF,
        EMF,
        ICON,
        BMP,
        UNKNOWN
    };

    /// <summary>
    /// 视频文件类型
    /// </summary>
    public enum VideoType
    {
        MP4,
        AVI,
        RMVB,
        FLASH,
        WMV,
        FLV,
        RM,
        QUICKTIME,
        UNKNOWN
    }

    /// <summary>
    /// 音频文件类型
    /// </summary>
    public enum AudioType
    {
        MP3,
        WAV,
        WMA,
        MID,
        UNKNOWN,
    }

    /// <summary>
    /// 媒体文件类型
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// GetResourceType in this class returns only Image, Audio, Video or Unknown; the other
        /// members are not produced here.
        /// </summary>
        Image,
        Video,
        Audio,
        Unknown,
        Flash,
        Attachments,
        Media,
        News
    }

    /// <summary>
    /// FileUtility
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// Shared, mutable destination root for CopyObjectToMedia, which writes under its media
        /// subfolder; GetUnzipFileDir overwrites it with the folder of the document being loaded.
        /// </summary>
        private static string targetFolderPath = AppDomain.CurrentDomain.BaseDirectory + @"Demo_Material\ZalverexBoardFile";

        #region 根据文件内容获取文件类型
        /// <summary>
        /// Entries are upper case because callers upper-case the extension first, and List.Contains
        /// compares strings case-sensitively; an extension missing from a list makes that probe
        /// return UNKNOWN without opening the file.
        /// </summary>
        private static List<string> IMAGE_EXTENSIONS = new List<string> { ".GIF", ".PNG", ".BMP", ".TIFF", ".WMF", ".EMF", ".ICO", ".JPG", ".JPEG" };
        private static List<string> VIDEO_EXTENSION = new List<string> { ".MP4", ".AVI", ".RMVB", ".FLV", ".SWF", ".RM", ".WMV" };
        private static List<string> AUDIO_EXTENSION = new List<string> { ".MP3", ".WMA", ".WAV", ".MID" ,".MIDI"};
        /// <summary>
        /// 获取文件的类型
        /// </summary>
        /// <param name="stream">文件流信息</param>
        /// <returns>文件类型：PNG，GIF，JPG</returns>
        public static ImageType GetImageType(Stream stream)
        {
            //Check image type
            byte[] chars = new byte[8];
            // The stream must support seeking; reading always restarts at position 0, whatever the
            // caller's position was.
            stream.Seek(0, SeekOrigin.Begin);
            // A stream shorter than the 8-byte buffer yields UNKNOWN before any signature is
            // tested.
            if (stream.Read(chars, 0, chars.Length) != chars.Length)
            {
                return ImageType.UNKNOWN;
            }
            // Signatures are tested top to bottom and the first match wins; several different
            // two-character prefixes all map to BMP.
            if (Encoding.ASCII.GetString(chars, 0, 2) == "BM") { return ImageType.BMP; }
            if (Encoding.ASCII.GetString(chars, 0, 2) == "BA") { return ImageType.BMP; }
            if (Encoding.ASCII.GetString(chars, 0, 2) == "CI") { return ImageType.BMP; }
            if (Encoding.ASCII.GetString(chars, 0, 2) == "CP") { return ImageType.BMP; }
            if (Encoding.ASCII.GetString(chars, 0, 2) == "IC") { return ImageType.BMP; }
            if (Encoding.ASCII.GetString(chars, 0, 2) == "PT") { return ImageType.BMP; }
            if (Encoding.ASCII.GetString(chars, 0, 4) == "MM\x0\x2A") { return ImageType.TIFF; }
            if (Encoding.ASCII.GetString(chars, 0, 4) == "II\x2A\x0") { return ImageType.TIFF; }
            if ((chars[0] == 137) && (chars[1] == 80) && (chars[2] == 78) &&
                (chars[3] == 71) && (chars[4] == 13) && (chars[5] == 10) &&
                (chars[6] == 26) && (chars[7] == 10))
            {
                return ImageType.PNG;
            }
            if (Encoding.ASCII.GetString(chars, 0, 4) == "GIF8") { return ImageType.GIF; }
            // Only two bytes are compared here, so this test is looser than the 8-byte test above
            // it.
            if ((chars[0] == 255) && (chars[1] == 216)) { return ImageType.JPG; }
            if ((chars[0] == 215) && (chars[1] == 205) && (chars[2] == 198) &&
                (chars[3] == 154))
            {
                return ImageType.WMF;
            }
            if ((chars[0] == 1) && (chars[1] == 0) && (chars[2] == 0) &&
                (chars[3] == 0))
            {
                return ImageType.EMF;
            }
            if ((chars[0] == 0) && (chars[1] == 0) && (chars[2] == 1) &&
                (chars[3] == 0))
            {
                return ImageType.ICON;
            }
            if ((chars[0] == 0) && (chars[1] == 0) && (chars[2] == 2) &&
                (chars[3] == 0))
            {
                return ImageType.ICON;
            }
            return ImageType.UNKNOWN;
        }

        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <param name="file">图片文件路径</param>
        /// <returns></returns>
        public static ImageType GetImageType(string file)
        {
            if (!File.Exists(file))
            {
                return ImageType.UNKNOWN;
            }

            // The content check decides the result, not the extension, so a ".PNG" file whose
            // leading bytes match the GIF test is reported as GIF.
            string extension = Path.GetExtension(file).ToUpper();
            if (IMAGE_EXTENSIONS.Contains(extension))
            {
                try
                {
                    using (Stream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        return GetImageType(stream);
                    }
                }
                catch (Exception)     //当读取文件的头部时出错，则直接根据后缀名确定文件的类型
                {
                    if (extension.Equals(".BMP", StringComparison.CurrentCultureIgnoreCase)) { return ImageType.BMP; }
                    if (extension.Equals(".GIF", StringComparison.CurrentCultureIgnoreCase)) { return ImageType.GIF; }
                    if (extension.Equals(".JPG", StringComparison.CurrentCultureIgnoreCase)) { return ImageType.JPG; }
                    if (extension.Equals(".JPEG", StringComparison.CurrentCultureIgnoreCase)) { return ImageType.JPG; }
                    if (extension.Equals(".PNG", StringComparison.CurrentCultureIgnoreCase)) { return ImageType.PNG; }
                    if (extension.Equals(".ICON", StringComparison.CurrentCultureIgnoreCase)) { return ImageType.ICON; }
                }
            }

            return ImageType.UNKNOWN;
        }

        #endregion

        #region 视频类型
        /// <summary>
        /// 获取视频文件类型
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static VideoType GetVideoType(Stream stream)
        {
            // A 16-byte header is needed because the longest patterns below compare bytes 0
            // through 15; any file shorter than 16 bytes is UNKNOWN.
            byte[] chars = new byte[16];
            stream.Seek(0, SeekOrigin.Begin);
            if (stream.Read(chars, 0, chars.Length) != chars.Length)
            {
                return VideoType.UNKNOWN;
            }

            // This test looks at bytes 4 to 7 and ignores the first four, and it runs before every
            // other test.
            if (chars[4] == 0x6D && chars[5] == 0x6F && chars[6] == 0x6F && chars[7] == 0x76) { return VideoType.QUICKTIME; }
            if (chars[0] == 0x2E && chars[1] == 0x52 && chars[2] == 0x4D && chars[3] == 0x46) { return VideoType.RMVB; }
            if (chars[0] == 0x2E && chars[1] == 0x52 && chars[2] == 0x4D && chars[3] == 0x46 && chars[4] == 0x00 && chars[5] == 0x00 && chars[6] == 0x00 && chars[7] == 0x12 && chars[8] == 0x00) { return VideoType.RMVB; }
            // Two different first bytes are accepted, each followed by the same two bytes; both
            // forms, and the three-byte pattern after them, give FLASH.
            if (chars[0] == 0x46 || chars[0] == 0x43)
            {
                if (chars[1] == 0x57 && chars[2] == 0x53) { return VideoType.FLASH; }
            }
            if (chars[0] == 0x46 && chars[1] == 0x4C && chars[2] == 0x56) { return VideoType.FLASH; }
            if (chars[0] == 0x30 && chars[1] == 0x26 && chars[2] == 0xB2 && chars[3] == 0x75 && chars[4] == 0x8E && chars[5] == 0x66 && chars[6] == 0xCF && chars[7] == 0x11 && chars[8] == 0xA6 && chars[9] == 0xD9 && chars[10] == 0x00 && chars[11] == 0xAA && chars[12] == 0x00 && chars[13] == 0x62 && chars[14] == 0xCE && chars[15] == 0x6C) { return VideoType.WMV; }
            // The AVI test skips bytes 4 to 7 and compares only bytes 0 to 3 and 8 to 15.
            if (chars[0] == 0x52 && chars[1] == 0x49 && chars[2] == 0x46 && chars[3] == 0x46 && chars[8] == 0x41 && chars[9] == 0x56 && chars[10] == 0x49 && chars[11] == 0x20 && chars[12] == 0x4C && chars[13] == 0x49 && chars[14] == 0x53 && chars[15] == 0x54) { return VideoType.AVI; }

            return VideoType.UNKNOWN;
        }

        /// <summary>
        /// 获取视频文件类型
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static VideoType GetVideoType(string file)
        {
            if (!File.Exists(file))
            {
                return VideoType.UNKNOWN;
            }
            string extension = Path.GetExtension(file).ToUpper();
            if (VIDEO_EXTENSION.Contains(extension))
            {
                // MP4 is decided by extension alone and the file is never read; every other listed
                // extension goes to the header check.
                if (extension.Equals(".mp4", StringComparison.CurrentCultureIgnoreCase))
                {
                    return VideoType.MP4;
                }
                else
                {
                    // There is no try/catch here, unlike the image probe, so failures to open or
                    // read the file propagate to the caller.
                    using (Stream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        return GetVideoType(stream);
                    }
                }
            }
            else
            {
                return VideoType.UNKNOWN;
            }
        }

        #endregion

        #region 音频类型
        /// <summary>
        /// 获取音频文件类型
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static AudioType GetAudioType(Stream stream)
        {
            // As with video, 16 bytes are required, so a file shorter than that is UNKNOWN even
            // when its extension is listed.
            byte[] chars = new byte[16];
            stream.Seek(0, SeekOrigin.Begin);
            if (stream.Read(chars, 0, chars.Length) != chars.Length)
            {
                return AudioType.UNKNOWN;
            }

            // Three byte tests for MP3 run in order; the last checks only two bytes, so it accepts
            // more headers than the first two.
            if (chars[0] == 0x4D && chars[1] == 0x54 && chars[2] == 0x68 && chars[3] == 0x64) { return AudioType.MID; }
            if (chars[0] == 0xFF && chars[1] == 0xFB && chars[2] == 0x30) { return AudioType.MP3; }
            if (chars[0] == 0xFF && chars[1] == 0xF3 && chars[2] == 0x40) { return AudioType.MP3; }
            if (chars[0] == 0x49 && chars[1] == 0x44) { return AudioType.MP3; }
            // The whole buffer is turned into text so that the WAV test can compare fixed slices:
            // the first 4 characters and the 7 characters that start at index Length − 8.
            string info = Encoding.ASCII.GetString(chars, 0, chars.Length);
            bool is_begin_with_RIFF = info.Substring(0, 4).Equals("RIFF", StringComparison.CurrentCultureIgnoreCase);
            // Since Length is 16, the slice starts at index 8 and covers bytes 8 to 14, leaving
            // byte 15 unchecked.
            bool is_end_with_WAVEfmt = info.Substring(info.Length - 8, 7).Equals("WAVEfmt", StringComparison.CurrentCultureIgnoreCase);
            if (is_begin_with_RIFF && is_end_with_WAVEfmt) { return AudioType.WAV; }
            // This 16-byte pattern is the same one GetVideoType tests for WMV; which probe reports
            // it depends on the extension lists, so ".WMA" reaches this test and ".WMV" does not.
            if (chars[0] == 0x30 && chars[1] == 0x26 && chars[2] == 0xB2 && chars[3] == 0x75 && chars[4] == 0x8E && chars[5] == 0x66 && chars[6] == 0xCF && chars[7] == 0x11 && chars[8] == 0xA6 && chars[9] == 0xD9 && chars[10] == 0x00 && chars[11] == 0xAA && chars[12] == 0x00 && chars[13] == 0x62 && chars[14] == 0xCE && chars[15] == 0x6C) { return AudioType.WMA; }

            return AudioType.UNKNOWN;
        }

        /// <summary>
        /// 获取音频文件类型
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static AudioType GetAudioType(string file)
        {
            if (!File.Exists(file))
            {
                return AudioType.UNKNOWN;
            }
            string extension = Path.GetExtension(file).ToUpper();
            if (AUDIO_EXTENSION.Contains(extension))
            {
                // Open or read failures propagate here too; only a missing file or an unlisted
                // extension returns UNKNOWN quietly.
                using (Stream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    return GetAudioType(stream);
                }
            }
            else
            {
                return AudioType.UNKNOWN;
            }
        }
        #endregion

        #region 多媒体类型
        /// <summary>
        /// The probes run in the order image, audio, video and the first non-UNKNOWN result wins,
        /// so a single path may open the file up to three times. Exceptions thrown by the audio or
        /// video probe are not caught.
        /// </summary>
        public static ResourceType GetResourceType(string file)
        {
            if (GetImageType(file) != ImageType.UNKNOWN)
            {
                return ResourceType.Image;
            }
            if (GetAudioType(file) != AudioType.UNKNOWN)
            {
                return ResourceType.Audio;
            }
            if (GetVideoType(file) != VideoType.UNKNOWN)
            {
                return ResourceType.Video;
            }

            return ResourceType.Unknown;
        }

        /// <summary>
        /// 依据媒体资源类型过滤文件
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public static string[] FilterFile(string[] files)
        {
            // Input order is kept and only paths classified as Unknown are dropped; an empty input
            // gives an empty array.
            List<string> file_list = new List<string>();
            foreach (var f in files)
            {
                if (FileUtility.GetResourceType(f) != ResourceType.Unknown)
                {
                    file_list.Add(f);
                }
            }

            return file_list.ToArray();
        }

        /// <summary>
        /// 是否是支持的媒体文件类型
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool IsSupportFileType(string file)
        {
            return GetResourceType(file) != ResourceType.Unknown;
        }

        /// <summary>
        /// Header-based, so a ".WMA" file whose bytes fail the 16-byte pattern returns false.
        /// </summary>
        public static bool IsWMA(string file)
        {
            return GetAudioType(file) == AudioType.WMA;
        }

        /// <summary>
        /// Needs both a listed image extension and GIF header bytes; the extension itself does not
        /// need to be ".GIF".
        /// </summary>
        public static bool IsGif(string file)
        {
            return GetImageType(file) == ImageType.GIF;
        }
        #endregion

        #region 排序
        /// <summary>
        /// 文件是否，文件夹是否
        /// </summary>
        private static bool IsFile(string f)
        {
            // A path that exists as a file returns true at once; otherwise the result depends on
            // whether constructing a FileInfo throws.
            if (System.IO.File.Exists(f)) return true;

            FileInfo fi = null;
            try
            {
                fi = new FileInfo(f);
            }
            catch
            {
                return false;
            }

            if (fi != null) return true;
            else return false;
        }

        /// <summary>
        /// 获取把文件或文件夹转化为FileSystemInfo
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        private static List<FileSystemInfo> GetFileSytemInfoArraryByFilePath(string[] files)
        {
            // Each path becomes a FileInfo or a DirectoryInfo according to IsFile, in input order,
            // so times can be read from either through FileSystemInfo.
            List<FileSystemInfo> infos = new List<FileSystemInfo>();
            foreach (var file in files)
            {
                if (IsFile(file))
                {
                    infos.Add(new FileInfo(file));
                }
                else
                {
                    infos.Add(new DirectoryInfo(file));
                }
            }

            return infos;
        }

        /// <summary>
        /// 根据创建时间排序
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public static string[] SortByCreationTime(string[] files, SortOrder order = SortOrder.Descending)
        {
            // An empty input returns null, not an empty array, so callers must handle both.
            List<FileSystemInfo> infos = GetFileSytemInfoArraryByFilePath(files);
            if (infos == null || infos.Count == 0)
                return null;

            // The comparer is built from text naming the CreationTime property and a direction;
            // any SortOrder value other than Descending or Ascending throws ArgumentException
            // before sorting.
            DynamicComparer<FileSystemInfo> comparer = null;
            if(order== SortOrder.Descending)
            {
                comparer = new DynamicComparer<FileSystemInfo>("CreationTime DESC");
            }
            else if(order== SortOrder.Ascending)
            {
                comparer = new DynamicComparer<FileSystemInfo>("CreationTime ASC");
            }
            else
            {
                throw new ArgumentException("Order");
            }
            
            infos.Sort(comparer.Compare);

            // The results are full paths, so relative inputs come back as absolute paths.
            return infos.Select(x => x.FullName).ToArray();
        }
        #endregion

        #region 文件处理

        /// <summary>
        /// 拷贝图片、音频、视频到media目录下
        /// </summary>
        /// <param name="objectPath"></param>
        /// <returns></returns>
        public static string CopyObjectToMedia(string objectPath)
        {
            // Only the file name is kept, so two sources with the same name in different folders
            // land on the same media path.
            string objectName = System.IO.Path.GetFileName(objectPath);
            string tempMediaPath = targetFolderPath + @"\media\" + objectName;
            // An existing file at the target is left as it is and not overwritten; the returned
            // name then refers to the file already in the media folder.
            if (!System.IO.File.Exists(tempMediaPath))
            {
                System.IO.File.Copy(objectPath, tempMediaPath, false);
            }

            return objectName;
        }

        /// <summary>
        /// Cuts the path at the first "\slides"; for example, "D:\deck\slides\slide1.xml" gives
        /// "D:\deck". If the marker is missing, IndexOf returns −1 and Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetUnzipFileDir(string baseURL)
        {
            string realpath = baseURL;

            //找到baseURL中第个"\slides\"，并裁剪它
            int indexOfslides = realpath.IndexOf(@"\slides");
            realpath = realpath.Substring(0, indexOfslides);
            // Setting the shared folder here makes later CopyObjectToMedia calls write into the
            // media folder of the document that was loaded last.
            if (targetFolderPath != realpath)
            {
                targetFolderPath = realpath;
            }

            return realpath;
        }
        #endregion
    }
}
