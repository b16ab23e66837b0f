/*
 * Builds the view models for a folder of log files: one LogFileViewModel child per entry reported
 * by the scan control, plus a file count and a total size. The constructor calls GetItems, which
 * fetches the infos once, caches them in LogFileInfos and projects each one into a child. ToArray
 * then materialises those children into _items. UpdateStatistics derives both figures from the
 * same cached array, so they describe the list as it was at construction and are not refreshed.
 * LogFileViewModel wraps a single info and reads its name and size from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Alrinor.Scanning.Control;
using Alrinor.Scanning.Data;
using Alrinor.Scanning.View.Infrastructure;

namespace ScanStore.View
{
    public class LogFolderViewModel : BaseViewModel
    {
        #region Fields
        public IScanControl ScanControl;
        private readonly string mFolderName;
        #endregion Fields

        #region Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LogFolderViewModel(string folderName, IScanControl scanControl, IScanStore scanStore)
            : base(scanStore)
        {
            mFolderName = folderName;
            ScanControl = scanControl;
            // Must run before UpdateStatistics, because GetItems is what fills LogFileInfos;
            // without it the statistics would dereference a null array.
            _items = GetItems().ToArray();
            UpdateStatistics();
        }
        #endregion Members

        #region Information

        /// <summary>
        /// Snapshot of the infos from ScanControl; both the children and the statistics are built
        /// from it.
        /// </summary>
        private LogFileInfo[] _info;

        private LogFileInfo[] LogFileInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _info;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _info = value;
            }
        }

        public string FolderName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mFolderName;
            }
        }

        private int numOfLogs;

        public int NumberOfLogfiles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return numOfLogs;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                numOfLogs = value;
            }
        }

        private long size;

        public long SizeOfAllLogfiles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return size;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                size = value;
            }
        }

        /// <summary>
        /// An empty folder yields 0 files and size 0. Sum uses checked arithmetic, so a total too
        /// large for its type throws OverflowException instead of wrapping.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateStatistics()
        {
            NumberOfLogfiles = LogFileInfos.Count();
            SizeOfAllLogfiles = LogFileInfos.Sum(e => e.FileSize);
        }
        #endregion Information

        #region Items
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<BaseViewModel> GetItems()
        {
            // ToArray fixes the list here, so the children and the statistics cannot see two
            // different results of GetLogFileInfos.
            LogFileInfos = ScanControl.GetLogFileInfos().ToArray();
            // Each child shares this view model's scan control and store.
            return LogFileInfos.Select(e=> new LogFileViewModel(e, ScanControl, this.ScanStore));
        }
        #endregion Items
    }

    public class LogFileViewModel : BaseViewModel
    {
        public IScanControl ScanControl;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LogFileViewModel(LogFileInfo logFileInfo, IScanControl scanControl, IScanStore scanStore)
            : base(scanStore)
        {
            LogFileInfo = logFileInfo;
            ScanControl = scanControl;
        }

        private LogFileInfo _loginfo;

        public LogFileInfo LogFileInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _loginfo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _loginfo = value;
            }
        }

        public string FileName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LogFileInfo.FileName;
            }
        }

        public long Size
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LogFileInfo.FileSize;
            }
        }
    }
}
