// Stand-in for the volume formatter of the scanner's host (Windows), used only when the back end
// runs on the scanner. Formatting a drive needs that host, so this stand-in refuses.
using System;

namespace Alrinor.Scanning.Measurement
{
    public static class DriveFormatter
    {
        public static IDriveFormatter Create(char drive, string label, string fileSystem, bool quickFormat, bool enableCompression, object options)
        {
            throw new NotSupportedException("Formatting a drive is only possible on the scanner");
        }
    }
}
