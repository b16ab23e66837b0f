using System;

namespace Alrinor.Scanning
{
    /// <summary>
    /// Progress of a long task (import, clone, E57 export), shared between threads: every member
    /// locks the instance, and callers lock it too when they add to the counter.
    /// </summary>
    public class Progress
    {
        [Flags]
        public enum ControlFlags
        {
            None = 0,
            Cancelable = 1,
            CanAbort = Cancelable,
            NoAbort = 2,
            SetProgressThreadAware = 4,
        }

        private long _taskProgress;
        private long? _taskEnd;
        private string _info;

        public long TaskProgress
        {
            get { lock (this) { return _taskProgress; } }
        }

        /// <summary>
        /// Null until ResetProgress sizes the task.
        /// </summary>
        public long? TaskEnd
        {
            get { lock (this) { return _taskEnd; } }
        }

        public string Info
        {
            get { lock (this) { return _info; } }
            set { lock (this) { _info = value; } }
        }

        public void ResetProgress(long total, string info = null)
        {
            lock (this)
            {
                _taskEnd = total;
                _taskProgress = 0;
                _info = info;
            }
        }

        public void SetTaskProgress(long value)
        {
            lock (this)
            {
                _taskProgress = value;
            }
        }

        public void SetInfo(string info)
        {
            Info = info;
        }

        // No caller reads the flags back, so they are not kept.
        public void SetControlFlags(ControlFlags flags)
        {
        }
    }
}
