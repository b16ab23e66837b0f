using System;

namespace Alrinor.Scanning.Measurement
{
    public class DriveFormatProgressEventArgs : EventArgs
    {
        public DriveFormatProgressEventArgs(long taskProgress)
        {
            TaskProgress = taskProgress;
        }

        public long TaskProgress { get; private set; }
    }

    /// <summary>
    /// Formats a storage volume, reporting progress from 0 to TotalProgress.
    /// </summary>
    public interface IDriveFormatter
    {
        long TotalProgress { get; }

        event EventHandler<DriveFormatProgressEventArgs> ProgressChanged;

        void Run();
    }

    /// <summary>
    /// Formatter used off the scanner: it reports the progress steps of a format but leaves the
    /// drive untouched, since on a development PC the drive is the PC's own disk.
    /// </summary>
    public class DriveFormatterSim : IDriveFormatter
    {
        public DriveFormatterSim(char drive, string label)
        {
            // Drive and label only matter to a real format.
        }

        public long TotalProgress
        {
            get { return 10; }
        }

        public event EventHandler<DriveFormatProgressEventArgs> ProgressChanged;

        public void Run()
        {
            for (long step = 1; step <= TotalProgress; step++)
            {
                ProgressChanged?.Invoke(this, new DriveFormatProgressEventArgs(step));
            }
        }
    }
}
