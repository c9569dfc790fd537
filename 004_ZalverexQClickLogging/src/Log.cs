/*
 * Holds a process-wide set of log categories in fixed slots, together with the static entry points
 * that configure and reach them. The static constructor fills the Debug, Info, Warning and Error
 * slots and attaches a text-file target, so logging works before any explicit setup. Each
 * Configure overload first releases and clears every category's targets. It then either attaches
 * shared text-file and console targets to all categories or replaces categories from an XML
 * logging section. LogProxy and the four category properties read the slots on each call, so later
 * reconfiguration reaches existing callers, while TargetManager searches targets across categories
 * and the process-info members cache the process name and id on demand.
 */
#region using directives

using System;
using System.Diagnostics;
using System.Xml;

using Zalverex.QClick.Logging.Configuration;

#endregion

namespace Zalverex.QClick.Logging
{
	public class Log
	{
		/// <summary>
		/// String keys passed to each default category as the second constructor argument.
		/// </summary>
		public abstract class defs
		{
			public const string debug_logging_enabled = "debug_logging_enabled";
			public const string info_logging_enabled = "info_logging_enabled";
			public const string warning_logging_enabled = "warning_logging_enabled";
			public const string error_logging_enabled = "error_logging_enabled";
		}

        /// <summary>
        /// Routes each level-specific call to the matching category property; because that property
        /// is read on every call, a category replaced by Configure(XmlElement) receives later
        /// messages.
        /// </summary>
        public class LogProxy : ILogProxy
        {
            public void WriteDebugMessage(string sMessage, Location location,
                        params object[] message_args)
            {
                Log.DebugCategory.WriteMessage(sMessage, location, message_args);
            }

            public void WriteDebugMessage(string sMsgId, string sMessage, Location location,
                        params object[] message_args)
            {
                Log.DebugCategory.WriteMessage(sMsgId, sMessage, location, message_args);
            }

            public void WriteErrorMessage(Exception ex, Location location, bool bAppendStackTrace)
            {
                Log.ErrorCategory.WriteMessage(ex, location, bAppendStackTrace);
            }

            public void WriteErrorMessage(string sMessage, Location location,
                        params object[] message_args)
            {
                Log.ErrorCategory.WriteMessage(sMessage, location, message_args);
            }

            public void WriteErrorMessage(string sMsgId, Exception ex, Location location,
                        bool bAppendStackTrace)
            {
                Log.ErrorCategory.WriteMessage(sMsgId, ex, location, bAppendStackTrace);
            }

            public void WriteErrorMessage(string sMsgId, string sMessage, Location location,
                        params object[] message_args)
            {
                Log.ErrorCategory.WriteMessage(sMsgId, sMessage, location, message_args);
            }

            public void WriteInfoMessage(string sMessage, Location location,
                        params object[] message_args)
            {
                Log.InfoCategory.WriteMessage(sMessage, location, message_args);
            }

            public void WriteInfoMessage(string sMsgId, string sMessage, Location location,
                        params object[] message_args)
            {
                Log.InfoCategory.WriteMessage(sMsgId, sMessage, location, message_args);
            }

            public void WriteWarningMessage(string sMessage, Location location,
                        params object[] message_args)
            {
                Log.WarningCategory.WriteMessage(sMessage, location, message_args);
            }

            public void WriteWarningMessage(string sMsgId, string sMessage, Location location,
                        params object[] message_args)
            {
                Log.WarningCategory.WriteMessage(sMsgId, sMessage, location, message_args);
            }
        }

        public class TrgMgr
        {
            /// <summary>
            /// Searches categories in slot order and returns the first target with the given id, or
            /// null when no category has it; after a Configure(bool, bool, ...) call every category
            /// holds the same target instances, so the first category already finds them.
            /// </summary>
            public ILogTarget FindTarget(string sTargetId)
            {
                foreach (ILogCategory cat in Log.m_cats)
                {
                    ILogTarget t = cat.FindTarget(sTargetId);
                    if (t != null)
                    {
                        return t;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Shared instances; neither holds state of its own, and both only forward to the static
        /// members.
        /// </summary>
        public static ILogProxy proxy = new LogProxy();
        public static TrgMgr TargetManager = new TrgMgr();

        /// <summary>
        /// Holds categories at the indexes named by LogCategory values; AddCategory appends further
        /// ones after them.
        /// </summary>
        protected static LogCategoryCollection m_cats = new LogCategoryCollection();

        /// <summary>
        /// Cache for the process name and id, where an id of -1 means not yet read;
        /// m_bUseProcessInfo decides whether the getters hand them out.
        /// </summary>
        protected static string m_sProcessName = string.Empty;
        protected static int m_nProcessId = -1;
        protected static bool m_bUseProcessInfo = false;

        static Log()
        {
            // Each default category is inserted at the index its LogCategory value names, which is
            // the index DebugCategory, InfoCategory, WarningCategory and ErrorCategory read back.
            m_cats.Insert((int) LogCategory.DEBUG,
                        new DefaultLogCategory("Debug", defs.debug_logging_enabled));

            m_cats.Insert((int) LogCategory.INFO,
                        new DefaultLogCategory("Info", defs.info_logging_enabled));

            m_cats.Insert((int) LogCategory.WARNING,
                        new DefaultLogCategory("Warning", defs.warning_logging_enabled));

            m_cats.Insert((int) LogCategory.ERROR,
                        new DefaultLogCategory("Error", defs.error_logging_enabled));

            // Starts with one text-file target and no console target on every category.
            Configure(true, false);
        }

		public static int AddCategory(ILogCategory cat)
		{
			// Don't allow categories with duplicate names
			//
			int nIndex = GetCategoryIndex(cat.CategoryName);
			// A name that already exists, matched ignoring case, returns that existing index and
			// the passed category is not stored; otherwise the new one is appended and its new
			// index returned.
			if (nIndex>=0)
				return nIndex;

			return m_cats.Add(cat);
		}

        protected static void ClearTargets()
        {
            foreach (ILogCategory cat in m_cats)
            {
                // Targets are released while the category still holds them and only then dropped;
                // a target shared by several categories is released once for each category holding
                // it.
                cat.ReleaseTargets();
                cat.ClearTargets();
            }
        }

        public static void Configure(string sConfigFile)
        {
            XmlDocument doc = new XmlDocument();

            // Load throws if the file is missing or not well-formed XML, and at that point no
            // targets have been cleared yet.
            doc.Load(sConfigFile);

            Configure(doc.DocumentElement);
        }

		public static void Configure(XmlElement logging)
		{
            // Every existing category loses its targets first; slots the section does not replace
            // are left with no targets.
            ClearTargets();

			XmlConfig config_map = new XmlConfig(logging);

			// An id's position in the returned array, not its text, picks the slot it replaces, so
			// it decides which of Debug, Info, Warning and Error that configured category becomes.
			string[] categories = config_map.GetStrings(
									"//logging/categories/category/@id");

			for (int i=0; i<categories.Length; i++)
			{
				IConfigurationObject cat = config_map.GetConfigObject(
                                            "//logging/categories/category[@id='" + 
                                            categories[i] + "']");
				
                // Replaces the category in slot i; a fifth or later category has no slot and throws.
                m_cats[i] = (ILogCategory) cat;
			}
		}
		
		// This utility method sets up the log system so that all categories
		// contain the same output targets.
		//
		public static void Configure(bool bUseTextFileTarget, bool bUseConsoleTarget)
		{
			// When both flags are set, the two targets share one formatter; each target instance
			// is added to every category with a null location filter, and with both flags false
			// every category is left without targets.
			Log.ClearTargets();

            ILogFormatter formatter = new DefaultLogFormatter("Default");

			if (bUseTextFileTarget)
			{
				ILogTarget target = new TextFileLogTarget();
				target.Formatter = formatter;

				foreach (ILogCategory cat in Log.m_cats)
					cat.AddTarget(target, null);
			}

			if (bUseConsoleTarget)
			{
				ILogTarget target = new ConsoleLogTarget();
				target.Formatter = formatter;

				foreach (ILogCategory cat in Log.m_cats)
					cat.AddTarget(target, null);
			}
		}

        public static void Configure(string sConfigFile, string sXpathLoggingNode)
        {
            XmlDocument doc = new XmlDocument();

            doc.Load(sConfigFile);

            // With no matching node a null element is passed on; a node that is not an element,
            // such as an attribute, makes the cast throw InvalidCastException.
            XmlElement el = (XmlElement) (doc.SelectSingleNode(sXpathLoggingNode));

            Configure(el);
        }

		// This utility method sets up the log system so that all categories
		// contain the same output targets.
		//
		public static void Configure(bool bUseTextFileTarget, bool bUseConsoleTarget,
                                                        ILogFormatter formatter)
		{
			// The caller's formatter is shared by both targets.
			Log.ClearTargets();
			
			if (bUseTextFileTarget)
			{
				ILogTarget target = new TextFileLogTarget();
				target.Formatter = formatter;

				foreach (ILogCategory cat in Log.m_cats)
					cat.AddTarget(target, null);
			}

			if (bUseConsoleTarget)
			{
				ILogTarget target = new ConsoleLogTarget();
				target.Formatter = formatter;

				foreach (ILogCategory cat in Log.m_cats)
					cat.AddTarget(target, null);
			}
		}

		// This utility method sets up the log system so that all categories
		// contain the same output targets.
		//
		public static void Configure(bool bUseTextFileTarget, bool bUseConsoleTarget,
                            ILogFormatter text_file_formatter, 
                            ILogFormatter console_formatter)
		{
			// Each target gets its own formatter, so file and console output can differ.
			Log.ClearTargets();
			
			if (bUseTextFileTarget)
			{
				ILogTarget target = new TextFileLogTarget();
				target.Formatter = text_file_formatter;

				foreach (ILogCategory cat in Log.m_cats)
					cat.AddTarget(target, null);
			}

			if (bUseConsoleTarget)
			{
				ILogTarget target = new ConsoleLogTarget();
				target.Formatter = console_formatter;

				foreach (ILogCategory cat in Log.m_cats)
					cat.AddTarget(target, null);
			}
		}

		public static ILogCategory GetCategory(string sCategoryName)
		{
            int nCount = m_cats.Count;
			for (int i=0; i<nCount; i++)
			{
                // Unlike GetCategoryIndex this comparison is exact, so "debug" does not find the
                // category named "Debug"; null is returned when nothing matches.
                if (m_cats[i].CategoryName == sCategoryName)
				{
					return m_cats[i];
				}
			}
			
			return null;
		}

		public static int GetCategoryIndex(string sCategoryName)
		{
            // The argument is lower-cased and the comparison ignores case, so stored names with
            // capitals are found too.
            sCategoryName = sCategoryName.ToLower();

			int nCount = m_cats.Count;
			for (int i=0; i<nCount; i++)
			{
                if (string.Compare(m_cats[i].CategoryName, sCategoryName, true) == 0)
				{
					return i;
				}
			}
			
			return -1;
		}

		public static bool UseProcessInfo
		{
			get { return m_bUseProcessInfo; }
            set
            {
                m_bUseProcessInfo = value;
                // The process is queried only on the first enable; turning the flag off keeps the
                // cached values, and turning it on again reuses them.
                if (! m_bUseProcessInfo || m_nProcessId != -1)
                    return;

                m_sProcessName = Process.GetCurrentProcess().ProcessName;
                m_nProcessId = Process.GetCurrentProcess().Id;
            }
		}

		public static string ProcessName
		{
			get
			{
			    // Returns an empty name while process info is disabled, even when values were
			    // cached earlier.
			    if (! m_bUseProcessInfo)
					return string.Empty;

				if (m_nProcessId == -1)
				{
					m_sProcessName = Process.GetCurrentProcess().ProcessName;
                    m_nProcessId = Process.GetCurrentProcess().Id;
				}

				return m_sProcessName;
			}
		}
		
		public static int ProcessId
		{
			get
			{
				// Returns -1 while disabled; otherwise fills the cache on first use, the same way
				// the setter does.
				if (! m_bUseProcessInfo)
					return -1;

				if (m_nProcessId == -1)
				{
					m_sProcessName = Process.GetCurrentProcess().ProcessName;
					m_nProcessId = Process.GetCurrentProcess().Id;
				}

				return m_nProcessId;
			}
		}

		public static ILogCategory DebugCategory
		{
			get
			{
				// Returns whatever category currently sits in the DEBUG slot, including one
				// replaced by Configure(XmlElement); the other three level properties work the
				// same way.
				return m_cats[(int)LogCategory.DEBUG];
			}
		}
		
		public static ILogCategory InfoCategory
		{
			get
			{
				return m_cats[(int)LogCategory.INFO];
			}
		}
		
		public static ILogCategory WarningCategory
		{
			get
			{
				return m_cats[(int)LogCategory.WARNING];
			}
		}

		public static ILogCategory ErrorCategory
		{
			get
			{
				return m_cats[(int)LogCategory.ERROR];
			}
		}

        /// <summary>
        /// Exposes the live collection, so callers can add or replace categories directly.
        /// </summary>
        public static LogCategoryCollection Category
        {
            get { return m_cats; }
        }
	}
}
