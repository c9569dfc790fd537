/*
 * Represents one log record: time, category and location, machine, process and thread details,
 * message id, text and context, all readable and writable through properties. Constructors either
 * capture the current runtime details or fill placeholder values. The Log process-info properties
 * decide whether the process name and id are real. Custom serialization writes and reads each
 * field under a fixed key, so GetObjectData and the serialization constructor must keep the same
 * key names and types. ThreadTag is computed from other fields and not stored.
 */
using System;
using System.Net;
using System.Threading;

namespace Zalverex.QClick.Logging
{
    [Serializable]
    public class LogEntry : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Looked up once, when the type is first initialized, and copied into every entry built
        /// with common info.
        /// </summary>
        protected static string m_sHostName = Dns.GetHostName();

        // basic properties
        protected System.DateTime m_time;
        protected string m_sCategory;
        protected string m_sLocation;
            
        // process-related properties
        protected string m_sMachineName;
        protected int m_nThreadId;
        protected string m_sThreadName;
        protected string m_sProcessName;
        protected int m_nProcessId;

        // message-related properties
        protected string m_sMessageId;
        protected string m_sMessage;
 
        protected string m_sContext;

        /// <summary>
        /// Leaves time, category, message, machine and thread fields at their type defaults
        /// (DateTime.MinValue, null, 0), unlike the other constructors.
        /// </summary>
        public LogEntry()
        {
            m_sProcessName = null;
            m_nProcessId = -1;
            m_sContext = null; 
        }

        public LogEntry(bool bInitWithCommonInfo)
        {
            // With common info, the process name and id come from Log and are an empty string and
            // -1 unless Log.UseProcessInfo is on; the thread name is null for an unnamed thread.
            if (bInitWithCommonInfo)
            {
                m_sProcessName = Log.ProcessName;
                m_nProcessId = Log.ProcessId;
                m_sMachineName = m_sHostName;
                m_nThreadId = AppDomain.GetCurrentThreadId();
                m_sThreadName = Thread.CurrentThread.Name;
            }
            else
            {
                // Placeholder values: an empty process name, -1 for both ids, and null for the
                // machine and thread names.
                m_sProcessName = string.Empty;
                m_nProcessId = -1;
                m_sMachineName = null;
                m_nThreadId = -1;
                m_sThreadName = null;
            }

            // Local time at construction, not when a target later writes the entry.
            m_time = System.DateTime.Now; 
            m_sCategory = null;
            m_sLocation = null;

            m_sMessage = null;
            m_sMessageId = null;
            m_sContext = null; 
        }

        /// <summary>
        /// Every key read here must have been added by GetObjectData; a missing key throws
        /// SerializationException.
        /// </summary>
        public LogEntry(System.Runtime.Serialization.SerializationInfo info,
                                                System.Runtime.Serialization.StreamingContext context)
        {
            m_time = info.GetDateTime("m_time");
            m_sCategory = info.GetString("m_sCategory");
            m_sLocation = info.GetString("m_sLocation");

            m_sMachineName = info.GetString("m_sMachineName");
            m_sProcessName = info.GetString("m_sProcessName");
            m_nProcessId = info.GetInt32("m_nProcessId");
            m_nThreadId = info.GetInt32("m_nThreadId");
            m_sThreadName = info.GetString("m_sThreadName");

            m_sMessageId = info.GetString("m_sMessageId");
            m_sMessage = info.GetString("m_sMessage");

            m_sContext = info.GetString("m_sContext"); 
        }

        /// <summary>
        /// Uses the same capture rules as the bool constructor and takes the message fields from
        /// the arguments as given, nulls included.
        /// </summary>
        public LogEntry(string sMsgId, string sMessage, string sContext, string sLocation,
            string sCategory, bool bInitWithCommonInfo)
        {
            if(bInitWithCommonInfo)
            {
                m_sProcessName = Log.ProcessName;
                m_nProcessId = Log.ProcessId;
                m_sMachineName = m_sHostName;
                m_nThreadId = AppDomain.GetCurrentThreadId();
                m_sThreadName = Thread.CurrentThread.Name;
            }
            else
            {
                m_sProcessName = string.Empty;
                m_nProcessId = -1;
                m_sMachineName = null;
                m_nThreadId = -1;
                m_sThreadName = null;
            }

            m_time = System.DateTime.Now; 
            m_sCategory = sCategory;
            m_sLocation = sLocation;

            m_sMessage = sMessage;
            m_sMessageId = sMsgId;
            m_sContext = sContext; 
        }

        #region ISerializable Members

        /// <summary>
        /// Stores each field under its own name as the key; any field added here must also be read
        /// back in the serialization constructor.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                    System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("m_time", m_time);
            info.AddValue("m_sCategory", m_sCategory);
            info.AddValue("m_sLocation", m_sLocation);

            info.AddValue("m_sMachineName", m_sMachineName);
            info.AddValue("m_sProcessName", m_sProcessName);
            info.AddValue("m_nProcessId", m_nProcessId);
            info.AddValue("m_nThreadId", m_nThreadId);
            info.AddValue("m_sThreadName", m_sThreadName);

            info.AddValue("m_sMessageId", m_sMessageId);
            info.AddValue("m_sMessage", m_sMessage);

            info.AddValue("m_sContext", m_sContext); 
        }

        #endregion

        #region Properties

        public System.DateTime Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        public string Category
        {
            get { return m_sCategory; }
            set { m_sCategory = value; }
        }

        public string Location
        {
            get { return m_sLocation; }
            set { m_sLocation = value; }
        }

        public string MachineName
        {
            get { return m_sMachineName; }
            set { m_sMachineName = value; }
        }

        public string ProcessName
        {
            get { return m_sProcessName; }
            set { m_sProcessName = value; }
        }

        public int ProcessId
        {
            get { return m_nProcessId; }
            set { m_nProcessId = value; }
        }

        public int ThreadId
        {
            get { return m_nThreadId; }
            set { m_nThreadId = value; }
        }

        public string ThreadName
        {
            get { return m_sThreadName; }
            set { m_sThreadName = value; }
        }

        public string MessageId
        {
            get { return m_sMessageId; }
            set { m_sMessageId = value; }
        }

        public string Message
        {
            get { return m_sMessage; }
            set { m_sMessage = value; }
        }

        public string Context
        {
            get { return m_sContext; }
            set { m_sContext = value; }
        }

        public string ThreadTag 
        { 
            // With ThreadId 12 and ThreadName "worker" this yields "Thread ID: 12, Thread Name:
            // worker", while a null or whitespace-only name yields "Thread ID: 12".
            get 
            {
                // will return "Thread ID: Thread Name: "
                if (ThreadName != null && ThreadName.Trim() != string.Empty)
                    return string.Format("Thread ID: {0}, Thread Name: {1}",
                              ThreadId, ThreadName);
                else
                    return "Thread ID: " + ThreadId.ToString();
            }
        }

        #endregion
    }
}
