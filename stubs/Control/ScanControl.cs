// Stand-in for the scanner's control software library (Alrinor.Scanning.Control), which is outside code.
// Only the members the data copy tool uses are here; nothing talks to a device.
using System.Collections.Generic;

namespace Alrinor.Scanning.Control
{
    public interface IScanControl
    {
        IEnumerable<LogFileInfo> GetLogFileInfos();
    }

    public class LogFileInfo
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
    }

    /// <summary>
    /// A scanner found on the network; used as a dictionary key and shown in a ComboBox by its host name.
    /// </summary>
    public class SystemInfo
    {
        private readonly string _hostName;

        public SystemInfo(string hostName)
        {
            _hostName = hostName;
        }

        public override string ToString()
        {
            return _hostName;
        }
    }

    public class Temperature
    {
        public double Celsius { get; set; }
    }

    /// <summary>
    /// Kinematic calibration parameters of an instrument: each one at base temperature, the user's
    /// value at base temperature and the change per degree.
    /// </summary>
    public class KinematicParameters
    {
        public Temperature BaseTemperature { get; set; } = new Temperature();

        public double Lam1AtBaseTemperature { get; set; }
        public double Lam1UserAtBaseTemperature { get; set; }
        public double Lam1DeltaP { get; set; }
        public double Lam2AtBaseTemperature { get; set; }
        public double Lam2UserAtBaseTemperature { get; set; }
        public double Lam2DeltaP { get; set; }
        public double MuAtBaseTemperature { get; set; }
        public double MuUserAtBaseTemperature { get; set; }
        public double MuDeltaP { get; set; }
        public double EpsAtBaseTemperature { get; set; }
        public double EpsUserAtBaseTemperature { get; set; }
        public double EpsDeltaP { get; set; }
        public double SoyAtBaseTemperature { get; set; }
        public double SoyUserAtBaseTemperature { get; set; }
        public double SoyDeltaP { get; set; }
        public double MoxAtBaseTemperature { get; set; }
        public double MoxUserAtBaseTemperature { get; set; }
        public double MoxDeltaP { get; set; }
        public double Ls2AtBaseTemperature { get; set; }
        public double Ls2UserAtBaseTemperature { get; set; }
        public double Ls2DeltaP { get; set; }
        public double Ls3AtBaseTemperature { get; set; }
        public double Ls3UserAtBaseTemperature { get; set; }
        public double Ls3DeltaP { get; set; }
        public double RngOffAtBaseTemperature { get; set; }
        public double RngOffUserAtBaseTemperature { get; set; }
        public double RngOffDeltaP { get; set; }
        public double RngSclAtBaseTemperature { get; set; }
        public double RngSclUserAtBaseTemperature { get; set; }
        public double RngSclDeltaP { get; set; }
    }
}
