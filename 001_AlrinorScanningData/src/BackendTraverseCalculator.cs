/*
 * Loads a traverse's stations from the scan store, keyed by their station index, and writes
 * results back to the same store. Adjust and Unadjust first run the base-class computation, then
 * persist every station point, the foresight of the last station when it has one, each sideshot,
 * and the traverse record itself.
 */
using System.Collections.Generic;

namespace Alrinor.Scanning.Data
{
    // Implements traverse calculation on the backend for an existing traverse
    public class BackendTraverseCalculator : TraverseCalculatorBase
    {
        private readonly IScanStoreImpl scanStoreImpl;

        public BackendTraverseCalculator(IScanStoreImpl scanStoreImpl, Traverse traverse)
        {
            Traverse = traverse;
            this.scanStoreImpl = scanStoreImpl;
        }

        protected override void InitializeTraverseStations()
        {
            // Stations come back in store order; the SortedList orders them by StationIndex, and
            // Add throws on a duplicate index.
            var unsortedStations = scanStoreImpl.GetTraverseStations(Traverse.ProjectId, Traverse.Id);
            _stations = new SortedList<int, ITraverseStation>();
            foreach (var station in unsortedStations)
            {
                _stations.Add(station.StationIndex, station);
            }
        }

        public override void Adjust()
        {
            // The base computation must finish before storing, so the store receives the adjusted
            // values.
            base.Adjust();
            
            StoreTraverseStations();
        }

        public override void Unadjust()
        {
            base.Unadjust();

            StoreTraverseStations();
        }

        protected override void StoreTraverseStations()
        {
            for (var stationIndex = 0; stationIndex < Stations.Count; stationIndex++)
            {
                var station = Stations[stationIndex];

                scanStoreImpl.InsertOrUpdate(station.StationPoint);

                if (station.IsLastStation && station.Foresight != null)
                {
                    scanStoreImpl.InsertOrUpdate(station.Foresight);
                }

                foreach (var sideshot in station.Sideshots)
                {
                    scanStoreImpl.InsertOrUpdate(sideshot);
                }

				// This write sits inside the loop, so the traverse is written once per station;
				// with no stations it is not written.
				scanStoreImpl.InsertOrUpdate(Traverse);
            }
        }
    }
}
