// Stand-in for the scanner control software's remote IScanControl client (Alrinor.Scanning.Remote), which is
// outside code. No scanner control service can be reached here, so the scanner lists no log files.
using System.Collections.Generic;
using Alrinor.Scanning.Control;

namespace Alrinor.Scanning.Remote
{
    public class ScanControlClient : IScanControl
    {
        /// <summary>
        /// The real client connects to the scanner at this address; the stand-in has nothing to reach.
        /// </summary>
        public ScanControlClient(string address)
        {
        }

        public IEnumerable<LogFileInfo> GetLogFileInfos()
        {
            return new LogFileInfo[0];
        }
    }
}
