// Stand-in for the scanner control software's remote IScanControl client (Alrinor.Scanning.Remote), which is
// outside code. It reaches no control service: it lists the files of the folder named in the
// ALRINOR_SCANNER_LOG_FOLDER environment variable as the scanner's log files, and none when that is unset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
            var folder = Environment.GetEnvironmentVariable("ALRINOR_SCANNER_LOG_FOLDER");
            if (string.IsNullOrEmpty(folder))
                return new LogFileInfo[0];
            return new DirectoryInfo(folder).GetFiles().Select(e => new LogFileInfo { FileName = e.Name, FileSize = e.Length });
        }
    }
}
