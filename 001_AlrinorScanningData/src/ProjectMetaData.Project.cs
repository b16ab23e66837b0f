/*
 * Maps the project and its project-level objects between the typed scanning DataSet and the domain
 * model. Load methods read rows through Live and turn them into model objects with To… helpers.
 * Update and Delete methods change the same _dataSet in place. Updates compare values before
 * writing, through Set or an item-array comparison, so a save that changes nothing leaves rows as
 * they are. Points keep a history of coordinate rows tied together by a version number. Deleting
 * points, setups or backsights can pass their coordinate ids to DeleteUnusedCoordinates, which
 * removes only those that no remaining row references.
 */
namespace Alrinor.Scanning.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Project, points, setups and the project-level objects (traverses, tags, links, bundles,
    /// setup poses, thumbnails, intensity maps, environmental correction).
    /// </summary>
    public partial class ProjectMetaData
    {
        /// <summary>
        /// Builds the project from ProjectRow. Setups are ordered by Timestamp, so earlier setups
        /// come first; traverses come in the order Live yields them.
        /// </summary>
        public Project LoadProject()
        {
            var row = ProjectRow;
            return new Project
            {
                Id = row.ProjectId,
                Name = row.Name,
                Location = Location,
                Creator = row.Creator,
                Description = row.Description,
                Date = row.Timestamp,
                Setups = Live(_dataSet.Setup).OrderBy(s => s.Timestamp).Select(ToSetup).ToList(),
                Traverses = Live(_dataSet.Traverse).Select(ToTraverse).ToList(),
            };
        }

        /// <summary>
        /// Writes name, creator, description and date; the location never changes here.
        /// </summary>
        public void Update(Project project)
        {
            var row = ProjectRow;
            Set(row, "Name", project.Name);
            // Null creator and description are stored as empty strings, so after such a save they
            // read back as "" rather than null.
            Set(row, "Creator", project.Creator ?? string.Empty);
            Set(row, "Description", project.Description ?? string.Empty);
            Set(row, "Timestamp", project.Date);
        }

        #region Points and coordinates

        /// <summary>
        /// Returns null when no point row has the id.
        /// </summary>
        public Point LoadPoint(Guid pointId)
        {
            var row = FindPoint(pointId);
            return row == null ? null : ToPoint(row);
        }

        /// <summary>
        /// Pages over points whose IsDeleted flag is false, in the order Live yields them. For
        /// example, startIndex 20 and count 10 return the 21st to 30th such point, and fewer or
        /// none past the end.
        /// </summary>
        public IEnumerable<Point> LoadPoints(int startIndex, int count)
        {
            return Live(_dataSet.Point).Where(p => !p.IsDeleted).Skip(startIndex).Take(count).Select(ToPoint).ToList();
        }

        /// <summary>
        /// Adds the point or renames it; a changed position is stored as a new coordinate version.
        /// </summary>
        public void Update(Point point)
        {
            var row = FindPoint(point.Id);
            if (row == null)
            {
                // A new point gets a fresh row stamped with the current time. An existing point
                // only has its name rewritten, and Set writes it only when it differs.
                row = _dataSet.Point.AddPointRow(point.Id, DateTime.Now, false, point.Name ?? string.Empty, ProjectRow, false, 0, 0);
            }
            else
            {
                Set(row, "Name", point.Name ?? string.Empty);
            }

            // Without a coordinate only the name is saved, and the point's earlier coordinate
            // history stays untouched.
            if (point.CurrentCoordinate == null)
            {
                return;
            }

            // Only easting, northing and height are compared, so a change in sigma alone adds no
            // new version.
            var current = CurrentCoordinate(row);
            if (current != null && SameCoordinate(current, point.CurrentCoordinate))
            {
                return;
            }

            // The point's Version and the new link row carry the same number, which is how
            // CurrentCoordinate finds the current position later. For example, a point at version
            // 2 moves to version 3, and a link with version 3 refers to the new coordinate row.
            // The version 2 link stays as history.
            row.Version = row.Version + 1;
            _dataSet.PointCoordinate.AddPointCoordinateRow(row, row.Version, AddCoordinate(point.CurrentCoordinate));
        }

        public void DeletePoint(Guid pointId, bool deleteUnusedCoordinates)
        {
            var row = FindPoint(pointId);
            if (row == null)
            {
                return;
            }

            // The coordinate ids are collected before the point row is deleted, so they can still
            // be offered for cleanup afterwards.
            var coordinates = Live(_dataSet.PointCoordinate).Where(pc => pc.PointId == pointId).Select(pc => pc.CoordinateId).ToList();
            row.Delete();
            if (deleteUnusedCoordinates)
            {
                DeleteUnusedCoordinates(coordinates);
            }
        }

        private DataSetScanning.PointRow FindPoint(Guid pointId)
        {
            return Live(_dataSet.Point).FirstOrDefault(p => p.PointId == pointId);
        }

        /// <summary>
        /// CanDelete scans all setups and activities for each point converted.
        /// </summary>
        private Point ToPoint(DataSetScanning.PointRow row)
        {
            var coordinate = CurrentCoordinate(row);
            return new Point
            {
                Id = row.PointId,
                ProjectId = ProjectId,
                Name = row.Name,
                CurrentCoordinate = coordinate == null ? null : ToCoordinate(coordinate),
                // A point that a setup stands on or an activity aims at stays.
                CanDelete = !Live(_dataSet.Setup).Any(s => s.StationPoint == row.PointId)
                    && !Live(_dataSet.Activity).Any(a => !a.IsPointIdNull() && a.PointId == row.PointId),
            };
        }

        /// <summary>
        /// The current coordinate is the one linked with the point's own Version number. The result
        /// is null when there is no such link or the linked coordinate row is not found.
        /// </summary>
        private DataSetScanning.CoordinateRow CurrentCoordinate(DataSetScanning.PointRow row)
        {
            var link = Live(_dataSet.PointCoordinate).FirstOrDefault(pc => pc.PointId == row.PointId && pc.Version == row.Version);
            return link == null ? null : FindCoordinate(link.CoordinateId);
        }

        private DataSetScanning.CoordinateRow FindCoordinate(Guid coordinateId)
        {
            return Live(_dataSet.Coordinate).FirstOrDefault(c => c.CoordinateId == coordinateId);
        }

        /// <summary>
        /// A null coordinate gives null instead of a row, and a missing Sigma is stored with the
        /// values of a new Sigma. Each new coordinate gets a new id, the current time and the first
        /// CoordinateType row, so First throws when that table is empty.
        /// </summary>
        private DataSetScanning.CoordinateRow AddCoordinate(Coordinate coordinate)
        {
            if (coordinate == null)
            {
                return null;
            }

            var sigma = coordinate.Sigma ?? new Sigma();
            return _dataSet.Coordinate.AddCoordinateRow(Guid.NewGuid(), DateTime.Now, _dataSet.CoordinateType.First(), coordinate.Easting, coordinate.Northing, coordinate.Height,
                sigma.Northing, sigma.Easting, sigma.Height, sigma.Kappa, sigma.Omega, sigma.Phi);
        }

        /// <summary>
        /// Null in gives null out, so callers can pass FindCoordinate's result straight through.
        /// </summary>
        private static Coordinate ToCoordinate(DataSetScanning.CoordinateRow row)
        {
            if (row == null)
            {
                return null;
            }

            return new Coordinate
            {
                Easting = row.Easting,
                Northing = row.Northing,
                Height = row.Height,
                Sigma = new Sigma { Easting = row.SigmaEasting, Northing = row.SigmaNorthing, Height = row.SigmaHeigth, Omega = row.SigmaOmega, Phi = row.SigmaPhi, Kappa = row.SigmaKappa },
            };
        }

        /// <summary>
        /// This is exact floating-point equality, so any difference, however small, counts as a
        /// move.
        /// </summary>
        private static bool SameCoordinate(DataSetScanning.CoordinateRow row, Coordinate coordinate)
        {
            return row.Easting == coordinate.Easting && row.Northing == coordinate.Northing && row.Height == coordinate.Height;
        }

        /// <summary>
        /// Deletes those of the given coordinates that no row refers to any more.
        /// </summary>
        private void DeleteUnusedCoordinates(IEnumerable<Guid> candidates)
        {
            // The set of used ids covers point coordinate links, both coordinates of backsights,
            // result coordinates, target scan centres and traverse setup origins. Each nullable
            // column is checked first, so null entries never reach the set.
            var used = new HashSet<Guid>(Live(_dataSet.PointCoordinate).Select(r => r.CoordinateId));
            used.UnionWith(Live(_dataSet.BackSight).Where(r => !r.IsOrgCoordinateIdNull()).Select(r => r.OrgCoordinateId));
            used.UnionWith(Live(_dataSet.BackSight).Where(r => !r.IsMeasuredCoordinateIdNull()).Select(r => r.MeasuredCoordinateId));
            used.UnionWith(Live(_dataSet.Result).Where(r => !r.IsCoordinateNull()).Select(r => r.Coordinate));
            used.UnionWith(Live(_dataSet.TargetScan).Where(r => !r.IsCenterCoordinateIdNull()).Select(r => r.CenterCoordinateId));
            used.UnionWith(Live(_dataSet.TraverseSetup).Where(r => !r.IsOrgCoordinateIdNull()).Select(r => r.OrgCoordinateId));
            // Example: the candidates are A, A and B, and a backsight still uses A. Distinct
            // leaves A and B, A is skipped as used, and only B's row is deleted. Ids that have no
            // coordinate row are passed over.
            foreach (var id in candidates.Distinct().Where(id => !used.Contains(id)))
            {
                var row = FindCoordinate(id);
                if (row != null)
                {
                    row.Delete();
                }
            }
        }

        #endregion

        #region Setups and backsights

        public Setup LoadSetup(Guid setupId)
        {
            var row = FindSetup(setupId);
            return row == null ? null : ToSetup(row);
        }

        /// <summary>
        /// Adds or rewrites the setup; its station point is written first.
        /// </summary>
        public void Update(Setup setup)
        {
            // The station point is required because its row supplies the setup's StationPoint
            // column.
            if (setup.StationPoint == null)
            {
                throw new ArgumentException("A setup needs a station point");
            }

            // The point is tied to this project and saved through Update(Point) before the setup,
            // so FindPoint below finds its row whether it is new or not.
            setup.StationPoint.ProjectId = ProjectId;
            Update(setup.StationPoint);
            var pointRow = FindPoint(setup.StationPoint.Id);
            var gps = setup.LastGpsPosition;
            // Latitude and longitude use the round-trip format with invariant culture, so ToSetup
            // parses them back unchanged. For example, 47.5, 8.25 and source GNSS become
            // "47.5;8.25;GNSS". Without a GPS position the message is empty and the time is
            // DateTime.MinValue.
            var gpsMessage = gps == null ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0:R};{1:R};{2}", gps.Latitude, gps.Longitude, gps.Source);
            var gpsTime = gps == null ? DateTime.MinValue : gps.ReceivedTime;
            var row = FindSetup(setup.Id);
            // The values follow the Setup table's column order, because Rows.Add and ItemArray
            // assign by position. CheckBackSightIndex, ResultID, GpsPositionSource and
            // ModificationIndex are kept from an existing row, or set to zero or Guid.Empty for a
            // new one, so saving a Setup never resets them.
            var values = new object[]
            {
                setup.Id, ProjectId, setup.InstrumentSerialNr ?? string.Empty, setup.InstrumentType ?? string.Empty, (int)setup.Method, pointRow.PointId,
                setup.HeightOverPoint, setup.Orientation, setup.Omega, setup.Phi, setup.TimeStamp, setup.Name ?? string.Empty, setup.Kappa, row != null ? row.CheckBackSightIndex : 0,
                setup.ThresholdPosition, setup.ThresholdHeight, setup.ThresholdOrientation, row != null ? row.ResultID : Guid.Empty, setup.InstrumentFirmware ?? string.Empty,
                gpsMessage, row != null ? row.GpsPositionSource : (short)0, gpsTime, row != null ? row.ModificationIndex : 0u, setup.ThumbnailId,
            };
            // SequenceEqual compares boxed values with Equals, so each value must have its
            // column's exact type. Otherwise, for example, a short compared with an int reads as a
            // change.
            if (row == null)
            {
                _dataSet.Setup.Rows.Add(values);
            }
            else if (!values.SequenceEqual(row.ItemArray))
            {
                row.ItemArray = values;
            }
        }

        /// <summary>
        /// Removes the setup with its results, backsights, tags, links and poses. The station
        /// point name and setup name come back for deleting the setup folder.
        /// </summary>
        public bool DeleteSetup(Guid setupId, bool deleteUnusedCoordinates, out string directoryName, out string name)
        {
            // The out parameters get null first because the method can return before it finds the
            // setup.
            directoryName = null;
            name = null;
            var row = FindSetup(setupId);
            if (row == null)
            {
                return false;
            }

            var point = FindPoint(row.StationPoint);
            // When the station point row is missing, the directory name is an empty string.
            directoryName = point != null ? point.Name : string.Empty;
            name = row.Name;
            // Results that refer to the setup are deleted first through DeleteResult, which gets
            // the same flag. The list is materialised so that deleting does not disturb the query
            // being enumerated.
            foreach (var result in Live(_dataSet.Result).Where(r => Refers(r, "SetupId", setupId)).ToList())
            {
                DeleteResult(result.ResultId, deleteUnusedCoordinates);
            }

            // The backsight coordinate ids are kept and cleaned up only after the setup row itself
            // is gone, and only when the caller asks for it.
            var coordinates = DeleteBacksights(setupId);
            // Traverse setup rows that point at this setup are removed, so no traverse lists the
            // deleted setup any more.
            foreach (var traverseSetup in Live(_dataSet.TraverseSetup).Where(t => t.SetupId == setupId).ToList())
            {
                traverseSetup.Delete();
            }

            row.Delete();
            if (deleteUnusedCoordinates)
            {
                DeleteUnusedCoordinates(coordinates);
            }

            return true;
        }

        /// <summary>
        /// Backsights come in DataIndex order. Delta is measured minus nominal and stays null
        /// unless both coordinates exist.
        /// </summary>
        public Backsight[] LoadBackSights(Guid setupId)
        {
            return Live(_dataSet.BackSight).Where(b => Refers(b, "SetupId", setupId)).OrderBy(b => b.DataIndex).Select(b =>
            {
                var measured = b.IsMeasuredCoordinateIdNull() ? null : ToCoordinate(FindCoordinate(b.MeasuredCoordinateId));
                var nominal = b.IsOrgCoordinateIdNull() ? null : ToCoordinate(FindCoordinate(b.OrgCoordinateId));
                var delta = measured != null && nominal != null ? measured - nominal : null;
                return new Backsight
                {
                    Target = new Target { Id = b.TargetId, TypeName = b.TargetTypeName, FitType = (TargetFitType)b.TargetFitTypeId, Height = b.TargetHeight, TotalHeight = b.TargetHeight + b.TargetOffset, Diameter = b.TargetDiameter },
                    Scan = LoadResult(b.TargetScanResultId, false) as TargetScanResult ?? new TargetScanResult { Id = b.TargetScanResultId },
                    MeasuredCenter = measured,
                    Delta = delta,
                    UsedForCalculation = b.UsedForCalculation,
                };
            }).ToArray();
        }

        /// <summary>
        /// Replaces the backsights of a setup; the nominal coordinate is measured minus delta.
        /// </summary>
        private void WriteBacksights(DataSetScanning.SetupRow setupRow, IEnumerable<Backsight> backsights)
        {
            // The old backsights go first, and their coordinates are removed at once if nothing
            // else uses them, before the new rows are added. As a result, every save creates fresh
            // coordinate rows, even for unchanged values.
            DeleteUnusedCoordinates(DeleteBacksights(setupRow.SetupId));
            var index = 0;
            // Null backsights mean an empty list, which leaves the setup with none. DataIndex runs
            // 0, 1, 2 in the order given, which LoadBackSights restores.
            foreach (var b in backsights ?? new Backsight[0])
            {
                var target = b.Target ?? new Target();
                // Nominal is measured minus delta, the inverse of LoadBackSights. For example, a
                // measured easting of 10.02 with delta 0.02 gives a nominal 10.00. When either
                // value is missing, AddCoordinate gets null and makes no row.
                var nominal = b.MeasuredCenter != null && b.Delta != null ? b.MeasuredCenter - b.Delta : null;
                // A missing scan is stored as Guid.Empty, and TargetFitTypeRow throws when the fit
                // type has no row.
                _dataSet.BackSight.AddBackSightRow(setupRow, index++, AddCoordinate(nominal), AddCoordinate(b.MeasuredCenter), b.Scan != null ? b.Scan.Id : Guid.Empty,
                    b.UsedForCalculation, target.Id ?? string.Empty, target.TypeName ?? string.Empty, TargetFitTypeRow((int)target.FitType), target.Height,
                    target.TotalHeight - target.Height, target.Diameter, 0);
            }
        }

        /// <summary>
        /// Deletes the backsights of a setup; the ids of their coordinates come back.
        /// </summary>
        private List<Guid> DeleteBacksights(Guid setupId)
        {
            // The rows are materialised and both coordinate ids are read before deleting, because
            // a deleted row's current values can no longer be read. Duplicate ids are left for
            // DeleteUnusedCoordinates to collapse.
            var rows = Live(_dataSet.BackSight).Where(b => Refers(b, "SetupId", setupId)).ToList();
            var coordinates = rows.Where(b => !b.IsOrgCoordinateIdNull()).Select(b => b.OrgCoordinateId)
                .Concat(rows.Where(b => !b.IsMeasuredCoordinateIdNull()).Select(b => b.MeasuredCoordinateId)).ToList();
            rows.ForEach(b => b.Delete());
            return coordinates;
        }

        private DataSetScanning.SetupRow FindSetup(Guid setupId)
        {
            return Live(_dataSet.Setup).FirstOrDefault(s => s.SetupId == setupId);
        }

        private Setup ToSetup(DataSetScanning.SetupRow row)
        {
            GpsPosition gps = null;
            // The message is parsed only when it splits into exactly three parts. An empty message
            // gives one part and so no GPS position, and so does a source that contains a
            // semicolon. double.Parse throws on a part that is not a number.
            var parts = (row.GpsPositionMessage ?? string.Empty).Split(';');
            if (parts.Length == 3)
            {
                gps = new GpsPosition
                {
                    Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture),
                    Source = parts[2],
                    ReceivedTime = row.GpsPositionTime,
                };
            }

            return new Setup
            {
                Id = row.SetupId,
                ProjectId = ProjectId,
                Name = row.Name,
                StationPoint = LoadPoint(row.StationPoint),
                TimeStamp = row.Timestamp,
                InstrumentType = row.InstrumentType,
                InstrumentSerialNr = row.InstrumentSerialNr,
                InstrumentFirmware = row.InstrumentFirmware,
                LastGpsPosition = gps,
                Method = (SetupMethod)row.SetupTypeId,
                ThresholdPosition = row.ThresholdPosition,
                ThresholdHeight = row.ThresholdHeight,
                ThresholdOrientation = row.ThresholdOrientation,
                HeightOverPoint = row.HeightOverPoint,
                Orientation = row.Orientation,
                Omega = row.Omega,
                Phi = row.Phi,
                Kappa = row.UserDefinedOrientation,
                // Scanner to world as Setup.ToWorld turns it: levelled by Omega and Phi, then turned by Orientation.
                Quaternion = ToQuaternion(row.Omega, row.Phi, -row.Orientation),
                ThumbnailId = row.IsThumbnailIdNull() ? Guid.Empty : row.ThumbnailId,
            };
        }

        #endregion

        #region Traverses

        public Traverse LoadTraverse(Guid traverseId)
        {
            var row = Live(_dataSet.Traverse).FirstOrDefault(t => t.TraverseId == traverseId);
            return row == null ? null : ToTraverse(row);
        }

        public TraverseSetup LoadTraverseSetup(Guid setupId)
        {
            // This returns the first traverse setup row for the setup, so a setup listed in
            // several traverses yields only one of them.
            var row = Live(_dataSet.TraverseSetup).FirstOrDefault(t => t.SetupId == setupId);
            return row == null ? null : ToTraverseSetup(row);
        }

        /// <summary>
        /// Writes the traverse and its setups in station order.
        /// </summary>
        public void Update(Traverse traverse)
        {
            // The traverse row's own columns are written before the setups are compared, so they
            // are saved even when the setup list stays the same.
            var row = Live(_dataSet.Traverse).FirstOrDefault(t => t.TraverseId == traverse.Id);
            if (row == null)
            {
                row = _dataSet.Traverse.AddTraverseRow(traverse.Id, traverse.Date, traverse.Name ?? string.Empty, string.Empty, string.Empty, ProjectRow,
                    traverse.LastStationIdx, (int)traverse.State, 0, 0, 0, 0, 0, 0);
            }
            else
            {
                Set(row, "Timestamp", traverse.Date);
                Set(row, "Name", traverse.Name ?? string.Empty);
                Set(row, "CurrentStationIdx", traverse.LastStationIdx);
                Set(row, "State", (int)traverse.State);
            }

            var setups = (traverse.TraverseSetups ?? new TraverseSetup[0]).ToList();
            var existing = Live(_dataSet.TraverseSetup).Where(t => t.TraverseId == traverse.Id).ToList();
            // Existing rows, in StationIdx order, are compared with the incoming list position by
            // position. For example, stored A then B against incoming B then A differ at position
            // 0, so every row is rewritten.
            var same = existing.Count == setups.Count && existing.OrderBy(t => t.StationIdx).Zip(setups, (r, s) =>
                r.SetupId == s.SetupId && r.CanClose == s.CanClose && r.ForesightResultId == s.ForesightResultId).All(x => x);
            if (same)
            {
                return;
            }

            // On any difference all old rows are deleted and the list is written again, with each
            // setup's StationIdx set to its list index.
            foreach (var old in existing)
            {
                old.Delete();
            }

            for (var i = 0; i < setups.Count; i++)
            {
                _dataSet.TraverseSetup.AddTraverseSetupRow(row, i, setups[i].SetupId, setups[i].CanClose, setups[i].ForesightResultId, false, null);
            }
        }

        public void DeleteTraverse(Guid traverseId)
        {
            // This method deletes the traverse row itself and touches no traverse setup rows.
            var row = Live(_dataSet.Traverse).FirstOrDefault(t => t.TraverseId == traverseId);
            if (row != null)
            {
                row.Delete();
            }
        }

        private Traverse ToTraverse(DataSetScanning.TraverseRow row)
        {
            // The setups come in StationIdx order, matching the indexes that Update writes.
            var setups = Live(_dataSet.TraverseSetup).Where(t => t.TraverseId == row.TraverseId).OrderBy(t => t.StationIdx).Select(ToTraverseSetup).ToList();
            return new Traverse
            {
                Id = row.TraverseId,
                ProjectId = ProjectId,
                Name = row.Name,
                Date = row.Timestamp,
                State = (TraverseState)row.State,
                LastStationIdx = row.CurrentStationIdx,
                TraverseSetups = setups,
            };
        }

        private static TraverseSetup ToTraverseSetup(DataSetScanning.TraverseSetupRow row)
        {
            return new TraverseSetup { SetupId = row.SetupId, CanClose = row.CanClose, ForesightResultId = row.ForesightResultId };
        }

        #endregion

        #region Intensity maps and environmental correction

        /// <summary>
        /// The maps of the project's scans (each map's id is its scan result's id).
        /// </summary>
        public IEnumerable<UserIntensityMap> LoadUserIntensityMaps(Guid projectId)
        {
            return Live(_dataSet.UserIntensityMap).Select(r => new UserIntensityMap { Id = r.UserIntensityMapId, X1 = r.X1, Y1 = r.Y1, X2 = r.X2, Y2 = r.Y2 }).ToList();
        }

        public void Update(UserIntensityMap map)
        {
            // A new map is added with the given id. For an existing map, Set writes each of the
            // four values only when it differs.
            var row = Live(_dataSet.UserIntensityMap).FirstOrDefault(r => r.UserIntensityMapId == map.Id);
            if (row == null)
            {
                _dataSet.UserIntensityMap.AddUserIntensityMapRow(map.Id, map.X1, map.Y1, map.X2, map.Y2);
                return;
            }

            Set(row, "X1", map.X1);
            Set(row, "Y1", map.Y1);
            Set(row, "X2", map.X2);
            Set(row, "Y2", map.Y2);
        }

        public void DeleteUserIntensityMap(Guid userIntensityMapId)
        {
            var row = Live(_dataSet.UserIntensityMap).FirstOrDefault(r => r.UserIntensityMapId == userIntensityMapId);
            if (row != null)
            {
                row.Delete();
            }
        }

        /// <summary>
        /// The project's own correction is the row whose id is the project id; without one the
        /// LSA correction applies.
        /// </summary>
        public EnvironmentalCorrection LoadEnvironmentalCorrection()
        {
            return ToEnvironmentalCorrection(ProjectId) ?? EnvironmentalCorrection.LsaCorrection;
        }

        public void Update(EnvironmentalCorrection environmentalCorrection)
        {
            WriteEnvironmentalCorrection(ProjectId, environmentalCorrection);
        }

        private DataSetScanning.EnvironmentalCorrectionRow WriteEnvironmentalCorrection(Guid id, EnvironmentalCorrection ec)
        {
            var row = Live(_dataSet.EnvironmentalCorrection).FirstOrDefault(r => r.EnvironmentalCorrectionId == id);
            // The values follow the EnvironmentalCorrection table's column order. An existing row
            // is rewritten only when a value differs, and in either case the row is returned to
            // the caller.
            var values = new object[] { id, ec.Temperature, ec.Pressure, ec.GroundHeight, ec.UserDefCorrection, ec.AtmosphericCorrection, ec.GeometricCorrection, ec.ApplyGeometricToScans };
            if (row == null)
            {
                // Rows.Add returns the base DataRow type, but the object is the typed row the
                // table created, hence the cast.
                return (DataSetScanning.EnvironmentalCorrectionRow)_dataSet.EnvironmentalCorrection.Rows.Add(values);
            }

            if (!values.SequenceEqual(row.ItemArray))
            {
                row.ItemArray = values;
            }

            return row;
        }

        private EnvironmentalCorrection ToEnvironmentalCorrection(Guid id)
        {
            // Null here lets LoadEnvironmentalCorrection fall back to the LSA correction.
            var row = Live(_dataSet.EnvironmentalCorrection).FirstOrDefault(r => r.EnvironmentalCorrectionId == id);
            if (row == null)
            {
                return null;
            }

            return new EnvironmentalCorrection
            {
                Id = row.EnvironmentalCorrectionId,
                Temperature = row.Temperature,
                Pressure = row.Pressure,
                GroundHeight = row.GroundHeight,
                UserDefCorrection = row.UserDefCorrection,
                AtmosphericCorrection = row.AtmosphericCorrection,
                GeometricCorrection = row.GeometricCorrection,
                ApplyGeometricToScans = row.ApplyGeometricToScans,
            };
        }

        #endregion

        #region Tags and thumbnails

        public IEnumerable<Tag> LoadTags()
        {
            return Live(_dataSet.Tag).Select(ToTag).ToList();
        }

        public Tag LoadTag(Guid tagId)
        {
            var row = FindTag(tagId);
            return row == null ? null : ToTag(row);
        }

        private Tag ToTag(DataSetScanning.TagRow row)
        {
            return new Tag { Id = row.TagId, ProjectId = ProjectId, Blob = ToBlob(row.BlobSliceRow) };
        }

        public void Update(Tag tag)
        {
            // Only a missing tag is added, linked to the blob row found for its BlobSliceId. An
            // existing tag is left as it is.
            if (FindTag(tag.Id) == null)
            {
                _dataSet.Tag.AddTagRow(tag.Id, ProjectRow, null, string.Empty, string.Empty, DateTime.Now, 0u, false, 0, 0, 0, Guid.Empty, string.Empty, string.Empty,
                    tag.Blob != null ? FindBlobRow(tag.Blob.BlobSliceId) : null);
            }
        }

        /// <summary>
        /// Registers the tag's file as a blob of this transaction (a path is made up if missing).
        /// </summary>
        public void InsertTagBlob(Tag tag)
        {
            var row = FindTag(tag.Id);
            // Nothing happens unless both the tag row and its blob exist. The tag then points at
            // the blob slice that AddBlob creates.
            if (row == null || tag.Blob == null)
            {
                return;
            }

            row.BlobSliceId = AddBlob(tag.Blob, "Tags").BlobSliceId;
        }

        public BlobSliceData DeleteTag(Guid tagId)
        {
            var row = FindTag(tagId);
            // Returns null when the tag is missing, otherwise the data of the deleted blob.
            return row == null ? null : DeleteWithBlob(row, row.BlobSliceRow);
        }

        private DataSetScanning.TagRow FindTag(Guid tagId)
        {
            return Live(_dataSet.Tag).FirstOrDefault(t => t.TagId == tagId);
        }

        public IEnumerable<Thumbnail> LoadThumbnails()
        {
            return Live(_dataSet.Thumbnail).Select(ToThumbnail).ToList();
        }

        public Thumbnail LoadThumbnail(Guid thumbnailId)
        {
            var row = FindThumbnail(thumbnailId);
            return row == null ? null : ToThumbnail(row);
        }

        private Thumbnail ToThumbnail(DataSetScanning.ThumbnailRow row)
        {
            return new Thumbnail { Id = row.ThumbnailId, ProjectId = ProjectId, BlobData = ToBlob(row.BlobSliceRow) };
        }

        public void Update(Thumbnail thumbnail)
        {
            // As with tags, only a missing thumbnail is added, and an existing one is left as it
            // is.
            if (FindThumbnail(thumbnail.Id) == null)
            {
                _dataSet.Thumbnail.AddThumbnailRow(thumbnail.Id, ProjectRow, 0, 0, thumbnail.BlobData != null ? FindBlobRow(thumbnail.BlobData.BlobSliceId) : null);
            }
        }

        public void InsertThumbnailBlob(Thumbnail thumbnail)
        {
            var row = FindThumbnail(thumbnail.Id);
            // As with tags, both the row and the blob are needed; the new slice is registered
            // under "Thumbnails".
            if (row == null || thumbnail.BlobData == null)
            {
                return;
            }

            row.BlobSliceId = AddBlob(thumbnail.BlobData, "Thumbnails").BlobSliceId;
        }

        public BlobSliceData DeleteThumbnail(Guid thumbnailId)
        {
            var row = FindThumbnail(thumbnailId);
            return row == null ? null : DeleteWithBlob(row, row.BlobSliceRow);
        }

        /// <summary>
        /// Deletes a tag or thumbnail row with its blob row; the blob is returned so its file goes at commit.
        /// </summary>
        private BlobSliceData DeleteWithBlob(System.Data.DataRow row, DataSetScanning.BlobSliceRow blobRow)
        {
            // The blob is read before the rows are deleted, because a deleted DataRow's current
            // values can no longer be read.
            var blob = ToBlob(blobRow);
            row.Delete();
            if (blobRow != null)
            {
                blobRow.Delete();
            }

            return blob;
        }

        private DataSetScanning.ThumbnailRow FindThumbnail(Guid thumbnailId)
        {
            return Live(_dataSet.Thumbnail).FirstOrDefault(t => t.ThumbnailId == thumbnailId);
        }

        #endregion

        #region Links, bundles and setup poses

        public IEnumerable<Link> LoadLinks()
        {
            return Live(_dataSet.Link).Select(r => new Link { FromSetupId = r.FromSetupId, ToSetupId = r.ToSetupId }).ToList();
        }

        public Link LoadLink(Guid fromSetupId, Guid toSetupId)
        {
            // The returned link is built from the arguments, and it is null when no row matches
            // the pair.
            return FindLinks(fromSetupId, toSetupId).Any() ? new Link { FromSetupId = fromSetupId, ToSetupId = toSetupId } : null;
        }

        public void Update(Link link)
        {
            // FindLinks matches the direction, so a link from A to B does not count as one from B
            // to A.
            if (FindLinks(link.FromSetupId, link.ToSetupId).Any())
            {
                return;
            }

            var from = FindSetup(link.FromSetupId);
            var to = FindSetup(link.ToSetupId);
            if (from == null || to == null)
            {
                throw new ArgumentException("A link needs two setups of the project");
            }

            _dataSet.Link.AddLinkRow(from, to, 0, DateTime.Now, 0u, null);
        }

        public void DeleteLink(Guid fromSetupId, Guid toSetupId)
        {
            // Every row for the pair is removed, duplicates included. The list is materialised
            // first, so deleting does not change the sequence being enumerated.
            foreach (var row in FindLinks(fromSetupId, toSetupId).ToList())
            {
                row.Delete();
            }
        }

        private IEnumerable<DataSetScanning.LinkRow> FindLinks(Guid fromSetupId, Guid toSetupId)
        {
            return Live(_dataSet.Link).Where(r => r.FromSetupId == fromSetupId && r.ToSetupId == toSetupId);
        }

        public Bundle LoadBundle(Guid bundleId)
        {
            var row = FindBundle(bundleId);
            return row == null ? null : ToBundle(row);
        }

        public IEnumerable<Bundle> LoadBundles()
        {
            return Live(_dataSet.Bundle).Select(ToBundle).ToList();
        }

        public void Update(Bundle bundle)
        {
            // Only a missing bundle is added, with the project id, empty text and the current
            // time. An existing bundle is left as it is.
            if (FindBundle(bundle.Id) == null)
            {
                _dataSet.Bundle.AddBundleRow(ProjectId, bundle.Id, string.Empty, DateTime.Now, 0u, Guid.Empty);
            }
        }

        public void DeleteBundle(Guid bundleId)
        {
            var row = FindBundle(bundleId);
            if (row != null)
            {
                row.Delete();
            }
        }

        private DataSetScanning.BundleRow FindBundle(Guid bundleId)
        {
            return Live(_dataSet.Bundle).FirstOrDefault(r => r.BundleId == bundleId);
        }

        private static Bundle ToBundle(DataSetScanning.BundleRow row)
        {
            return new Bundle { Id = row.BundleId, ProjectId = row.ProjectId };
        }

        public SetupPose LoadSetupPose(Guid setupId)
        {
            // Returns the first pose row for the setup, carrying only the setup id, or null when
            // there is none.
            return Live(_dataSet.SetupPose).Where(r => r.SetupId == setupId).Select(r => new SetupPose { SetupId = r.SetupId }).FirstOrDefault();
        }

        public void Update(SetupPose setupPose)
        {
            // An existing pose is kept as it is. A new pose needs the setup's row, and the method
            // throws when no setup has the id.
            if (LoadSetupPose(setupPose.SetupId) != null)
            {
                return;
            }

            var setup = FindSetup(setupPose.SetupId);
            if (setup == null)
            {
                throw new ArgumentException("A setup pose needs a setup of the project");
            }

            _dataSet.SetupPose.AddSetupPoseRow(setup, DateTime.Now, 0u, string.Empty);
        }

        public void DeleteSetupPose(Guid setupId)
        {
            // Every pose row of the setup is removed, and the list is materialised before
            // deleting.
            foreach (var row in Live(_dataSet.SetupPose).Where(r => r.SetupId == setupId).ToList())
            {
                row.Delete();
            }
        }

        #endregion

        private DataSetScanning.TargetFitTypeRow TargetFitTypeRow(int id)
        {
            // First throws InvalidOperationException when no fit type row has the id.
            return _dataSet.TargetFitType.First(r => r.TargetFitTypeId == id);
        }

        /// <summary>
        /// True when the (nullable) column holds the id.
        /// </summary>
        private static bool Refers(DataRow row, string column, Guid id)
        {
            // A null column, or a different id, gives false. Guid.Equals(object) also gives false
            // when the column holds something other than a Guid.
            return !row.IsNull(column) && id.Equals(row[column]);
        }

        /// <summary>
        /// Sets a column only when the value differs, so an unchanged update is no change.
        /// </summary>
        private static void Set(DataRow row, string column, object value)
        {
            // object.Equals compares boxed values, so the value's type must match the column's.
            // For example, an int 3 against a stored long 3 reads as different, and the column is
            // written.
            if (!Equals(row[column], value))
            {
                row[column] = value;
            }
        }
    }
}
