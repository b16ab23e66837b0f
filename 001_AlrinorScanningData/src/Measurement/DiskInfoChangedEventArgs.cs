using System;
using Alrinor.Scanning.Data;

namespace Alrinor.Scanning.Measurement
{
    /// <summary>
    /// Raised when the disk information of a storage location changes, e.g. its free space.
    /// </summary>
    public class DiskInfoChangedEventArgs : EventArgs
    {
        public DiskInfoChangedEventArgs(StorageLocation location, DiskInfo diskInfo)
        {
            Location = location;
            DiskInfo = diskInfo;
        }

        public StorageLocation Location { get; private set; }

        public DiskInfo DiskInfo { get; private set; }
    }
}
