using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CCCT.Properties;

namespace CCCT
{
    /// <summary>
    /// The recently used card files, newest first and at most ten (the Start tab's slots), kept
    /// across runs in the user settings.
    /// </summary>
    public class RecentFileList
    {
        private const int MaxFiles = 10;

        public RecentFileList()
        {
            RecentFiles = Settings.Default.RecentFiles == null
                ? new List<string>()
                : Settings.Default.RecentFiles.Cast<string>().ToList();
        }

        public List<string> RecentFiles { get; private set; }

        /// <summary>
        /// Puts the file at the top; a file already in the list moves there.
        /// </summary>
        public void InsertFile(string filepath)
        {
            RecentFiles.RemoveAll(file => string.Equals(file, filepath, StringComparison.OrdinalIgnoreCase));
            RecentFiles.Insert(0, filepath);
            if (RecentFiles.Count > MaxFiles)
            {
                RecentFiles.RemoveRange(MaxFiles, RecentFiles.Count - MaxFiles);
            }
            Save();
        }

        public void RemoveFile(string filepath)
        {
            RecentFiles.RemoveAll(file => string.Equals(file, filepath, StringComparison.OrdinalIgnoreCase));
            Save();
        }

        private void Save()
        {
            StringCollection files = new StringCollection();
            files.AddRange(RecentFiles.ToArray());
            Settings.Default.RecentFiles = files;
            Settings.Default.Save();
        }
    }
}
