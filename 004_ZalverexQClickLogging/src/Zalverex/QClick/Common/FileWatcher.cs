/*
 * Wraps a FileSystemWatcher that is limited to one file's folder and name, and forwards all four
 * kinds of event through one handler to FileChanged. Dispose stops and releases the watcher, after
 * which Enabled reads false.
 */
using System;
using System.IO;

namespace Zalverex.QClick.Common
{
    /// <summary>
    /// Watches one file and reports each change, creation, deletion or rename of it.
    /// </summary>
    public class FileWatcher : IDisposable
    {
        public delegate void FileChangedHandler(string sDir, string sFile, WatcherChangeTypes ChangeType);

        public event FileChangedHandler FileChanged;

        protected FileSystemWatcher m_watcher;

        public FileWatcher(string sFile)
        {
            // A relative name resolves against the current directory; the watcher needs the folder
            // and the file name apart.
            string sPath = Path.GetFullPath(sFile);
            m_watcher = new FileSystemWatcher(Path.GetDirectoryName(sPath), Path.GetFileName(sPath));
            // Writes, size changes and the name appearing or disappearing raise events.
            m_watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName;
            m_watcher.Changed += OnChanged;
            m_watcher.Created += OnChanged;
            m_watcher.Deleted += OnChanged;
            m_watcher.Renamed += OnChanged;
            m_watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// FileSystemWatcher raises events on worker threads, so handlers that touch UI must
        /// marshal to the UI thread; for a rename, e.Name is the new name.
        /// </summary>
        void OnChanged(object sender, FileSystemEventArgs e)
        {
            // Taking a local copy avoids a race with a handler removed between the check and the
            // call.
            FileChangedHandler handler = FileChanged;
            if (handler != null)
                handler(Path.GetDirectoryName(e.FullPath), e.Name, e.ChangeType);
        }

        public bool Enabled
        {
            get { return m_watcher != null && m_watcher.EnableRaisingEvents; }
        }

        public void Dispose()
        {
            if (m_watcher != null)
            {
                m_watcher.EnableRaisingEvents = false;
                m_watcher.Dispose();
                m_watcher = null;
            }
        }
    }
}
