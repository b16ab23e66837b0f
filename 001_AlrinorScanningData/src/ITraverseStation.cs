using System.Collections.Generic;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// One setup of a traverse with the points it stands on and sights, and the observations the
    /// traverse calculation uses.
    /// </summary>
    public interface ITraverseStation
    {
        int StationIndex { get; }

        Point StationPoint { get; }

        bool IsLastStation { get; }

        Point Foresight { get; }

        IEnumerable<Point> Sideshots { get; }

        Setup Setup { get; }

        /// <summary>True when the station stands on a known point whose coordinates the traverse keeps.</summary>
        bool AllowOpen { get; }

        IEnumerable<Point> Backsights { get; }

        IEnumerable<Backsight> BacksightResults { get; }

        TargetScanResult ForesightScan { get; }

        IEnumerable<TargetScanResult> SideshotScans { get; }
    }
}
