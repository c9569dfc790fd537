/*
 * Appends each log entry to a file named directory\base plus extension, saving it with
 * FilePersistence.Save rather than as formatted text. The file stream is opened on the first write
 * and kept open between writes. Each write waits on m_Access, so writes through this target run
 * one at a time. Once the stream length reaches the size limit, the file is renamed with a time
 * stamp and a new empty file is started. Initialize can override the directory, base name,
 * extension and limit from XML, and then rebuilds the full file name.
 */
using System;
using System.IO;
using System.Reflection;

using System.Xml;

using System.Web;

namespace Zalverex.QClick.Logging
{
	public class BinaryFileLogTarget : LogTargetBase, ILogTarget, Zalverex.QClick.Logging.Configuration.IConfigurationObject, IDisposable
	{
		#region Members

		protected string	m_sLogDir;
		protected string	m_sLogFileNameBase;
		protected string	m_sFileExt;
		protected string	m_sLogFileName;
		
		/// <summary>
		/// The limit is 512,000 bytes unless a constructor or Initialize sets another.
		/// </summary>
		protected int		m_nMaxSize = 500*1024;
		
		protected string	m_sErrorMsg = String.Empty;

		protected FileStream	m_fstr;
		protected string   m_sId;

		#endregion
		
		#region Constructors
		
		public BinaryFileLogTarget()
		{
			m_sLogFileNameBase = GetExeName();
			CreateMutex(m_sLogFileNameBase);
			
			m_sLogDir = GetInstallationDir();
			m_sFileExt = ".blog";
			// Directory, base name and extension are joined with a backslash. For example,
			// directory D:\logs, base tool and .blog give D:\logs\tool.blog.
			m_sLogFileName = String.Format("{0}\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
		}
		
		public BinaryFileLogTarget(string sLogDir)
		{
			m_sLogFileNameBase = GetExeName();
			CreateMutex(m_sLogFileNameBase);
			
			m_sLogDir = sLogDir;
			m_sFileExt = ".blog";
			m_sLogFileName = String.Format("{0}\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
		}
		
		public BinaryFileLogTarget(string sLogDir, string sLogFileNameBase)
		{
			m_sLogFileNameBase = sLogFileNameBase;
			CreateMutex(m_sLogFileNameBase);
			
			m_sLogDir = sLogDir;
			m_sFileExt = ".blog";
			m_sLogFileName = String.Format("{0}\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
		}
		
		public BinaryFileLogTarget(string sLogDir, string sLogFileNameBase, string sExtension)
		{
			m_sLogFileNameBase = sLogFileNameBase;
			CreateMutex(m_sLogFileNameBase);
			
			m_sLogDir = sLogDir;
			// A missing leading dot is added, so "log" and ".log" both give ".log".
			if (!sExtension.StartsWith("."))
				m_sFileExt = "." + sExtension;
			else
				m_sFileExt = sExtension;

			m_sLogFileName = String.Format("{0}\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
		}
		
		public BinaryFileLogTarget(string sLogDir, string sLogFileNameBase, string sExtension, int nMaxSize)
		{
			m_sLogFileNameBase = sLogFileNameBase;
			CreateMutex(m_sLogFileNameBase);
			
			m_sLogDir = sLogDir;
			if (!sExtension.StartsWith("."))
				m_sFileExt = "." + sExtension;
			else
				m_sFileExt = sExtension;
			
			m_nMaxSize = nMaxSize;
			
			m_sLogFileName = String.Format("{0}\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
		}
		#endregion
		
		#region Utilities

		protected void Close()
		{
			if (m_fstr != null)
			{
				m_fstr.Close();
				m_fstr = null;
			}
		}
		
		protected void CreateNew()
		{
			FileStream fstr = File.Create(this.m_sLogFileName);
			if (fstr != null)
				fstr.Close();
			File.SetCreationTime(m_sLogFileName, DateTime.Now);
		}

        public void Dispose()
        {
            this.Close();
        }

        public System.Xml.XmlElement GetConfigurationSection(Zalverex.QClick.Logging.Configuration.IConfigurationObjectFactory config_factory)
        {
            return null;
        }

		/// <summary>
		/// Under ASP.NET this is the application virtual path without its leading slash, so "/shop"
		/// gives "shop". Otherwise it is the entry assembly file name after the last backslash,
		/// with a trailing ".exe" removed in any case, so tool.EXE gives tool. With no entry
		/// assembly the result is "Error".
		/// </summary>
		protected string GetExeName()
		{
			if (HttpContext.Current != null)
			{
				return HttpContext.Current.Request.ApplicationPath.Substring(1);
			}
					
			Assembly entryAsm = Assembly.GetEntryAssembly();
			if (entryAsm == null)
				return "Error";

			string location = entryAsm.Location;
			int pos = location.LastIndexOf("\\");
			string name = location.Substring(pos+1);
			if (name.ToLower().EndsWith(".exe"))
				return name.Substring(0, name.Length-4);
			else
				return name;
		}
		
		/// <summary>
		/// Under ASP.NET this is the physical application path with its last character removed,
		/// which drops the trailing separator. Otherwise it is the entry assembly's folder, or "."
		/// when there is no entry assembly.
		/// </summary>
		protected string GetInstallationDir()
		{
			if (HttpContext.Current != null)
			{
				string dir = HttpContext.Current.Request.PhysicalApplicationPath;
				return dir.Substring(0, dir.Length-1);
			}
			
			Assembly entryAsm = Assembly.GetEntryAssembly();
			if (entryAsm == null)
				return ".";
			
			string location = entryAsm.Location;
			int pos = location.LastIndexOf("\\");
			return location.Substring(0, pos);
		}

        public Zalverex.QClick.Logging.Configuration.IConfigurationView GetView(bool bEditable)
        {
            return null;
        }

		public void Initialize(XmlElement config_props_elem)
		{
			Zalverex.QClick.Logging.Configuration.XmlConfig cfg = new Zalverex.QClick.Logging.Configuration.XmlConfig(config_props_elem);

			m_sId = cfg.GetString("parent::*/@id");

			string sDefaultDir = m_sLogDir;
			m_sLogDir = cfg.GetString("log_directory", m_sLogDir);
			// Under ASP.NET a configured directory is treated as a virtual path and mapped to a
			// physical one.
			if (HttpContext.Current != null && m_sLogDir != sDefaultDir)
			{
				m_sLogDir = HttpContext.Current.Server.MapPath(m_sLogDir);
			}
			
			m_sLogFileNameBase = cfg.GetString("log_file_name_base", m_sLogFileNameBase);
			// The mutex is created again because the base name it is keyed on may have just
			// changed.
			CreateMutex(m_sLogFileNameBase);
			
			// An empty configured extension keeps the current one; otherwise a leading dot is
			// added when it is missing.
			string extension = cfg.GetString("log_file_extension", m_sFileExt);
			if (extension != string.Empty)
			{
				if (extension.StartsWith("."))
					m_sFileExt = extension;
				else
					m_sFileExt = "." + extension;
			}
			
			m_nMaxSize = cfg.GetInt("log_file_max_size", m_nMaxSize);
			
			m_sLogFileName = String.Format("{0}\\{1}{2}", m_sLogDir, m_sLogFileNameBase, m_sFileExt);
		}

		/// <summary>
		/// Does nothing while a stream is open. The file is opened with read and write sharing, so
		/// others can open it while this target holds it.
		/// </summary>
		protected void Open()
		{
			if (m_fstr == null)
			{
				Close();
				
				if (!File.Exists(m_sLogFileName))
				{
					CreateNew();
				}

				m_fstr = new FileStream(m_sLogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
				m_fstr.Seek(0, SeekOrigin.End);
			}
		}

		public void Release()
		{
			this.Close();
		}

		/// <summary>
		/// Moves the current file to base_(year-month-day_hour.minute.second) plus extension in the
		/// same directory. The numbers are written without zero padding.
		/// </summary>
		protected void Rename()
		{
			Close();
		
			DateTime dt = DateTime.Now;

			string newName = String.Format("{0}\\{1}_({2}-{3}-{4}_{5}.{6}.{7}){8}",
				m_sLogDir,
				m_sLogFileNameBase,
				dt.Year,
				dt.Month,
				dt.Day,
				dt.Hour,
				dt.Minute,
				dt.Second,
				m_sFileExt);

			File.Move(m_sLogFileName, newName);
		}

		public void Write(LogEntry le)
		{
			WriteToLog(le);
		}

		/// <summary>
		/// On rollover the stream is closed before the file is moved, and a new empty file is
		/// opened in its place. Any exception closes the stream, so the next write reopens it, and
		/// the message is recorded. The mutex is released after the catch block in either case.
		/// </summary>
		protected void WriteToLog(LogEntry le)
		{
			m_Access.WaitOne();
			try
			{
				Open();
			
				if (m_fstr.Length >= m_nMaxSize)
				{
					Close();
					Rename();
					CreateNew();
					Open();
				}
			
				if (m_fstr != null)
				{
					Zalverex.QClick.Common.FilePersistence.Save(le, m_fstr);
					m_fstr.Flush();
				}
			}
			catch (Exception ex)
			{
				Close();
				m_sErrorMsg = ex.Message;
			}
			m_Access.ReleaseMutex();
		}
      public string Id
      {
         set
         {
            m_sId = value;
         }

         get
         {
            return m_sId;
         }
      }
    
      /// <summary>
      /// Entries are saved as objects, so no formatter is used: the setter discards the value and
      /// the getter returns null.
      /// </summary>
      public ILogFormatter Formatter
      {
         set{}
         get
         {
            return null;
         }
      }
		#endregion
	}
}
