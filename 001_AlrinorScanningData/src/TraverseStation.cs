/*
 * Holds one traverse station for the calculator: its setup, whether it closes on a known point,
 * and the points it sights with the scans they are computed from. The lists are settable List
 * properties for filling, while ITraverseStation sees them only as sequences.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrinor.Scanning.Data
{
    [DataContract]
    public class TraverseStation : ITraverseStation
    {
        /// <summary>
        /// All four lists start empty, so a station without backsights or sideshots can be iterated
        /// without null checks.
        /// </summary>
        public TraverseStation(int stationIndex, Setup setup, bool isLastStation, bool allowOpen)
        {
            StationIndex  = stationIndex;
            Setup         = setup;
            IsLastStation = isLastStation;
            AllowOpen     = allowOpen;
            Backsights       = new List<Point>();
            Sideshots        = new List<Point>();
            BacksightResults = new List<Backsight>();
            SideshotScans    = new List<TargetScanResult>();
        }

        [DataMember]
        public int StationIndex { get; private set; }

        [DataMember]
        public Setup Setup { get; private set; }

        /// <summary>
        /// Not stored here: it reads through to the setup, so setting its coordinates changes
        /// Setup.StationPoint itself.
        /// </summary>
        public Point StationPoint
        {
            get { return Setup.StationPoint; }
        }

        [DataMember]
        public bool IsLastStation { get; private set; }

        /// <summary>
        /// When true, the calculator keeps this station's coordinates and takes the carried
        /// foresight minus them as the misclosure.
        /// </summary>
        [DataMember]
        public bool AllowOpen { get; private set; }

        /// <summary>
        /// Without DataMember, the backsights and all scan results are left out of the serialized
        /// data.
        /// </summary>
        public List<Point> Backsights { get; set; }

        [DataMember]
        public Point Foresight { get; set; }

        [DataMember]
        public List<Point> Sideshots { get; set; }

        public List<Backsight> BacksightResults { get; set; }

        public TargetScanResult ForesightScan { get; set; }

        public List<TargetScanResult> SideshotScans { get; set; }

        /// <summary>
        /// Hands out the same list object, so the sideshot points the calculator updates are the
        /// ones held here.
        /// </summary>
        IEnumerable<Point> ITraverseStation.Sideshots
        {
            get { return Sideshots; }
        }

        IEnumerable<Point> ITraverseStation.Backsights
        {
            get { return Backsights; }
        }

        IEnumerable<Backsight> ITraverseStation.BacksightResults
        {
            get { return BacksightResults; }
        }

        IEnumerable<TargetScanResult> ITraverseStation.SideshotScans
        {
            get { return SideshotScans; }
        }
    }
}
