/*
 * Represents one named log level. It holds an enabled flag, an optional category-wide location
 * filter, and a list of targets, each paired with its own optional location filter. Every
 * WriteMessage overload goes through one of two Write methods into WriteToTargets. That method
 * fills in the caller's location when none was given, applies the category filter, formats the
 * message, and hands a new LogEntry to each target whose filter passes. Initialize rebuilds the
 * name, flag, targets and filter from XML, reusing targets that the shared target manager already
 * holds.
 */
using System;
using Zalverex.QClick.Common;

using System.Xml;

namespace Zalverex.QClick.Logging
{
	/// <summary>
	/// Summary description for DefaultLogCategory.
	/// </summary>
	public class DefaultLogCategory : ILogCategory, Zalverex.QClick.Logging.Configuration.IConfigurationObject
	{
		#region Member Variables

		protected string				m_sCategoryName;
		protected bool					m_bEnabled;
		protected ILocationFilter		m_LocationFilter;
		protected LogTargetCollection   m_targets;
		protected LogEntry				m_def_log_entry;
		#endregion

		#region Constructors

		public DefaultLogCategory()
		{
			m_targets = new LogTargetCollection();
			m_def_log_entry = new LogEntry(null, "t", null, "l", "category", true);
			m_sCategoryName = null;
			m_bEnabled = true;
		}

		public DefaultLogCategory(string sCategoryName, string sEnableSettingName)
		{
			m_targets = new LogTargetCollection();
			m_def_log_entry = new LogEntry(null, "t", null, "l", "category", true);
			m_sCategoryName = sCategoryName;
			// The named application setting decides whether the category starts enabled, with true
			// passed as the fallback.
			m_bEnabled = AppConfig.GetBoolean(sEnableSettingName, true);
		}

		#endregion

		#region Utilities

		public int AddTarget(ILogTarget trg, ILocationFilter filter)
		{
			LogTargetReference target = new LogTargetReference(trg, filter);

			return m_targets.Add(target);
		}

		public void ClearTargets()
		{
			ReleaseTargets();
			m_targets.Clear();
		}

		public ILogTarget FindTarget(string sTargetId)
		{
			for (int n =0; n<m_targets.Count; n++)
			{
				if (m_targets[n].Target.Id == sTargetId)
				{
					return m_targets[n].Target;
				}
			}
			return null;
		}


        public System.Xml.XmlElement GetConfigurationSection(Zalverex.QClick.Logging.Configuration.IConfigurationObjectFactory config_factory)
        {
            return null;
        }

        public Zalverex.QClick.Logging.Configuration.IConfigurationView GetView(bool bEditable)
        {
            return null;
        }

		public void Initialize(XmlElement configuration_section)
		{
			Zalverex.QClick.Logging.Configuration.XmlConfig cfg = new Zalverex.QClick.Logging.Configuration.XmlConfig(configuration_section);
			m_sCategoryName = cfg.GetString("parent::*/@id");
			m_bEnabled = cfg.GetBoolean("enabled", true);

			// get targets.
			m_targets.Clear();
			// Each target_ref holds an XPath to a target definition, and the target id is read
			// from that definition's id attribute.
			string[] paths = cfg.GetStrings("target_refs/target_ref/@xpath");
			for (int n=0; n<paths.Length; n++)
			{
				string sRefPath = paths[n];
				string sTargetId = cfg.GetString(sRefPath + "/@id");
				// XPath positions start at 1, so the n-th reference in this zero-based loop is
				// target_ref[n+1]. A reference without an enabled attribute counts as enabled.
				bool bEnabled = cfg.GetBoolean(String.Format("target_refs/target_ref[{0}]/@enabled", n+1), true);
				if (bEnabled)
				{
					// check if the target has been instantiated.
					ILogTarget target = Zalverex.QClick.Logging.Log.TargetManager.FindTarget(sTargetId);
					// A target that another category has already created is reused, so one
					// instance can serve several categories. Only unknown ids are built from their
					// definition.
					if (target == null)
					{
						target = cfg.GetConfigObject(sRefPath) as ILogTarget;
					}

					// The per-target filter is found by matching the reference's xpath attribute,
					// with null as the fallback when none is defined.
					string sLocationFilterPath = String.Format("target_refs/target_ref[@xpath=\"{0}\"]/location_filter", sRefPath);
					ILocationFilter location_filter = (ILocationFilter)cfg.GetConfigObject(sLocationFilterPath, null);

					AddTarget(target, location_filter);
				}
			}

			m_LocationFilter = (ILocationFilter)cfg.GetConfigObject("location_filter", null);
		}

		public void ReleaseTargets()
		{
			foreach (LogTargetReference trg in m_targets)
			{
				try
				{
					trg.Target.Release();
				}
				catch{}
			}
		}

		protected void Write(Location location, string sMsgId, Exception ex, bool bAppendStackTrace)
		{
			if (m_bEnabled)
			{
				// The text is the exception type's full name followed by its message, for example
				// "System.IO.IOException: disk full". The stack trace goes into the context only
				// when requested.
				string sMessage = String.Format("{0}: {1}", ex.GetType().FullName, ex.Message);
				string sContext = null;
				if (bAppendStackTrace)
				{
					sContext = ex.StackTrace;
				}
				// Only the first inner exception is added; exceptions nested deeper are not
				// followed.
				if (ex.InnerException != null)
				{
					sMessage += String.Format("\r\nINNER EXCEPTION\r\n{0}: \r\n{1}", ex.InnerException.GetType().FullName, ex.InnerException.Message);
					if (bAppendStackTrace)
					{
						sContext += "\r\nINNER EXCEPTION STACK TRACE: \r\n" + ex.InnerException.StackTrace;
					}
				}
				WriteToTargets(location, sMsgId, sMessage, sContext);
			}
		}

		protected void Write(Location location, string sMsgId, string sMessage, string sContext, params object[] message_args)
		{
			WriteToTargets(location, sMsgId, sMessage, sContext, message_args);
		}
		#endregion

		#region Only Message
		public void WriteMessage(Exception ex)
		{
			Write(null, null, ex, true);
		}

		public void WriteMessage(Exception ex, Location location)
		{
			Write(location, null, ex, true);
		}

		public void WriteMessage(Exception ex, bool bAppendStackTrace)
		{
			Write(null, null, ex, bAppendStackTrace);
		}

		public void WriteMessage(string sMessage, params object[] message_args)
		{
			Write(null, null, sMessage, null, message_args);
		}
		#endregion

		#region Message Id and Message
		public void WriteMessage(string sMsgId, Exception ex)
		{
			Write(null, sMsgId, ex, true);
		}

		public void WriteMessage(Exception ex, Location location, bool bAppendStackTrace)
		{
			Write(location, null, ex, bAppendStackTrace);
		}

		public void WriteMessage(string sMessage, Location location, params object[] message_args)
		{
			Write(location, null, sMessage, null, message_args);
		}

		public void WriteMessage(string sMsgId, Exception ex, Location location)
		{
			Write(location, sMsgId, ex, true);
		}

		public void WriteMessage(string sMsgId, Exception ex, bool bAppendStackTrace)
		{
			Write(null, sMsgId, ex, bAppendStackTrace);
		}

		public void WriteMessage(string sMsgId, string sMessage, params object[] message_args)
		{
			Write(null, sMsgId, sMessage, null, message_args);
		}
		#endregion

		#region All arguments
		public void WriteMessage(string sMsgId, Exception ex, Location location, bool bAppendStackTrace)
		{
			Write(location, sMsgId, ex, bAppendStackTrace);
		}

		public void WriteMessage(string sMsgId, string sMessage, Location location, params object[] message_args)
		{
			Write(location, sMsgId, sMessage, null, message_args);
		}
		#endregion

		protected void WriteToTargets(Location location, string sMsgId, string sMessage, string sContext, params object[] message_args)
		{
			if (m_bEnabled)
			{
				if (location == null)
				{
					// Frame 4, counted from GetLevel, is the code that called WriteMessage:
					// GetLevel is frame 0, WriteToTargets 1, Write 2 and WriteMessage 3.
					location = new Location(Location.GetLevel(4));
				}

				bool bPassed = true;
				if (m_LocationFilter != null)
					bPassed = m_LocationFilter.Passed((string)location);

				if (bPassed)
				{
					// Arguments are applied only when some are given, so a message containing
					// braces but no arguments passes through unchanged. This formatting step sits
					// outside the per-target try blocks.
					if (message_args != null && message_args.Length > 0)
					{
						sMessage = String.Format(sMessage, message_args);
					}
					// Each target gets its own LogEntry. An exception from one target is
					// swallowed, so the remaining targets still receive the message.
					for (int n=0; n<m_targets.Count; n++)
					{
						try
						{
							if (m_targets[n].LocationFilter != null)
							{
								if (m_targets[n].LocationFilter.Passed((string)location))
									m_targets[n].Target.Write(new LogEntry(sMsgId, sMessage, sContext, location, m_sCategoryName, true));
							}
							else
							{
								LogEntry le  = new LogEntry(sMsgId, sMessage, sContext, location, m_sCategoryName, true);
								m_targets[n].Target.Write(le);
							}
						}
						catch(Exception){}
					}
				}
			}
		}

		#region Attributes
		public string CategoryName
		{
			get { return m_sCategoryName; }
		}

		public bool IsEnabled
		{
			get { return m_bEnabled; }
		}
      public string Id
      {
         get
         {
            return m_sCategoryName;
         }
         set
         {
            m_sCategoryName = value;
         }
      }
		#endregion
	}
}
