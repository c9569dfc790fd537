/*
 * Appends formatted log entries to a text file at directory\base+extension. Each write is locked
 * with a named mutex, so threads and processes using the same file name base take turns. Before
 * each write the file is created if missing or, once it has reached the size limit, renamed with a
 * timestamp suffix so that a new file starts. Constructors set the path parts and limit, and
 * Initialize may override them along with the formatter and id from an XML section; the file name
 * must be rebuilt whenever a part changes. Write errors are caught and kept in m_sErrorMsg rather
 * than thrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Reflection;

using Zalverex.QClick.Logging.Configuration;

namespace Zalverex.QClick.Logging
{
    public class SafeTextFileLogTarget : LogTargetBase
                                        , ILogTarget
                                        , IConfigurationObject
                                        , IDisposable
    {
        public SafeTextFileLogTarget()
        {
            // Size limit in bytes, compared with the file length before each write.
            m_nMaxSize = 204800;
            m_sErrorMsg = string.Empty;

            // The base name defaults to the web application path or the entry executable's name;
            // the mutex is named after it, so targets sharing a base lock each other even when
            // their directories differ.
            m_sLogFileNameBase = GetExeName();

            CreateMutex(m_sLogFileNameBase);

            m_sLogDir = GetInstallationDir();
            m_sFileExt = ".log";
            // For directory C:\logs and base app this gives C:\logs\app.log.
            m_sLogFileName = string.Format("{0}\\{1}{2}",
                m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        public SafeTextFileLogTarget(string sLogDir)
        {
            m_nMaxSize = 204800;
            m_sErrorMsg = string.Empty;

            m_sLogFileNameBase = GetExeName();

            CreateMutex(m_sLogFileNameBase);

            m_sLogDir = sLogDir;
            m_sFileExt = ".log";
            m_sLogFileName = string.Format("{0}\\{1}{2}",
                m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        public SafeTextFileLogTarget(string sLogDir, string sLogFileNameBase)
        {
            m_nMaxSize = 204800;
            m_sErrorMsg = string.Empty;

            m_sLogFileNameBase = sLogFileNameBase;

            CreateMutex(m_sLogFileNameBase);

            m_sLogDir = sLogDir;
            m_sFileExt = ".log";
            m_sLogFileName = string.Format("{0}\\{1}{2}",
                m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        public SafeTextFileLogTarget(string sLogDir, string sLogFileNameBase, string sExtension)
        {
            m_nMaxSize = 204800;
            m_sErrorMsg = string.Empty;

            m_sLogFileNameBase = sLogFileNameBase;

            CreateMutex(m_sLogFileNameBase);

            m_sLogDir = sLogDir;

            // An extension without a leading dot gets one, so "txt" becomes ".txt".
            if (! sExtension.StartsWith("."))
                m_sFileExt = "." + sExtension;
            else
                m_sFileExt = sExtension;

            m_sLogFileName = string.Format("{0}\\{1}{2}",
                            m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        public SafeTextFileLogTarget(string sLogDir, string sLogFileNameBase, string sExtension,
                                                                                int nMaxSize)
        {
            m_nMaxSize = 204800;
            m_sErrorMsg = string.Empty;

            m_sLogFileNameBase = sLogFileNameBase;

            CreateMutex(m_sLogFileNameBase);

            m_sLogDir = sLogDir;

            if (! sExtension.StartsWith("."))
                m_sFileExt = "." + sExtension;
            else
                m_sFileExt = sExtension;

            // Overrides the default limit set at the top of this constructor.
            m_nMaxSize = nMaxSize;

            m_sLogFileName = string.Format("{0}\\{1}{2}",
                            m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }

        protected void BackUpFile()
        {
            System.DateTime timeNow = DateTime.Now;

            // Just append the date and time as a suffix to the filename
            //
            string sBackupFile = string.Format("{0}\\{1}_({2}-{3}-{4}_{5}.{6}.{7}){8}",
                m_sLogDir, m_sLogFileNameBase,
                timeNow.Year, timeNow.Month, timeNow.Day,
                timeNow.Hour, timeNow.Minute, timeNow.Second, m_sFileExt);

            // The date and time parts are not zero-padded, and the timestamp has one-second
            // resolution.
            File.Move(m_sLogFileName, sBackupFile);
        }

        protected void CreateNew()
        {
            // Creates an empty file and closes its handle at once, so the later AppendText can
            // open it.
            using (File.Create(m_sLogFileName))
            {}

            File.SetCreationTime(m_sLogFileName, DateTime.Now); 
        }

        #region IConfigurationObject Members

        public XmlElement GetConfigurationSection(IConfigurationObjectFactory config_factory)
        {
            return null;
        }

        protected string GetExeName()
        {
            System.Reflection.Assembly entryasm;

            // In a web request the name is the application's virtual path without its leading
            // slash, so "/shop" gives "shop".
            if (System.Web.HttpContext.Current != null)
            {
                return System.Web.HttpContext.Current.Request.ApplicationPath.Substring(1);
            }
            else
            {
                entryasm = Assembly.GetEntryAssembly();

                if (entryasm == null)
                {
                    // Default to something sane
                    return "Error";
                }
                else
                {
                    string sAsmLocation = entryasm.Location;

                    // Keeps the file name after the last backslash and drops a case-insensitive
                    // ".exe": C:\apps\Tool.EXE gives Tool, while other extensions stay in place.
                    int nLastSep = sAsmLocation.LastIndexOf("\\");
                    sAsmLocation = sAsmLocation.Substring(nLastSep + 1);
                    if (sAsmLocation.ToLower().EndsWith(".exe"))
                        return sAsmLocation.Substring(0, sAsmLocation.Length - 4);
                    else
                        return sAsmLocation;
                }
            }
        }

        protected string GetInstallationDir()
        {
            System.Reflection.Assembly entryasm;
            string s;
            int nLastSep;

            if (System.Web.HttpContext.Current != null)
            {
                string sAppDir = System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
                // Drops the final character, the trailing separator of the physical path, so the
                // formatted file name adds exactly one backslash.
                return sAppDir.Substring(0, sAppDir.Length - 1);
            }
            else
            {
                entryasm = Assembly.GetEntryAssembly();

                if (entryasm == null)
                {
                    // use current directory
                    return ".";
                }

                s = entryasm.Location;
                nLastSep = s.LastIndexOf("\\");

                // The directory of the entry assembly, without a trailing backslash.
                return s.Substring(0, nLastSep);
            }
        }

        public IConfigurationView GetView(bool bEditable)
        {
            return null;
        }

        public void Initialize(XmlElement config_props_elem)
        {
            // defaults are set in the constructor

            XmlConfig cmap = new XmlConfig(config_props_elem);

            // The id comes from the parent element's id attribute.
            m_sName = cmap.GetString("parent::*/@id");

            // The formatter is found through an XPath given in the section and cast to
            // ILogFormatter, so the configured object must implement that interface.
            string sFormatterXpath = cmap.GetString("formatter_ref/@xpath");
            m_formatter =
                (ILogFormatter) cmap.GetConfigObject(sFormatterXpath);

            // Set up the defaults
            //
            string sDefaultLogDir = m_sLogDir;
            // sDefaultLogDir keeps the constructor's directory so the check below can tell a
            // configured value from the default.
            m_sLogDir =
                cmap.GetString("log_directory", m_sLogDir);

            // For web apps a configured directory is taken as a virtual path; the default
            // from the constructor is already physical.
            if (System.Web.HttpContext.Current != null && m_sLogDir != sDefaultLogDir)
                m_sLogDir = System.Web.HttpContext.Current.Server.MapPath(m_sLogDir);

            m_sLogFileNameBase =
                cmap.GetString("log_file_name_base", m_sLogFileNameBase);

            // Recreated because the base name, and with it the mutex name, may have changed;
            // CreateMutex closes the old mutex.
            CreateMutex(m_sLogFileNameBase);

            string sExt =
                cmap.GetString("log_file_extension", m_sFileExt);

            // An empty configured extension keeps the current one; otherwise a missing leading dot
            // is added.
            if (sExt != string.Empty)
            {
                if (sExt.StartsWith("."))
                    m_sFileExt = sExt;
                else
                    m_sFileExt = "." + sExt;
            }

            m_nMaxSize =
                cmap.GetInt("log_file_max_size", m_nMaxSize);

            // Rebuilt last so the path reflects every value read above.
            m_sLogFileName = string.Format("{0}\\{1}{2}",
                m_sLogDir, m_sLogFileNameBase, m_sFileExt);
        }
        
        #endregion

        #region ILogTarget Members
        public void Release()
        {}

        public void Write(LogEntry le)
        {
            // A formatter must be set, through the property or Initialize, before the first Write.
            string sLogMsg = m_formatter.Format(le);

            WriteToLog(sLogMsg);
        }
        
        //////////////////////////////////////////////////////////////////////
        // write_to_log
        // Just dump everything to a log file.
        // DANGER: may get locked if two processes try re-sizing the file.
        //
        protected void WriteToLog(string sLogMsg)
        {
            // Waits without a timeout; the mutex is released after the try/catch, so a caught
            // failure still frees it.
            m_Access.WaitOne();

            // If the log file exceeds a certain size
            // append a timestamp and save a backup
            // of the file
            try
            {
                if (File.Exists(m_sLogFileName)) 
                {
                    FileInfo finfo = new FileInfo(m_sLogFileName);
                    // Once the file has reached m_nMaxSize bytes it is renamed, and
                    // File.AppendText below then creates a new file at the original path.
                    if (finfo.Length >= m_nMaxSize)
                    {
                        // Back up the file
                        //
                        BackUpFile();
                    }
                }
                else
                {
                    CreateNew();
                }

                using(StreamWriter streamWriter =
                        File.AppendText(m_sLogFileName))
                {
                    streamWriter.Write(sLogMsg);
                }
            }
            catch(System.Exception e)
            {
                // The failure is recorded, the message is not written, and nothing is thrown to
                // the caller.
                m_sErrorMsg = e.Message;
            }

            m_Access.ReleaseMutex();
        }

        public string Id
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        public ILogFormatter Formatter
        {
            get { return m_formatter;}
            set { m_formatter = value; }
        }

        #endregion

        protected string m_sLogDir;
        protected string m_sLogFileNameBase;
        protected string m_sFileExt;
        protected string m_sLogFileName;
        protected int m_nMaxSize;
        /// <summary>
        /// Message of the last exception caught while writing.
        /// </summary>
        protected string m_sErrorMsg;
        protected ILogFormatter m_formatter;
        protected string m_sName;

        #region IDisposable Members

        public void Dispose()
        {
            
        }

        #endregion
    }
}
