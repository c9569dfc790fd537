/*
 * Appends formatted log entries to a text file and moves the file aside once it reaches a size
 * limit. Each target keeps a lazily opened FileStream and StreamWriter pair. Write formats an
 * entry; WriteToLog then holds m_Access while it opens the file if needed, rotates a full file to
 * a time-stamped name and appends the text. Directory, base name, extension and size limit come
 * from a constructor or from Initialize, which rebuilds the path. Close, Dispose and Release drop
 * the streams, and the next write reopens them.
 */
using System;
using System.IO;
using System.Web;
using System.Reflection;
using System.Xml;

using Zalverex.QClick.Common;
using Zalverex.QClick.Logging.Configuration;

namespace Zalverex.QClick.Logging
{
    public class TextFileLogTarget : LogTargetBase, ILogTarget, IConfigurationObject, IDisposable
    {
        protected string m_sLogDir;
        protected string m_sLogFileNameBase;
        protected string m_sFileExt;
        protected string m_sLogFileName;
        /// <summary>
        /// Size limit in bytes, compared with the file length before each write; the default 204800
        /// is 200 × 1024.
        /// </summary>
        protected int m_nMaxSize;
        /// <summary>
        /// Message of the last exception caught in WriteToLog; write failures are recorded only
        /// here.
        /// </summary>
        protected string m_sErrorMsg;


        protected ILogFormatter m_formatter;

        protected TextWriter m_tw = null;
        protected FileStream m_fstr = null;
        protected string m_sName = null;

        /// <summary>
        /// The base name and directory come from the web request or the entry assembly, see
        /// GetExeName and GetInstallationDir.
        /// </summary>
        public TextFileLogTarget()
        {
            m_nMaxSize = 204800;
            m_sErrorMsg = String.Empty;

            m_sLogFileNameBase = GetExeName();
            CreateMutex(m_sLogFileNameBase);
            m_sLogDir = GetInstallationDir();
            m_sFileExt = ".log";
            // The full path is rebuilt from directory, base name and extension whenever any of
            // them is set, here and in Initialize.
            m_sLogFileName = String.Format("{0}\\\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        public TextFileLogTarget(string sLogDir)
        {
            m_nMaxSize = 204800;
            m_sErrorMsg = String.Empty;

            m_sLogFileNameBase = GetExeName();
            CreateMutex(m_sLogFileNameBase);
            m_sLogDir = sLogDir;
            m_sFileExt = ".log";
            m_sLogFileName = String.Format("{0}\\\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        public TextFileLogTarget(string sLogDir, string sLogFileNameBase)
        {
            m_nMaxSize = 204800;
            m_sErrorMsg = String.Empty;

            m_sLogFileNameBase = sLogFileNameBase;
            CreateMutex(m_sLogFileNameBase);
            m_sLogDir = sLogDir;
            m_sFileExt = ".log";
            m_sLogFileName = String.Format("{0}\\\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        public TextFileLogTarget(string sLogDir, string sLogFileNameBase, string sExtension)
        {
            m_nMaxSize = 204800;
            m_sErrorMsg = String.Empty;

            m_sLogFileNameBase = sLogFileNameBase;
            CreateMutex(m_sLogFileNameBase);
            m_sLogDir = sLogDir;
            // The extension always gets a leading dot, so txt and .txt both give .txt.
            if (!sExtension.StartsWith("."))
            {
                m_sFileExt = "." + sExtension;
            }
            else
            {
                m_sFileExt = sExtension;
            }
            m_sLogFileName = String.Format("{0}\\\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        public TextFileLogTarget(string sLogDir, string sLogFileNameBase, string sExtension, int nMaxSize)
        {
            m_nMaxSize = 204800;
            m_sErrorMsg = String.Empty;

            m_sLogFileNameBase = sLogFileNameBase;
            CreateMutex(m_sLogFileNameBase);
            m_sLogDir = sLogDir;
            if (!sExtension.StartsWith("."))
            {
                m_sFileExt = "." + sExtension;
            }
            else
            {
                m_sFileExt = sExtension;
            }
            m_nMaxSize = nMaxSize;
            m_sLogFileName = String.Format("{0}\\\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        /// <summary>
        /// Closing the writer first flushes its buffered text; both references are cleared so Open
        /// knows to rebuild the pair.
        /// </summary>
        protected void Close()
        {
            if (m_tw != null)
            {
                m_tw.Close();
                m_tw = null;
            }
            if (m_fstr != null)
            {
                m_fstr.Close();
                m_fstr = null;
            }
        }

        /// <summary>
        /// File.Create truncates any existing file of that name. The creation time is set
        /// explicitly, so a file recreated under the same name right after rotation carries the
        /// time of this call.
        /// </summary>
        protected void CreateNew()
        {
            FileStream fstr = File.Create(m_sLogFileName);
            if (fstr != null)
            {
                fstr.Close();
            }
            File.SetCreationTime(m_sLogFileName, DateTime.Now);
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Returns null, so DefaultConfigurationFactory writes an empty configuration_section for
        /// this target.
        /// </summary>
        public XmlElement GetConfigurationSection(IConfigurationObjectFactory config_factory)
        {
            return null;
        }

        /// <summary>
        /// In a web app this is the application path without its leading slash (/Shop gives Shop,
        /// the root / gives an empty string); otherwise it is the entry assembly's file name with a
        /// case-insensitive .exe removed (Tool.EXE gives Tool), or Error without an entry assembly.
        /// </summary>
        protected string GetExeName()
        {
            if (HttpContext.Current != null)
            {
                return HttpContext.Current.Request.ApplicationPath.Substring(1);
            }
            else
            {
                Assembly assem = Assembly.GetEntryAssembly();

                if (assem == null)
                {
                    return "Error";
                }

                string sFName = assem.Location;
                int nPos = sFName.LastIndexOf("\\");
                sFName = sFName.Substring(nPos + 1);

                if (sFName.ToLower().EndsWith(".exe"))
                {
                    return sFName.Substring(0, sFName.Length - 4);
                }
                else
                {
                    return sFName;
                }
            }
        }

        /// <summary>
        /// The web branch drops the last character of the physical application path, its trailing
        /// separator; without an entry assembly the TEMP directory is used.
        /// </summary>
        protected string GetInstallationDir()
        {
            if (HttpContext.Current != null)
            {
                string sDir = HttpContext.Current.Request.PhysicalApplicationPath;
                return sDir.Substring(0, sDir.Length - 1);
            }
            else
            {
                Assembly assem = Assembly.GetEntryAssembly();

                if (assem == null)
                {
                    return new DirectoryInfo(Environment.GetEnvironmentVariable("TEMP")).FullName;
                }

                string sFName = assem.Location;
                int nPos = sFName.LastIndexOf("\\");

                return sFName.Substring(0, nPos);
            }
        }

        public IConfigurationView GetView(bool bEditable)
        {
            return null;
        }

        /// <summary>
        /// Each setting falls back to the current value when absent. Because Open only opens a
        /// missing stream, a changed path takes effect at the next open, after Close or Release.
        /// </summary>
        public void Initialize(XmlElement config_props_elem)
        {
            XmlConfig config = new XmlConfig(config_props_elem);

            // The id comes from the parent of the settings element, that is, the object element
            // written by the configuration factory.
            m_sName = config.GetString("parent::*/@id");

            string formatter_ref_url = config.GetString("formatter_ref/@xpath");
            // The cast throws InvalidCastException if the referenced object is not an
            // ILogFormatter.
            m_formatter = (ILogFormatter)config.GetConfigObject(formatter_ref_url);

            m_sLogDir = config.GetString("log_directory", m_sLogDir);
            // A leading % marks an environment variable name: %TEMP becomes the full path held in
            // TEMP.
            if (m_sLogDir.StartsWith("%"))
            {
                DirectoryInfo di = new DirectoryInfo(Environment.GetEnvironmentVariable(m_sLogDir.Remove(0, 1)));

                m_sLogDir = di.FullName;
            }
            // In a web app the directory is passed through MapPath unless it is already a physical
            // path, such as one expanded from an environment variable.
            if (HttpContext.Current != null && !(Path.IsPathRooted(m_sLogDir) && !m_sLogDir.StartsWith("/")))
            {
                m_sLogDir = HttpContext.Current.Server.MapPath(m_sLogDir);
            }

            m_sLogFileNameBase = config.GetString("log_file_name_base", m_sLogFileNameBase);
            // The mutex is created again for the new base name.
            CreateMutex(m_sLogFileNameBase);

            string sExt = config.GetString("log_file_extension", m_sFileExt);
            // An empty extension keeps the current one; others gain a leading dot if missing.
            if (sExt != String.Empty)
            {
                if (sExt.StartsWith("."))
                {
                    m_sFileExt = sExt;
                }
                else
                {
                    m_sFileExt = "." + sExt;
                }
            }

            m_nMaxSize = config.GetInt("log_file_max_size", m_nMaxSize);

            m_sLogFileName = String.Format("{0}\\\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        protected void Open()
        {
            // If either stream is missing, both are closed and rebuilt, so the writer never wraps
            // a stale stream. FileShare.ReadWrite lets other handles read and write the file while
            // it is open.
            if (m_fstr == null || m_tw == null)
            {
                Close();

                if (!File.Exists(m_sLogFileName))
                {
                    CreateNew();
                }

                m_fstr = new FileStream(m_sLogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                m_fstr.Seek(0, SeekOrigin.End);
                m_tw = new StreamWriter(m_fstr);
            }
        }

        public void Release()
        {
            Close();
        }

        /// <summary>
        /// The file is moved to Base_(Y-M-D_h.m.s).ext in the log directory, using local time with
        /// unpadded numbers, so minute 5 is written as 5. File.Move throws if that name exists, for
        /// example after two rotations in one second.
        /// </summary>
        protected void Rename()
        {
            Close();
            DateTime now = DateTime.Now;
            string newName = String.Format("{0}\\{1}_({2}-{3}-{4}_{5}.{6}.{7}){8}",
                                            m_sLogDir,
                                            m_sLogFileNameBase,
                                            now.Year, 
                                            now.Month, 
                                            now.Day, 
                                            now.Hour, 
                                            now.Minute,
                                            now.Second,
                                            m_sFileExt);
            File.Move(m_sLogFileName, newName);
        }

        /// <summary>
        /// m_formatter must be set by Initialize or Formatter first; Format runs outside
        /// WriteToLog's try, so its exceptions reach the caller.
        /// </summary>
        public void Write(LogEntry le)
        {
            string sLogMsg = m_formatter.Format(le);
            WriteToLog(sLogMsg);
        }

        protected void WriteToLog(string sLogMsg)
        {
            // Any exception below is caught, so ReleaseMutex is reached on every path.
            m_Access.WaitOne();
            try
            {
                Open();

                // The check runs before writing, so a file can exceed the limit by one message; a
                // file already at 204800 bytes is moved aside and the message starts a fresh file.
                if (m_fstr.Length >= m_nMaxSize)
                {
                    Close();
                    Rename();
                    CreateNew();
                    Open();
                }

                if (m_tw != null)
                {
                    m_tw.Write(sLogMsg);
                    // Flushing after each message puts the text in the file at once instead of
                    // leaving it in the writer's buffer.
                    m_tw.Flush();
                }
            }
            catch (Exception ex)
            {
                // Failures are swallowed: the streams are dropped so the next write reopens the
                // file, and only the message is kept.
                Close();
                m_sErrorMsg = ex.Message;
            }
            m_Access.ReleaseMutex();
        }

        #region ILogTarget Members

        public string Id
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }

        public ILogFormatter Formatter
        {
            get
            {
                return m_formatter;
            }
            set
            {
                m_formatter = value;
            }
        }

        #endregion
    }
}
