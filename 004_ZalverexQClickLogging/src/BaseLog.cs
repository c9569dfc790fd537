/*
 * Keeps an ordered collection of log categories and sends debug, info, warning and error messages
 * to the categories at positions 0 to 3. The constructor fills those four positions and then
 * attaches a text-file target to every category. Each Configure overload first releases and clears
 * the targets of every category. It then either rebuilds the setup from XML, which can also
 * replace categories by position, or attaches one text-file target and/or one console target to
 * all categories according to flags. The process name and id are read from the current process
 * only when first needed and then cached, with -1 meaning not yet read.
 */
using System;
using System.Diagnostics;

using System.Xml;

namespace Zalverex.QClick.Logging
{
	/// <summary>
	/// Summary description for BaseLog.
	/// </summary>
	public class BaseLog : ILogProxy
	{
		#region Member Variables

		/// <summary>
		/// Position matters here: the level properties below read indexes 0 to 3 directly. These
		/// four entries must therefore stay first and in this order.
		/// </summary>
		protected LogCategoryCollection m_cats = new LogCategoryCollection();
		protected string m_sProcessName = String.Empty;
		protected int m_nProcessId = -1;
		protected bool m_bUseProcessInfo = true;

		#endregion

		#region Constructors

		public BaseLog()
		{
			// Inserting by explicit index fixes Debug, Info, Warning and Error at positions 0 to
			// 3. The second argument names the setting that decides whether each category starts
			// enabled.
			m_cats.Insert(0, new DefaultLogCategory("Debug",   "debug_logging_enabled"));
			m_cats.Insert(1, new DefaultLogCategory("Info",    "info_logging_enabled"));
			m_cats.Insert(2, new DefaultLogCategory("Warning", "warning_logging_enabled"));
			m_cats.Insert(3, new DefaultLogCategory("Error",   "error_logging_enabled"));

			// use default configuration.
			Configure(true, false);
		}

		#endregion

		#region Utilities

		/// <summary>
		/// When a category with the same name, compared without case, is already present, its index
		/// is returned and nothing is added. For example, adding "DEBUG" after the defaults returns
		/// 0.
		/// </summary>
		public int AddCategory(ILogCategory cat)
		{
			int n = GetCategoryIndex(cat.CategoryName);
			if (n < 0)
				return m_cats.Add(cat);
			else
				return n;
		}

		/// <summary>
		/// Every Configure overload starts here, so targets from an earlier configuration are not
		/// kept alongside the new ones.
		/// </summary>
		protected void ClearTargets()
		{
			foreach (ILogCategory cat in m_cats)
			{
				cat.ReleaseTargets();
				cat.ClearTargets();
			}
		}

		public void Configure(string sConfigFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(sConfigFile);
			this.Configure(doc.DocumentElement);
		}

		/// <summary>
		/// Category ids are read in document order, and the n-th configured category replaces
		/// position n. The first configured category therefore becomes DebugCategory, the second
		/// InfoCategory, and so on. With only two configured categories, positions 2 and 3 keep
		/// their old category objects, left without targets by the clearing above.
		/// </summary>
		public void Configure(XmlElement logging)
		{
			this.ClearTargets();

			// get configuration of categories.
			Zalverex.QClick.Logging.Configuration.XmlConfig config = new Zalverex.QClick.Logging.Configuration.XmlConfig(logging);
			string[] paths = config.GetStrings("//logging/categories/category/@id");
			for (int n=0; n<paths.Length; n++)
			{
				Zalverex.QClick.Logging.Configuration.IConfigurationObject cat_cfg = config.GetConfigObject(string.Format("//logging/categories/category[@id='{0}']", paths[n]));
				m_cats[n] = (ILogCategory)cat_cfg;
			}
		}

		/// <summary>
		/// One target instance of each kind is created and shared by all categories. All categories
		/// therefore write into the same text-file target and the same console target, and both use
		/// the same formatter.
		/// </summary>
		public void Configure(bool bUseTextFileTarget, bool bUseConsoleTarget)
		{
			this.ClearTargets();

			// use default target and formmater.
			ILogFormatter fmt = new DefaultLogFormatter("Default");

			if (bUseTextFileTarget)
			{
				ILogTarget text_file_target = new TextFileLogTarget();
				text_file_target.Formatter = fmt;
				foreach (ILogCategory cat in m_cats)
				{
					cat.AddTarget(text_file_target, null);
				}
			}

			if (bUseConsoleTarget)
			{
				ILogTarget console_target = new ConsoleLogTarget();
				console_target.Formatter = fmt;
				foreach (ILogCategory cat in m_cats)
				{
					cat.AddTarget(console_target, null);
				}
			}
		}

		public void Configure(string sConfigFile, string sXpathLoggingNode)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(sConfigFile);
			XmlElement logging = (XmlElement)doc.SelectSingleNode(sXpathLoggingNode);

			this.Configure(logging);
		}

		public void Configure(bool bUseTextFileTarget, bool bUseConsoleTarget, ILogFormatter formatter)
		{
			this.ClearTargets();

			if (bUseTextFileTarget)
			{
				ILogTarget text_file_target = new TextFileLogTarget();
				text_file_target.Formatter = formatter;
				foreach (ILogCategory cat in m_cats)
				{
					cat.AddTarget(text_file_target, null);
				}
			}

			if (bUseConsoleTarget)
			{
				ILogTarget console_target = new ConsoleLogTarget();
				console_target.Formatter = formatter;
				foreach (ILogCategory cat in m_cats)
				{
					cat.AddTarget(console_target, null);
				}
			}
		}

		public void Configure(bool bUseTextFileTarget, bool bUseConsoleTarget, ILogFormatter text_file_formatter, ILogFormatter console_formatter)
		{
			this.ClearTargets();

			if (bUseTextFileTarget)
			{
				ILogTarget tfTarget = new TextFileLogTarget();
				tfTarget.Formatter = text_file_formatter;
				foreach (ILogCategory cat in m_cats)
				{
					cat.AddTarget(tfTarget, null);
				}
			}

			if (bUseConsoleTarget)
			{
				ILogTarget coTarget = new ConsoleLogTarget();
				coTarget.Formatter = console_formatter;
				foreach (ILogCategory cat in m_cats)
				{
					cat.AddTarget(coTarget, null);
				}
			}
		}

		public ILogTarget FindTarget(string sTargetId)
		{
			foreach (ILogCategory cat in m_cats)
			{
				ILogTarget trg = cat.FindTarget(sTargetId);
				if (trg != null)
					return trg;
			}

			return null;
		}
		public ILogCategory GetCategory(string sCategoryName)
		{
			for (int n=0, nCount=m_cats.Count; n<nCount; n++)
			{
				if (m_cats[n].CategoryName == sCategoryName)
					return m_cats[n];
			}
			return null;
		}

		/// <summary>
		/// The comparison ignores case, and -1 means no category matched. A null name throws at the
		/// lowering step.
		/// </summary>
		public int GetCategoryIndex(string sCategoryName)
		{
			sCategoryName = sCategoryName.ToLower();
			for (int n=0, nCount=m_cats.Count; n<nCount; n++)
			{
				if (string.Compare(m_cats[n].CategoryName, sCategoryName, true) == 0)
					return n;
			}
			return -1;
		}

		/// <summary>
		/// Each Write*Message method forwards to the category behind its level property. Replacing
		/// that position through Configure therefore changes where these messages go.
		/// </summary>
		public void WriteDebugMessage(string sMessage, Location location, params object[] message_args)
		{
			DebugCategory.WriteMessage(sMessage, location, message_args);
		}

		public void WriteDebugMessage(string sMsgId, string sMessage, Location location, params object[] message_args)
		{
			DebugCategory.WriteMessage(sMsgId, sMessage, location, message_args);
		}

		public void WriteErrorMessage(Exception ex, Location location, bool bAppendStackTrace)
		{
			ErrorCategory.WriteMessage(ex, location, bAppendStackTrace);
		}

		public void WriteErrorMessage(string sMessage, Location location, params object[] message_args)
		{
			ErrorCategory.WriteMessage(sMessage, location, message_args);
		}

		public void WriteErrorMessage(string sMsgId, Exception ex, Location location, bool bAppendStackTrace)
		{
			ErrorCategory.WriteMessage(sMsgId, ex, location, bAppendStackTrace);
		}

		public void WriteErrorMessage(string sMsgId, string sMessage, Location location, params object[] message_args)
		{
			ErrorCategory.WriteMessage(sMsgId, sMessage, location, message_args);
		}

		public void WriteInfoMessage(string sMessage, Location location, params object[] message_args)
		{
			InfoCategory.WriteMessage(sMessage, location, message_args);
		}

		public void WriteInfoMessage(string sMsgId, string sMessage, Location location, params object[] message_args)
		{
			InfoCategory.WriteMessage(sMsgId, sMessage, location, message_args);
		}


		public void WriteWarningMessage(string sMessage, Location location, params object[] message_args)
		{
			WarningCategory.WriteMessage(sMessage, location, message_args);
		}

		public void WriteWarningMessage(string sMsgId, string sMessage, Location location, params object[] message_args)
		{
			WarningCategory.WriteMessage(sMsgId, sMessage, location, message_args);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Turning the flag on reads and caches the process name and id once. Turning it off keeps
		/// the cached values, but the getters then return an empty name and -1.
		/// </summary>
		public bool UseProcessInfo
		{
			get { return m_bUseProcessInfo; }
			set
			{
				m_bUseProcessInfo = value;
				if (m_bUseProcessInfo && m_nProcessId == -1)
				{
					m_sProcessName = Process.GetCurrentProcess().ProcessName;
					m_nProcessId = Process.GetCurrentProcess().Id;
				}
			}
		}

		public string ProcessName
		{
			get
			{
				if (!m_bUseProcessInfo)
					return string.Empty;

				if (m_nProcessId == -1)
				{
					m_sProcessName = Process.GetCurrentProcess().ProcessName;
					m_nProcessId = Process.GetCurrentProcess().Id;
				}

				return m_sProcessName;
			}
		}

		/// <summary>
		/// Returns -1 while process info is off; otherwise returns the cached id, reading it on
		/// first use.
		/// </summary>
		public int ProcessId
		{
			get
			{
				if (!m_bUseProcessInfo)
					return -1;

				if (m_nProcessId == -1)
				{
					m_sProcessName = Process.GetCurrentProcess().ProcessName;
					m_nProcessId = Process.GetCurrentProcess().Id;
				}

				return m_nProcessId;
			}
		}

		public ILogCategory DebugCategory
		{
			get { return m_cats[0]; }
		}

		public ILogCategory InfoCategory
		{
			get { return m_cats[1]; }
		}

		public ILogCategory WarningCategory
		{
			get { return m_cats[2]; }
		}

		public ILogCategory ErrorCategory
		{
			get { return m_cats[3]; }
		}

		public LogCategoryCollection Category
		{
			get { return m_cats; }
		}

        public abstract class defs
        {
            public const string debug_logging_enabled = "debug_logging_enabled";
            public const string info_logging_enabled = "info_logging_enabled";
            public const string warning_logging_enabled = "warning_logging_enabled";
            public const string error_logging_enabled = "error_logging_enabled";
        }
		#endregion
	}
}
