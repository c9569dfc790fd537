/*
 * Packs a folder tree into a zip archive with SharpZipLib and unpacks such an archive into a
 * folder. The public ZipFolder sets up the target paths and output stream, then hands off to a
 * private recursive overload that writes one entry per file. UnZipFile reads entries in order and
 * writes each file under the extraction folder, returning a root-level file name or null on any
 * exception.
 */
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;

namespace Zalverex.JalteVio.Common
{
    public static class ZipHelper
    {
        #region 目录下所有文件压缩

        /// <summary>
        /// 目录下所有文件压缩
        /// </summary>
        /// <param name="selectFolderPath">被压缩的文件夹路径</param>
        /// <param name="zipPath">压缩后的文件夹路径，如果此参数为空，则取压缩后的文件名为压缩前的文件名，如果folderName==aaa,则压缩后的文件名为aaa.qbf</param>
        public static void ZipFolder(string selectFolderPath, string zipPath)
        {
            //让目录完整一些
            string targetPath = selectFolderPath;
            // Only the source path loses its trailing backslash; targetPath keeps the original and
            // gains a separator, so it can mark where relative entry names start.
            if (selectFolderPath.EndsWith("\\"))
                selectFolderPath = selectFolderPath.Substring(0, selectFolderPath.Length - 1);
            //目录完整处理
            if (targetPath[targetPath.Length - 1] != Path.DirectorySeparatorChar)
                targetPath += Path.DirectorySeparatorChar;
            // Only an empty string picks the default name, e.g. "C:\data\aaa" gives
            // "C:\data\aaa.qbf".
            if (zipPath == string.Empty)
            {
                zipPath = selectFolderPath + ".qbf";
            }

            ZipOutputStream s = new ZipOutputStream(File.Create(zipPath));
            // Compression level on SharpZipLib's 0–9 scale.
            s.SetLevel(6);
            ZipFolder(selectFolderPath, s, targetPath);
            // Finish writes the archive's closing directory; it must run before Close.
            s.Finish();
            s.Close();

        }

        /// <summary>
        /// Recurses through subfolders, passing the same stream and targetPath down so every entry
        /// name is relative to the selected root.
        /// </summary>
        private static void ZipFolder(string folderPath, ZipOutputStream s, string targetPath)
        {
            //目录完整处理
            if (folderPath[folderPath.Length - 1] != Path.DirectorySeparatorChar)
                folderPath += Path.DirectorySeparatorChar;
            // One checksum object serves every file in this folder and is reset before each one.
            Crc32 crc = new Crc32();
            //遍历当前目录下的所有文件和目录
            foreach (string filePath in Directory.GetFileSystemEntries(folderPath))
            {
                if (Directory.Exists(filePath))
                {
                    //递归目录树
                    ZipFolder(filePath, s, targetPath);
                }
                else
                {
                    //打开文件
                    FileStream fs = File.OpenRead(filePath);
                    // Each file is read whole into memory before its entry is written.
                    byte[] btBuff = new byte[fs.Length];
                    fs.Read(btBuff, 0, btBuff.Length);
                    //去除盘符信息
                    ZipEntry entry = new ZipEntry(filePath.Substring(targetPath.LastIndexOf("\\") + 1));
                    // Entries get the time of packing, not the file's own timestamp.
                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;
                    fs.Close();
                    crc.Reset();
                    crc.Update(btBuff);
                    // Size and CRC are set before PutNextEntry so the entry header carries them.
                    entry.Crc = crc.Value;
                    //添加Entry到文件中
                    s.PutNextEntry(entry);
                    s.Write(btBuff, 0, btBuff.Length);
                }
            }
        }

        #endregion

        #region 解压缩

        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="TargetFile">被扩展的文件</param>
        /// <param name="fileDir">解压到的目录</param>
        /// <param name="isSameFile">文件名是否一样</param>
        public static string UnZipFile(string TargetFile, string fileDir, bool isSameFile)
        {
            // Returned unchanged when no root-level file sets it.
            string rootFile = " ";
            try
            {
                //读取压缩文件(zip文件)，准备解压缩
                ZipInputStream S = new ZipInputStream(File.OpenRead(TargetFile.Trim()));
                if (fileDir == string.Empty)
                {
                    // With no folder given, the archive's name minus its extension is used, e.g.
                    // "C:\x\a.zip" gives "C:\x\a".
                    fileDir = TargetFile.Replace(Path.GetFileName(TargetFile), Path.GetFileNameWithoutExtension(TargetFile));
                }

                if (fileDir.EndsWith("\\"))
                    fileDir = fileDir.Substring(0, fileDir.Length - 1);
                if (!Directory.Exists(fileDir))
                    Directory.CreateDirectory(fileDir);
                ZipEntry theEntry;
                //解压出来的文件保存的路径
                string rootDir = fileDir;
                string rootFile1 = " ";
                //根目录下的第一个子文件夹的名称
                while ((theEntry = S.GetNextEntry()) != null)
                {
                    // Keeps only the first folder of a nested path plus its backslash, e.g.
                    // "top\sub" becomes "top\".
                    rootFile1 = Path.GetDirectoryName(theEntry.Name);
                    if (rootFile1.IndexOf("\\") >= 0)
                    {
                        rootFile1 = rootFile1.Substring(0, rootFile1.IndexOf("\\") + 1);
                    }
                    string FileName = Path.GetFileName(theEntry.Name);
                    string fullRoot = Path.GetFullPath(fileDir) + Path.DirectorySeparatorChar;
                    // Entries whose resolved path falls outside the extraction folder are skipped.
                    if (!Path.GetFullPath(Path.Combine(fileDir, theEntry.Name)).StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase))
                        continue;
                    // When isSameFile is true, rootDir stays fileDir and every file is written
                    // straight into it, dropping its folders.
                    if (!isSameFile)
                    {
                        string rootFile2 = Path.GetDirectoryName(theEntry.Name);
                        //得到根目录下的第一级子文件夹下的文件夹全名称
                        if (rootFile2 != "")
                        {
                            rootDir = fileDir + "\\" + rootFile2;
                            if (!Directory.Exists(rootDir))
                            {
                                Directory.CreateDirectory(rootDir);
                            }
                        }
                        else if (rootFile2 == "" && FileName != "")
                        {
                            rootDir = fileDir;
                            // The last file found at the archive root is what the method returns.
                            rootFile = FileName;
                        }
                        else if (rootFile2 != " " && FileName != "" && rootFile2.IndexOf("\\") > 0)
                        {
                            rootDir = fileDir + "\\" + rootFile2;
                        }
                        if (rootFile2 == rootFile1)
                        {
                            rootDir = fileDir + "\\" + rootFile1;
                        }
                    }

                    // Folder entries have no file name, so nothing is written for them.
                    if (FileName != String.Empty)
                    {
                        //解压文件到指定的目录
                        FileStream streamWriter = File.Create(rootDir + "\\" + FileName);
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            // The stream returns only the current entry's bytes and 0 at its end,
                            // which ends this loop.
                            size = S.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Close();
                    }
                }
                S.Close();
                // Gives " " if no root-level file was seen or isSameFile was true.
                return rootFile;
            }
            catch (Exception)
            {
                // null, never a file name, tells the caller that extraction failed.
                return null;
            }
        }

        #endregion

    }


}
