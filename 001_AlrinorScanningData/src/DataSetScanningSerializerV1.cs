/*
 * Writes a DataSetScanning dataset to a binary stream and rebuilds a dataset from such a stream.
 * The stream holds a short header, then one tagged record per row: each record starts with a
 * one-byte ItemType, carries the row's fields in a fixed order, and ends with the Int32
 * SeparatorMagic, which the reader checks after every record. The constructor picks the mode. With
 * a reader it consumes the header at once, so Load must follow on the same stream. With no reader
 * it takes the project info from the dataset, and Save writes everything. During loading, PreLoad
 * indexes the constant type tables by id, and the Load methods register rows in DataRows so that
 * later records can resolve their parent ids through GetRow; this makes the table order written by
 * Save part of the format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Alrinor.Scanning.Data;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// DataSet serializer / deserializer to file
    /// </summary>
    public abstract class DataSetScanningSerializerV1 : IDataSetScanningSerializer
    {
        #region Constants

        /// <summary>
        /// Tag for Dataset record.
        /// </summary>
        protected const int SeparatorMagic = 4711;

        /// <summary>
        /// This is where all the types of row in a project file are encoded.
        /// DO NOT MODIFY THIS ENUM, except by appending additional row types!
        /// </summary>
        protected enum ItemType : byte
        {
            /// <summary>
            /// The versionhistory
            /// </summary>
            VERSIONHISTORY = 0,
            /// <summary>
            /// The project
            /// </summary>
            PROJECT = 1,
            /// <summary>
            /// The coord
            /// </summary>
            COORD = 2,
            /// <summary>
            /// The point
            /// </summary>
            POINT = 3,
            /// <summary>
            /// The setup
            /// </summary>
            SETUP = 4,
            /// <summary>
            /// The pointcoord
            /// </summary>
            POINTCOORD = 5,
            /// <summary>
            /// The result
            /// </summary>
            RESULT = 6,
            /// <summary>
            /// The rangedata
            /// </summary>
            RANGEDATA = 7,
            /// <summary>
            /// The picture
            /// </summary>
            PICTURE = 8,
            /// <summary>
            /// The targetscan
            /// </summary>
            TARGETSCAN = 9,
            /// <summary>
            /// The backsight
            /// </summary>
            BACKSIGHT = 10,
            /// <summary>
            /// The activity
            /// </summary>
            ACTIVITY = 11,
            /// <summary>
            /// The activitygroup
            /// </summary>
            ACTIVITYGROUP = 12,
            /// <summary>
            /// The activitygroupmember
            /// </summary>
            ACTIVITYGROUPMEMBER = 13,
            /// <summary>
            /// The extcameraparams
            /// </summary>
            EXTCAMERAPARAMS = 14,
            /// <summary>
            /// The extcamerapicture
            /// </summary>
            EXTCAMERAPICTURE = 15,
            /// <summary>
            /// The traverse
            /// </summary>
            TRAVERSE = 16,
            /// <summary>
            /// The traversesetup
            /// </summary>
            TRAVERSESETUP = 17,
            /// <summary>
            /// The userintensitymap
            /// </summary>
            USERINTENSITYMAP = 18,
            /// <summary>
            /// The environmentalcorrection
            /// </summary>
            ENVIRONMENTALCORRECTION = 19,
            /// <summary>
            /// The LWPODATA
            /// </summary>
            LWPODATA = 20,
            /// <summary>
            /// The tag
            /// </summary>
            TAG = 21,
            /// <summary>
            /// The link
            /// </summary>
            LINK = 22,
            /// <summary>
            /// The bundle
            /// </summary>
            BUNDLE = 23,
            /// <summary>
            /// The setuppose
            /// </summary>
            SETUPPOSE = 24,
            /// <summary>
            /// The thumbnail
            /// </summary>
            THUMBNAIL = 25
        }
        #endregion

        #region Variables

        /// <summary>
        /// The tracer
        /// </summary>
        protected static TraceSource Tracer = new TraceSource("DataSetScanningSerializer");

        /// <summary>
        /// The data set
        /// </summary>
        protected DataSetScanning Dataset = null;

        /// <summary>
        /// The stream reader
        /// </summary>
        protected BinaryReader StreamReader = null;

        /// <summary>
        /// The stream writer
        /// </summary>
        protected BinaryWriter StreamWriter = null;

        /// <summary>
        /// The data rows
        /// </summary>
        protected Dictionary<Guid, DataRow> DataRows = new Dictionary<Guid, DataRow>();

        /// <summary>
        /// The coordinate types
        /// </summary>
        protected Dictionary<int, DataSetScanning.CoordinateTypeRow> CoordinateTypes = new Dictionary<int, DataSetScanning.CoordinateTypeRow>();

        /// <summary>
        /// The result states
        /// </summary>
        protected Dictionary<int, DataSetScanning.ResultStateRow> ResultStates = new Dictionary<int, DataSetScanning.ResultStateRow>();


        /// <summary>
        /// The setup types
        /// </summary>
        protected Dictionary<int, DataSetScanning.SetupTypeRow> SetupTypes = new Dictionary<int, DataSetScanning.SetupTypeRow>();
        /// <summary>
        /// The activity types
        /// </summary>
        protected Dictionary<int, DataSetScanning.ActivityTypeRow> ActivityTypes = new Dictionary<int, DataSetScanning.ActivityTypeRow>();
        /// <summary>
        /// The binary types
        /// </summary>
        protected Dictionary<int, DataSetScanning.BinaryTypeRow> BinaryTypes = new Dictionary<int, DataSetScanning.BinaryTypeRow>();
        /// <summary>
        /// The target fit types
        /// </summary>
        protected Dictionary<int, DataSetScanning.TargetFitTypeRow> TargetFitTypes = new Dictionary<int, DataSetScanning.TargetFitTypeRow>();
        /// <summary>
        /// The scan mode types
        /// </summary>
        protected Dictionary<int, DataSetScanning.ScanModeTypeRow> ScanModeTypes = new Dictionary<int, DataSetScanning.ScanModeTypeRow>();

        #endregion

        #region Protected Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSetScanningSerializerV1"/> class.
        /// </summary>
        /// <param name="dataset">The dataset.</param>
        /// <param name="streamReader">The stream reader.</param>
        /// <param name="streamWriter">The stream writer.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DataSetScanningSerializerV1(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
        {
            // A non-null reader selects the load path. The writer is only used by Save and
            // SaveProjectInfo, so it may be null when loading, and the reader may be null when
            // saving.
            Dataset = dataset;
            StreamReader = streamReader;
            StreamWriter = streamWriter;
            if (streamReader != null)
            {
                // Reads the header at once and leaves the stream just past the header's separator,
                // which is where Load expects to start reading records. Returning here skips
                // building ProjectInfo from the dataset, which may still be empty at this point.
                LoadProjectInfo();
                return;
            }

            // With no reader, the header data comes from the dataset. At least one Project row is
            // needed because Project[0] is read. The control point count is the number of Point
            // rows whose IsControlPoint is true, the same count SaveProjectInfo writes: for three
            // points of which two are control points, NumberOfControlPoints is 2.
            ProjectInfo = new ProjectInfo(dataset.Project[0].ProjectId, dataset.Project[0].Name, ScannerType.Undefined)
            {
                NumberOfControlPoints = dataset.Point.Count(c => c.IsControlPoint),
            };
        }


        /// <summary>
        /// Get a row with specified ID from dataset.
        /// </summary>
        /// <typeparam name="T">The type of row to fetch.</typeparam>
        /// <param name="id">The ID.</param>
        /// <returns>The row, or default(T) is <paramref name="id"/> is Guid.Empty.</returns>
        /// <exception cref="KeyNotFoundException">No row with ID <paramref name="id"/> in dataset.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected T GetRow<T>(Guid id) where T : DataRow
        {
            // Guid.Empty is how the Save methods encode a missing parent reference, so it maps to
            // a null row instead of a dictionary lookup; for a DataRow type, default(T) is null.
            if (id == Guid.Empty)
            {
                return default(T);
            }

            // Throws KeyNotFoundException when the id was never registered. That happens if the
            // referenced record comes later in the stream, or if it belongs to a table whose
            // loader does not add to DataRows (point coordinates, range data, pictures, target
            // scans and backsights). The cast throws InvalidCastException if the id belongs to a
            // row of another table.
            return (T)DataRows[id];
        }

        #endregion
        #region Save Handlers

        /// <summary>
        /// Save changes into file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Save()
        {
            // The header goes first so that a reader constructed on this stream can read it before
            // any record. The tables follow in a fixed order in which each parent is written
            // before the rows that resolve it through GetRow when loading: projects before points
            // and setups, coordinates before point coordinates, results and backsights, and
            // activities and groups before group members.
            SaveProjectInfo();

            //Save tables
            foreach (var r in Dataset.Project)
            {
                Save(r);
                // Every record ends with the separator, and Load reads it back with
                // SeekTillNextMagic after each record, so a Save overload that writes too many or
                // too few fields is caught at the next separator. For example, an ActivityGroup
                // named "Grp" takes 1 type byte, 16 id bytes, 4 bytes of length-prefixed name
                // under the default UTF-8 encoding and 4 separator bytes: 25 bytes in all.
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Project table saved");

            foreach (var r in Dataset.Coordinate)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Coordinate table saved");

            foreach (var r in Dataset.Point)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Point table saved");

            // Point coordinates come after both points and coordinates because LoadPointCoordinate
            // resolves both ids through GetRow.
            foreach (var r in Dataset.PointCoordinate)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "PointCoordinate table saved");

            // Setups follow points and projects, since LoadSetup resolves its project and its
            // station point through GetRow.
            foreach (var r in Dataset.Setup)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Setup table saved");

            // Results follow setups and coordinates, which LoadResult resolves. Their activity id
            // is read as a raw Guid, which matters because activities are only written further
            // down.
            foreach (var r in Dataset.Result)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Result table saved");

            // Pictures, and the range data below, resolve their result through GetRow, so both
            // must stay after the Result table.
            foreach (var r in Dataset.Picture)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Picture table saved");

            foreach (var r in Dataset.RangeData)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "RangeData table saved");

            // Target scans keep their result id as a raw Guid when loaded, so the loader does not
            // check their position relative to results.
            foreach (var r in Dataset.TargetScan)
            {
                this.Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "TargetScan table saved");

            // LoadBacksight resolves its setup and both coordinates through GetRow, and those
            // tables are already written above. The target scan id stays a raw Guid.
            foreach (var r in Dataset.BackSight)
            {
                this.Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "BackSight table saved");

            // Activities are registered in DataRows when loaded, so they must come before the
            // group members written below.
            foreach (var r in Dataset.Activity)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Activity table saved");

            foreach (var r in Dataset.ActivityGroup)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "ActivityGroup table saved");

            // Group members resolve both their group and their activity through GetRow, so they
            // come last.
            foreach (var r in Dataset.ActivityGroupMember)
            {
                Save(r);
                StreamWriter.Write(SeparatorMagic);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "ActivityGroupMember table saved");
        }


        /// <summary>
        /// Gets the project info.
        /// </summary>
        /// <value>The project info.</value>
        public ProjectInfo ProjectInfo { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        protected set; }

        /// <summary>
        /// Loads the project information header.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadProjectInfo()
        {
            // Reads the header in the order SaveProjectInfo writes it: GUID bytes, length-prefixed
            // name, then an Int32 control point count. Guid(byte[]) accepts exactly 16 bytes, so
            // Const.LengthGuid has to match the 16 bytes that ToByteArray writes.
            var projectId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            var name = this.StreamReader.ReadString(); // name
            var numberOfControlPoints = this.StreamReader.ReadInt32(); // numberOfControlPoints
            Tracer.TraceEvent(TraceEventType.Information, 0, "Project info read");

            // The header ends with a separator like every record. If the separator is missing,
            // InvalidDataException is thrown before ProjectInfo is set, and the constructor fails
            // with it.
            this.SeekTillNextMagic();
            // The scanner type is not part of the header, so it is set to Unspecified here, while
            // the constructor's save path uses ScannerType.Undefined.
            ProjectInfo = new ProjectInfo(projectId, name, ScannerType.Unspecified)
            {
                NumberOfControlPoints = numberOfControlPoints
            };
        }

        /// <summary>
        /// Saves the project informations.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void SaveProjectInfo()
        {
            // The header layout is fixed: GUID bytes, name, control point count, separator. For a
            // project named "Site", with the default UTF-8 encoding, this is 16 + 5 + 4 + 4 = 29
            // bytes. Only Project[0] is described, however many project rows exist.
            this.StreamWriter.Write(Dataset.Project[0].ProjectId.ToByteArray());
            this.StreamWriter.Write(Dataset.Project[0].Name);
            // The count is taken from the dataset at save time, not from ProjectInfo, so the
            // header reflects the rows as they are when writing.
            StreamWriter.Write(Dataset.Point.Count(c => c.IsControlPoint));
            StreamWriter.Write(SeparatorMagic);
            Tracer.TraceEvent(TraceEventType.Information, 0, "Project info saved");
        }

        #endregion

        #region Load Handlers
        /// <summary>
        /// Load changes from file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Load()
        {
            // Remember culture, PreLoad switches to the invariant one so numbers are parseable
            var originalCulture = Thread.CurrentThread.CurrentCulture;
            // Records are read until Position reaches Length, so the base stream must support
            // both; on a non-seekable stream, reading Length throws NotSupportedException.
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Project file length {0}B.", StreamReader.BaseStream.Length);
            try
            {
                // PreLoad builds the type lookups from the dataset's constant tables, so those
                // tables must be filled before Load. A record whose type id is missing from them
                // throws KeyNotFoundException while loading.
                this.PreLoad();

                // Each pass reads one record: its type byte, its fields through LoadTable, then
                // its separator. A stream that ends inside a record makes BinaryReader throw
                // EndOfStreamException, and a wrong field count surfaces as InvalidDataException
                // at the separator. In both cases the exception leaves after the culture is
                // restored, with the rows loaded so far still in the dataset.
                while (this.StreamReader.BaseStream.Position < this.StreamReader.BaseStream.Length)
                {
                    // The byte is cast without a range check. A value outside ItemType still
                    // becomes an enum value and finds no case in LoadTable.
                    var nextRecordType = (ItemType)StreamReader.ReadByte();
                    this.LoadTable(nextRecordType);
                    Tracer.TraceEvent(TraceEventType.Verbose, 0, "Record of type {0} loaded", nextRecordType);

                    // Confirms that the loader consumed exactly the record's bytes. After a record
                    // whose type has no case in LoadTable, nothing has been read, so the first
                    // four bytes of its payload are compared with the separator instead.
                    this.SeekTillNextMagic();
                }

                Tracer.TraceEvent(TraceEventType.Information, 0, "End of file reached");
            }
            finally
            {
                // Runs even when a record throws, so Load does not leave the caller's thread on
                // the invariant culture.
                Thread.CurrentThread.CurrentCulture = originalCulture;
            }

            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Project file read to position {0}B.", StreamReader.BaseStream.Position);
        }

        /// <summary>
        /// Performs preparations for load
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PreLoad()
        {
            // The culture is switched on the current thread only and is not restored here. Load
            // restores it, but a direct caller of this public method has to restore it itself.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Only the GUID index is cleared. The type lookups below use Add, so running PreLoad a
            // second time on the same instance throws ArgumentException on the first repeated id.
            DataRows.Clear();

            //Create temporary index tables
            foreach (var row in Dataset.CoordinateType)
            {
                // Each constant table is indexed by its integer id, matching the ints the Save
                // methods write for type references. Two rows with the same id in one table also
                // make Add throw.
                CoordinateTypes.Add(row.CoordinateTypeId, row);
            }
            foreach (var row in Dataset.SetupType)
            {
                SetupTypes.Add(row.SetupTypeId, row);
            }
            foreach (var row in Dataset.ResultState)
            {
                ResultStates.Add(row.ResultStateId, row);
            }
            foreach (var row in Dataset.ActivityType)
            {
                ActivityTypes.Add(row.ActivityTypeId, row);
            }
            foreach (var row in Dataset.BinaryType)
            {
                BinaryTypes.Add(row.BinaryTypeId, row);
            }
            foreach (var row in Dataset.TargetFitType)
            {
                TargetFitTypes.Add(row.TargetFitTypeId, row);
            }
            foreach (var row in Dataset.ScanModeType)
            {
                ScanModeTypes.Add(row.ScanModeTypeId, row);
            }
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Constant tables loaded");
        }

        /// <summary>
        /// Search for the next Dataset record 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SeekTillNextMagic()
        {
            var magic = StreamReader.ReadInt32();
            // The check is a plain Int32 comparison with no scanning ahead. Any other value,
            // including one read from a misaligned position, stops the load with
            // InvalidDataException.
            if (magic != SeparatorMagic)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Record sync magic not found");
                throw new InvalidDataException("Invalid Data in Project detected");
            }
        }


        /// <summary>
        /// Load a table
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadTable(DataSetScanningSerializerV1.ItemType itemType)
        {
            // Only VERSIONHISTORY through ACTIVITYGROUPMEMBER (0 to 13) have a case here; the
            // method is virtual, so a derived serializer can handle the other types. An unhandled
            // type reads nothing and leaves the whole payload for SeekTillNextMagic.
            switch (itemType)
            {
                case ItemType.VERSIONHISTORY:
                    LoadVersionHistory();
                    break;

                case ItemType.PROJECT:
                    LoadProject();
                    break;

                case ItemType.COORD:
                    LoadCoordinate();
                    break;

                case ItemType.POINT:
                    LoadPoint();
                    break;

                case ItemType.SETUP:
                    LoadSetup();
                    break;

                case ItemType.POINTCOORD:
                    LoadPointCoordinate();
                    break;

                case ItemType.RESULT:
                    LoadResult();
                    break;

                case ItemType.RANGEDATA:
                    LoadRangeData();
                    break;

                case ItemType.PICTURE:
                    LoadPicture();
                    break;

                case ItemType.TARGETSCAN:
                    LoadTargetScan();
                    break;

                case ItemType.BACKSIGHT:
                    LoadBacksight();
                    break;

                case ItemType.ACTIVITYGROUP:
                    LoadActivityGroup();
                    break;

                case ItemType.ACTIVITYGROUPMEMBER:
                    LoadActivityGroupMember();
                    break;

                case ItemType.ACTIVITY:
                    LoadActivity();
                    break;
            }
        }

        /// <summary>
        /// Loads a VersionHistory record
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LoadVersionHistory()
        {
            // C# evaluates arguments left to right, so the four Int32 values and the Int64
            // timestamp are read in the order Save(VersionHistoryRow) writes them. FromBinary
            // restores the DateTime together with the Kind that ToBinary encoded.
            Dataset.VersionHistory.AddVersionHistoryRow(StreamReader.ReadInt32(),  // MAJOR
                                                   StreamReader.ReadInt32(),  // MINOR
                                                   StreamReader.ReadInt32(),  // BUILD
                                                   StreamReader.ReadInt32(),  // REVISION
                                                   DateTime.FromBinary(StreamReader.ReadInt64()) // DATESTAMP
                                                   );
        }

        /// <summary>
        /// Loads a Project record
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadProject()
        {
            var id = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // Reads id, name, creator, description and timestamp as Save(ProjectRow) writes them.
            // Scanner type, serial number, firmware and application type are not in this format
            // and get fixed values.
            var row = Dataset.Project.AddProjectRow(id,                     // Id
                                                   StreamReader.ReadString(), //Name
                                                   StreamReader.ReadString(), //Creator
                                                   StreamReader.ReadString(), //Description
                                                   DateTime.FromBinary(StreamReader.ReadInt64()), // Timestamp
                                                   (short)ScannerType.Unspecified, // ScannerType
                                                   0, // SerialNumber
                                                   "", // Firmware
                                                   Guid.Empty // ApplicationType
                                                   );
            // Registering the row lets later point and setup records resolve their project id with
            // GetRow. A repeated id makes Add throw ArgumentException.
            DataRows.Add(id, row);
        }

        /// <summary>
        /// Loads a coordinate record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LoadCoordinate()
        {
            var id = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DateTime timestamp = DateTime.FromBinary(StreamReader.ReadInt64());
            // The coordinate type is looked up by the Int32 that Save writes from
            // CoordinateTypeId; an id missing from the CoordinateType table throws
            // KeyNotFoundException.
            DataSetScanning.CoordinateTypeRow coordType = CoordinateTypes[StreamReader.ReadInt32()];
            // Easting, northing and height are read in the order Save(CoordinateRow) writes them.
            double x = StreamReader.ReadDouble();
            double y = StreamReader.ReadDouble();
            double z = StreamReader.ReadDouble();

            // These six doubles are the values Save(CoordinateRow) writes from the sigma columns
            // for easting, northing, height, kappa, omega and phi.
            double devX = StreamReader.ReadDouble();
            double devY = StreamReader.ReadDouble();
            double devZ = StreamReader.ReadDouble();
            double kappa = StreamReader.ReadDouble();
            double omega = StreamReader.ReadDouble();
            double phi = StreamReader.ReadDouble();

            var row = Dataset.Coordinate.AddCoordinateRow(id,                     // CoordinateId
                                                         timestamp, // Timestamp
                                                         coordType,  // CoordinateType
                                                         x,  // Easting
                                                         y,  // Northing
                                                         z,  // Height
                                                         devY,
                                                         devX,
                                                         devZ,
                                                         kappa,
                                                         omega,
                                                         phi
                                                        );
            // Registered so that point coordinates, results and backsights later in the stream can
            // resolve this coordinate by id.
            DataRows.Add(id, row);
        }

        /// <summary>
        /// Loads the point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadPoint()
        {
            Guid id = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DateTime timestamp = DateTime.FromBinary(StreamReader.ReadInt64());
            var controlPoint = StreamReader.ReadBoolean();
            var name = StreamReader.ReadString();
            // The project must already be registered. Streams written by Save satisfy this because
            // the Project table is written first. An empty id gives a null project.
            var project = GetRow<DataSetScanning.ProjectRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            bool isDeleted = StreamReader.ReadBoolean();
            int version = StreamReader.ReadInt32();
            int pointId = version;

            var row = Dataset.Point.AddPointRow(id,  // Id
                                                timestamp,  // TimeStamp
                                                controlPoint,  // IsControlPoint
                                                name,  // Name
                                                project,  // Project
                                                isDeleted,  // IsDeleted
                                                version,
                                                pointId);
            DataRows.Add(id, row);
        }

        /// <summary>
        /// Loads a point coordinate record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadPointCoordinate()
        {
            // Both ids go through GetRow, so the point and the coordinate must come earlier in the
            // stream. The row itself is not registered, because no loader here refers to a point
            // coordinate by id.
            var point = GetRow<DataSetScanning.PointRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            var version = StreamReader.ReadInt32();
            var coordinate = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            Dataset.PointCoordinate.AddPointCoordinateRow(point, version, coordinate);
        }

        /// <summary>
        /// Loads the setup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadSetup()
        {
            Guid id = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // The setup type id must exist in the SetupType table, or the lookup throws
            // KeyNotFoundException.
            DataSetScanning.SetupTypeRow setupType = SetupTypes[StreamReader.ReadInt32()];
            DataSetScanning.ProjectRow project = GetRow<DataSetScanning.ProjectRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            string instrSerial = StreamReader.ReadString();

            //Fixup missing instrument type, since early versions did not write this information.
            string instrType = StreamReader.ReadString();
            // An empty instrument type becomes the name of ScannerType.Unspecified. Save(SetupRow)
            // writes a null InstrumentType as an empty string, so a null type also comes back as
            // that name after a round trip.
            if (instrType.Length == 0)
            {
                instrType = ScannerType.Unspecified.ToString();
            }

            // The station point resolves through GetRow, which requires the Point table to come
            // earlier in the stream.
            DataSetScanning.PointRow stationPoint = GetRow<DataSetScanning.PointRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            double heightOverPoint = StreamReader.ReadDouble();
            double orientation = StreamReader.ReadDouble();
            double omega = StreamReader.ReadDouble();
            double phi = StreamReader.ReadDouble();
            DateTime timestamp = DateTime.FromBinary(StreamReader.ReadInt64());
            string name = StreamReader.ReadString();
            double userDefinedOrientation = StreamReader.ReadDouble();

            // CheckBackSightIndex is the last field Save(SetupRow) writes, so in this class the
            // separator follows it directly.
            int checkBackSight = StreamReader.ReadInt32();
            
            // These virtual hooks run after the base fields. In this class they read nothing and
            // return Guid.Empty and an empty string, so a setup loaded here has no scan job and no
            // firmware. An override that reads extra fields at this point consumes bytes that come
            // before the separator.
            Guid scanJobId = GetLoadSetupResultGuid();
            string primUnit = GetLoadSetupInstrumentFirmware();
            // Fields this format does not carry get fixed values: backsight reference
            // DateTime.MinValue, sphere size 0, setup point Guid.Empty, and 0.0 for calculated
            // instrument height, plane orientation and temperature error.
            DateTime backsightReference = System.DateTime.MinValue;
            uint sphereSizeUint = 0;
            Guid pointId = Guid.Empty;

            DataSetScanning.SetupRow row = Dataset.Setup.AddSetupRow(id,
                                             project,                                          // Project (parent key)
                                             instrSerial,                                      // InstrumentSerialNr
                                             instrType,                                        // InstrumentType
                                             setupType,                                        // SetupType
                                             stationPoint,                                     // StationPoint (parent key)
                                             heightOverPoint,                                  // HeightOverPoint
                                             orientation,                                      // Orientation
                                             omega,                                            // Omega
                                             phi,                                              // Phi
                                             timestamp,                                        // Timestamp
                                             name,                                             // Name
                                             userDefinedOrientation,                                        // UserDefinedOrientation
                                             checkBackSight,                                          // CheckBackSightIndex
                                             0.0,                                              // CalculatedInstrumentHeight
                                             0.0,                                              // CalculatedPlaneOrientation
                                             0.0,                                              // TemperatureError
                                             scanJobId,                                              // ScanJob
                                             primUnit,                                               // InstrumentFirmware
                                             "",
                                             (short)0,
                                             backsightReference,                      // BacksightReference
                                             sphereSizeUint,                          // SphereSize
                                             pointId                                // SetupPoint
            );
            // Registered so that results and backsights can look the setup up by id.
            DataRows.Add(id, row);
        }
        /// <summary>
        /// Gets the load setup result GUID.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual Guid GetLoadSetupResultGuid()
        {
            return Guid.Empty;
        }
        /// <summary>
        /// Gets the instrument firmware of a loaded setup.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string GetLoadSetupInstrumentFirmware()
        {
            return "";
        }

        /// <summary>
        /// Loads a result
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadResult()
        {
            // Field order mirrors Save(ResultRow). Activity type and result state go through
            // lookups and throw KeyNotFoundException for unknown ids. The activity id stays a raw
            // Guid because Activity records are written after Result records, so GetRow would not
            // find them yet.
            var id = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            var name = StreamReader.ReadString();
            var activityId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            var activityType = ActivityTypes[StreamReader.ReadInt32()];
            var context = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            var scanners3serNo = StreamReader.ReadString();
            // The setup is resolved here, so setups must come before results; Guid.Empty gives a
            // null setup.
            var setup = GetRow<DataSetScanning.SetupRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            var status = ResultStates[StreamReader.ReadInt32()];
            var started = DateTime.FromBinary(StreamReader.ReadInt64());
            var finished = DateTime.FromBinary(StreamReader.ReadInt64());
            var totalSize = StreamReader.ReadInt64();
            var errorMsg = StreamReader.ReadString();
            var azimuthCenter = StreamReader.ReadDouble();
            var azimuthRange = StreamReader.ReadDouble();
            var elevationCenter = StreamReader.ReadDouble();
            var elevationRange = StreamReader.ReadDouble();
            var nbHL = StreamReader.ReadInt32();
            var nbVL = StreamReader.ReadInt32();
            var coordinate = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            // Tile and mesh values are not in this format. TilePointNumber is set to 1,
            // TileGridOffset to 0 and AddedToMesh to false, and ActualHLines repeats the stored
            // horizontal line count: for nbHL = 200, both NoOfLinesHorizontal and ActualHLines
            // become 200.
            const int TilePointNum = 1;
            const int Flags = 0;
            bool addedToMesh = false;
            const int TilePosition = 0;
            DataSetScanning.ResultRow row = Dataset.Result.AddResultRow(id,  // Id
                                                                        name,  // Name
                                                                        activityId,  // Activity (parent key)
                                                                        activityType,  // ActivityType
                                                                        context,  // ExecutionContext
                                                                        scanners3serNo,  // Scanners3SerNo
                                                                        setup,  // Setup (parent key)
                                                                        status,  // ResultState
                                                                        started,  // Started
                                                                        finished,  // Finished
                                                                        totalSize,  // TotalSize
                                                                        errorMsg,  // ErrorMessage
                                                                        azimuthCenter,  // AzimuthCenter
                                                                        azimuthRange,  // AzimuthRange
                                                                        elevationCenter,  // ElevationCenter
                                                                        elevationRange,  // ElevationRange
                                                                        nbHL,  // NoOfLinesHorizontal
                                                                        nbVL,  // NoOfLinesVertical
                                                                        coordinate,  // Coordinate (parent key)
                                                                        TilePointNum,  // TilePointNumber
                                                                        nbHL,  // ActualHLines
                                                                        TilePosition,  // TileGridOffset
                                                                        addedToMesh,  // AddedToMesh
                                                                        (int)ScannerType.Unspecified, // ScannerTypeId
                                                                        Flags, // Flags
                                                                        0, // Tag
                                                                        false,
                                                                        "1.0.1", null, false);
            // Registered so that range data and pictures can resolve the result by id.
            DataRows.Add(id, row);
        }

        /// <summary>
        /// Loads a range data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadRangeData()
        {
            // Range data is not registered in DataRows; only its parent result is resolved.
            DataSetScanning.ResultRow result = GetRow<DataSetScanning.ResultRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            int index = StreamReader.ReadInt32();
            // Skips 24 bytes (two Int64 and two Int32) that Save(RangeDataRow) fills with zeros;
            // the values are discarded.
            StreamReader.ReadInt64();  // total size
            StreamReader.ReadInt64();  // timestamp(ticks)
            StreamReader.ReadInt32();  // scanMode
            StreamReader.ReadInt32();  // scanType
            // The binary type is looked up even when the path is empty. Save writes type 0 for a
            // missing blob slice, so key 0 has to be present in the BinaryType table for such
            // records to load.
            DataSetScanning.BinaryTypeRow rangeType = BinaryTypes[StreamReader.ReadInt32()];
            string path = StreamReader.ReadString();
            DataSetScanning.BlobSliceRow blobSlice = null;
            // An empty path means no blob slice was saved. Otherwise a new BlobSlice row is
            // created with a fresh Guid, so blob slice ids differ after every load, even of the
            // same file.
            if (path != "")
            {
                blobSlice = Dataset.BlobSlice.AddBlobSliceRow(Guid.NewGuid(), rangeType, path);
            }

            // The last two arguments are fixed at 0 because the record stores nothing for them.
            Dataset.RangeData.AddRangeDataRow(result, index, blobSlice, 0, (short)0);

        }

        /// <summary>
        /// Loads a picture
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadPicture()
        {
            // Fields are read in the order Save(PictureRow) writes them, from the result id to the
            // compressed flag, followed by the binary type and the path.
            DataSetScanning.ResultRow result = GetRow<DataSetScanning.ResultRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            int geoPicIndex = StreamReader.ReadInt32();
            long timestamp = StreamReader.ReadInt64();
            double centerAz = StreamReader.ReadDouble();
            double centerEl = StreamReader.ReadDouble();
            double exposureTime = StreamReader.ReadDouble();
            int imageWidth = StreamReader.ReadInt32();
            int imageHeight = StreamReader.ReadInt32();
            int captureFace = StreamReader.ReadInt32();
            string name = StreamReader.ReadString();
            bool isCompressed = StreamReader.ReadBoolean();
            // As in LoadRangeData, type 0 is written when there is no blob slice, so the
            // BinaryType table needs that key.
            DataSetScanning.BinaryTypeRow colorimageType = BinaryTypes[StreamReader.ReadInt32()];
            string path = StreamReader.ReadString();
            // Location, rotation, camera and gain values are not stored in this format. The colour
            // gains default to 1, and the rest to 0.
            double locationEasting = 0;
            double locationNorthing = 0;
            double locationHeight = 0;
            double rotationOmega = 0;
            double rotationPhi = 0;
            double rotationKappa = 0;
            double cameraPrincipalPointX = 0;
            double cameraPrincipalPointY = 0;
            double cameraFocalLength = 0;
            double cameraPixelSize = 0;
            double gainRed = 1;
            double gainGreen = 1;
            double gainBlue = 1;
            DataSetScanning.BlobSliceRow blobSlice = null;
            // An empty path leaves the picture without a blob slice. Otherwise a new slice with a
            // fresh Guid is created for it.
            if (path != "")
            {
                blobSlice = Dataset.BlobSlice.AddBlobSliceRow(Guid.NewGuid(), colorimageType, path);
            }

            // The trailing false is a fixed value that the format does not carry.
            Dataset.Picture.AddPictureRow(result, geoPicIndex, timestamp, centerAz, centerEl, exposureTime, blobSlice, imageWidth, imageHeight,
                         captureFace, name, isCompressed, locationEasting, locationNorthing, locationHeight,
                         rotationOmega, rotationPhi, rotationKappa, cameraPrincipalPointX,
                         cameraPrincipalPointY, cameraFocalLength, cameraPixelSize, gainRed, gainGreen, gainBlue, false);
        }

        /// <summary>
        /// Loads a target scan
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadTargetScan()
        {
            // The row is filled field by field after NewTargetScanRow, which makes the null
            // setters below possible. ResultId and TargetFitTypeId are copied as raw values and
            // are not checked through GetRow or the TargetFitTypes lookup.
            DataSetScanning.TargetScanRow row = Dataset.TargetScan.NewTargetScanRow();
            row.ResultId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            row.DataIndex = StreamReader.ReadInt32();
            row.TargetCenterX = StreamReader.ReadDouble();
            row.TargetCenterY = StreamReader.ReadDouble();
            row.TargetCenterZ = StreamReader.ReadDouble();
            row.NormalVectorX = StreamReader.ReadDouble();
            row.NormalVectorY = StreamReader.ReadDouble();
            row.NormalVectorZ = StreamReader.ReadDouble();
            row.TargetId = StreamReader.ReadString();
            row.TargetTypeName = StreamReader.ReadString();
            row.TargetFitTypeId = StreamReader.ReadInt32();
            row.TargetHeight = StreamReader.ReadDouble();
            row.TargetDiameter = StreamReader.ReadDouble();
            // Guid.Empty is how Save(TargetScanRow) encodes a null center coordinate, so it
            // becomes a null column again instead of an empty id.
            Guid centerCoordinateId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            if (centerCoordinateId.Equals(Guid.Empty))
            {
                row.SetCenterCoordinateIdNull();
            }
            else
            {
                row.CenterCoordinateId = centerCoordinateId;
            }
            // Offset, plane distance and angle are not in this format. Offset becomes 0 and the
            // other two become null.
            row.TargetOffset = 0;
            row.SetPlaneDistanceNull();
            row.SetTargetAngleNull();
            // This call puts the row into the table. The row is not registered in DataRows.
            Dataset.TargetScan.AddTargetScanRow(row);
        }

        /// <summary>
        /// Loads a backsight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadBacksight()
        {
            // The setup and both coordinates resolve through GetRow. An empty id, which Save
            // writes for a null original or measured coordinate, gives null.
            DataSetScanning.SetupRow setup = GetRow<DataSetScanning.SetupRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            int index = StreamReader.ReadInt32();
            DataSetScanning.CoordinateRow origCoordinate = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            DataSetScanning.CoordinateRow measuredCoordinate = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            // The target scan result id is kept as a raw Guid, not resolved.
            Guid targetScanId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            bool usedInCalculation = StreamReader.ReadBoolean();
            string targetTypeName = StreamReader.ReadString();
            // Unlike LoadTargetScan, the fit type goes through the TargetFitTypes lookup here, so
            // an unknown id throws KeyNotFoundException.
            DataSetScanning.TargetFitTypeRow targetFitType = this.TargetFitTypes[StreamReader.ReadInt32()];
            double targetHeight = StreamReader.ReadDouble();
            double targetDiameter = StreamReader.ReadDouble();
            string targetId = StreamReader.ReadString();

            // Target offset and plane distance are not stored in the record and load as 0.
            double targetOffset = 0;
            double planeDistance = 0;

            // AddBackSightRow takes targetId before targetTypeName, while the file stores it last.
            // A change to the format therefore has to edit the reads above, not this argument
            // list.
            Dataset.BackSight.AddBackSightRow(setup,
                                              index,
                                              origCoordinate,
                                              measuredCoordinate,
                                              targetScanId,
                                              usedInCalculation,
                                              targetId,
                                              targetTypeName,
                                              targetFitType,
                                              targetHeight,
                                              planeDistance,
                                              targetDiameter,
                                              targetOffset);
        }

        /// <summary>
        /// Loads a activitygroup
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LoadActivityGroup()
        {
            // Groups carry only an id and a name.
            var id = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string name = StreamReader.ReadString();
            var row = Dataset.ActivityGroup.AddActivityGroupRow(id, name);
            // Registered so that group members can resolve the group.
            DataRows.Add(id, row);
        }

        /// <summary>
        /// Loads a activitygroupmember
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LoadActivityGroupMember()
        {
            // The read order follows Save(ActivityGroupMemberRow): the abort flag comes right
            // after the id, although it is the last argument of the add call.
            var id = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            var abort = StreamReader.ReadBoolean();
            // Both the group and the activity must be registered earlier in the stream; Save
            // writes activities and groups before members.
            var activityGroup = GetRow<DataSetScanning.ActivityGroupRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            var activity = GetRow<DataSetScanning.ActivityRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            var orderNo = StreamReader.ReadInt32();
            var name = StreamReader.ReadString();
            var repeats = StreamReader.ReadInt32();
            var retries = StreamReader.ReadInt32();

            var row = Dataset.ActivityGroupMember.AddActivityGroupMemberRow(id,
                                                                           activityGroup,  // ActivityGroup
                                                                           orderNo,  // OrderNo
                                                                           activity,  // Activity
                                                                           name,  // Name
                                                                           repeats,  // Repeats
                                                                           retries,  // RetriesOnError
                                                                           abort  // AbortOnError
                                                                          );
            DataRows.Add(id, row);
        }

        /// <summary>
        /// Loads a activity
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadActivity()
        {
            // Fields are read in exactly the order Save(ActivityRow) writes them. Nullable columns
            // use sentinels in the file: NaN for doubles, -1 for integers, Guid.Empty for the
            // point id and an empty string for text. Each sentinel becomes a null column again
            // below.
            var id = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            var activityType = StreamReader.ReadInt32();
            var azimuthCenter = StreamReader.ReadDouble();
            var azimuthCenterDeviation = StreamReader.ReadDouble();
            var azimuthRange = StreamReader.ReadDouble();
            var elevationCenter = StreamReader.ReadDouble();
            var elevationCenterDeviation = StreamReader.ReadDouble();
            var elevationRange = StreamReader.ReadDouble();
            var estimatedDistance = StreamReader.ReadDouble();
            // Tilt compensation has no sentinel. Save writes false for a null value, so a null
            // column loads back as false.
            var isTiltComp = StreamReader.ReadBoolean();
            var modeId = StreamReader.ReadInt32();
            var noOfLinesH = StreamReader.ReadInt32();
            var noOfLinesV = StreamReader.ReadInt32();
            var picExposureTime = StreamReader.ReadDouble();
            var picHeight = StreamReader.ReadInt32();
            var picWidth = StreamReader.ReadInt32();
            // The point id is kept as a raw Guid column value and is not resolved through GetRow.
            var pointId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            var resolutionDistance = StreamReader.ReadDouble();
            var resolutionH = StreamReader.ReadDouble();
            var resolutionV = StreamReader.ReadDouble();
            var targetDiameter = StreamReader.ReadDouble();
            var fitModeId = StreamReader.ReadInt32();
            var targetHeight = StreamReader.ReadDouble();
            var targetId = StreamReader.ReadString();
            var targetOffset = StreamReader.ReadDouble();
            var targetTypeName = StreamReader.ReadString();
            var fovType = StreamReader.ReadInt32();
            var resType = StreamReader.ReadInt32();

            // Save(ActivityRow) does not write white balance, so every loaded activity gets 1 for
            // PictureWhiteBalance.
            var whiteBal = 1;

            DataSetScanning.ActivityRow row = Dataset.Activity.NewActivityRow();
            row.ActivityId = id;
            row.ActivityTypeId = activityType;
            // The sentinel also matches a real value. An AzimuthCenter that was NaN in the dataset
            // is written as NaN, just like a null one, and both load as null through
            // SetAzimuthCenterNull.
            if (!double.IsNaN(azimuthCenter))
            {
                row.AzimuthCenter = azimuthCenter;
            }
            else
            {
                row.SetAzimuthCenterNull();
            }
            if (!double.IsNaN(azimuthCenterDeviation))
            {
                row.AzimuthCenterDeviation = azimuthCenterDeviation;
            }
            else
            {
                row.SetAzimuthCenterDeviationNull();
            }
            if (!double.IsNaN(azimuthRange))
            {
                row.AzimuthRange = azimuthRange;
            }
            else
            {
                row.SetAzimuthRangeNull();
            }
            if (!double.IsNaN(elevationCenter))
            {
                row.ElevationCenter = elevationCenter;
            }
            else
            {
                row.SetElevationCenterNull();
            }
            if (!double.IsNaN(elevationCenterDeviation))
            {
                row.ElevationCenterDeviation = elevationCenterDeviation;
            }
            else
            {
                row.SetElevationCenterDeviationNull();
            }
            if (!double.IsNaN(elevationRange))
            {
                row.ElevationRange = elevationRange;
            }
            else
            {
                row.SetElevationRangeNull();
            }
            if (!double.IsNaN(estimatedDistance))
            {
                row.EstimatedDistance = estimatedDistance;
            }
            else
            {
                row.SetEstimatedDistanceNull();
            }
            row.IsTiltCompEnabled = isTiltComp;
            // Integer columns use -1 as the null marker. A ModeId of -1 is written as -1 and comes
            // back null after a round trip.
            if (modeId != -1)
            {
                row.ModeId = modeId;
            }
            else
            {
                row.SetModeIdNull();
            }
            if (noOfLinesH != -1)
            {
                row.NoOfLinesHorizontal = noOfLinesH;
            }
            else
            {
                row.SetNoOfLinesHorizontalNull();
            }
            if (noOfLinesV != -1)
            {
                row.NoOfLinesVertical = noOfLinesV;
            }
            else
            {
                row.SetNoOfLinesVerticalNull();
            }
            if (!double.IsNaN(picExposureTime))
            {
                row.PictureExposureTime = picExposureTime;
            }
            else
            {
                row.SetPictureExposureTimeNull();
            }
            if (picHeight != -1)
            {
                row.PictureHeight = picHeight;
            }
            else
            {
                row.SetPictureHeightNull();
            }
            if (picWidth != -1)
            {
                row.PictureWidth = picWidth;
            }
            else
            {
                row.SetPictureWidthNull();
            }
            // Guid.Empty marks a missing point id, matching what Save writes for a null PointId.
            if (pointId != Guid.Empty)
            {
                row.PointId = pointId;
            }
            else
            {
                row.SetPointIdNull();
            }
            if (!double.IsNaN(resolutionDistance))
            {
                row.ResolutionDistance = resolutionDistance;
            }
            else
            {
                row.SetResolutionDistanceNull();
            }
            if (!double.IsNaN(resolutionH))
            {
                row.ResolutionHorizontal = resolutionH;
            }
            else
            {
                row.SetResolutionHorizontalNull();
            }
            if (!double.IsNaN(resolutionV))
            {
                row.ResolutionVertical = resolutionV;
            }
            else
            {
                row.SetResolutionVerticalNull();
            }
            if (!double.IsNaN(targetDiameter))
            {
                row.TargetDiameter = targetDiameter;
            }
            else
            {
                row.SetTargetDiameterNull();
            }
            if (fitModeId != -1)
            {
                row.TargetFitTypeId = fitModeId;
            }
            else
            {
                row.SetTargetFitTypeIdNull();
            }
            if (!double.IsNaN(targetHeight))
            {
                row.TargetHeight = targetHeight;
            }
            else
            {
                row.SetTargetHeightNull();
            }
            // An empty string leaves TargetId unset instead of calling a null setter, so the
            // column keeps the value it had after NewActivityRow.
            if (targetId != "")
            {
                row.TargetId = targetId;
            }
            if (!double.IsNaN(targetOffset))
            {
                row.TargetOffset = targetOffset;
            }
            else
            {
                row.SetTargetOffsetNull();
            }
            // TargetTypeName follows the same empty-string rule as TargetId.
            if (targetTypeName != "")
            {
                row.TargetTypeName = targetTypeName;
            }
            // Field-of-view type and resolution type are the last two fields of the record. After
            // them LoadTable returns and Load expects the separator.
            if (fovType != -1)
            {
                row.UserFieldOfViewType = fovType;
            }
            else
            {
                row.SetUserFieldOfViewTypeNull();
            }
            if (resType != -1)
            {
                row.UserResolutionType = resType;
            }
            else
            {
                row.SetUserResolutionTypeNull();
            }
            if (whiteBal != -1)
            {
                row.PictureWhiteBalance = whiteBal;
            }
            else
            {
                row.SetPictureWhiteBalanceNull();
            }
            // The row is added and then registered, so that group members later in the stream can
            // resolve the activity through GetRow.
            this.Dataset.Activity.AddActivityRow(row);
            this.DataRows.Add(id, row);
        }


        #endregion
        #region

        /// <summary>
        /// Save row into serialized file
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Save(DataSetScanning.VersionHistoryRow row)
        {
            // Layout: type byte, then major, minor, build and revision as Int32, and the timestamp
            // as the Int64 from ToBinary, matching LoadVersionHistory. This overload does not
            // write a separator.
            StreamWriter.Write((byte)ItemType.VERSIONHISTORY);
            StreamWriter.Write(row.Major);
            StreamWriter.Write(row.Minor);
            StreamWriter.Write(row.Build);
            StreamWriter.Write(row.Revision);
            StreamWriter.Write(row.Timestamp.ToBinary());
        }

        /// <summary>
        /// Save table
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.ProjectRow row)
        {
            // Each Save overload writes only the type byte and the fields. Save() writes the
            // separator after each call, so a caller that uses an overload directly has to add it
            // to keep the stream readable.
            StreamWriter.Write((byte)ItemType.PROJECT);
            // Write(byte[]) writes the raw 16 bytes with no length prefix, which is why the
            // loaders read a fixed Const.LengthGuid count for every id.
            StreamWriter.Write(row.ProjectId.ToByteArray());
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.Creator);
            StreamWriter.Write(row.Description);
            StreamWriter.Write(row.Timestamp.ToBinary());
        }


        /// <summary>
        /// Save table
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.SetupRow row)
        {
            // Field order must match LoadSetup. The setup type and the project are written as ids,
            // which the loader resolves through SetupTypes and GetRow.
            StreamWriter.Write((byte)ItemType.SETUP);
            StreamWriter.Write(row.SetupId.ToByteArray());
            StreamWriter.Write(row.SetupTypeId);
            StreamWriter.Write(row.ProjectId.ToByteArray());
            // A null serial or instrument type is written as an empty string, because
            // BinaryWriter.Write(string) throws ArgumentNullException on null. LoadSetup turns an
            // empty instrument type into the Unspecified scanner name.
            StreamWriter.Write(row.InstrumentSerialNr ?? "");
            StreamWriter.Write(row.InstrumentType ?? "");
            StreamWriter.Write(row.StationPoint.ToByteArray());
            StreamWriter.Write(row.HeightOverPoint);
            StreamWriter.Write(row.Orientation);
            StreamWriter.Write(row.Omega);
            StreamWriter.Write(row.Phi);
            StreamWriter.Write(row.Timestamp.ToBinary());
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.UserDefinedOrientation);
            // This is the last field of the base setup record; LoadSetup reads it and then calls
            // its virtual hooks before the separator.
            StreamWriter.Write(row.CheckBackSightIndex);
        }

        /// <summary>
        /// Save table
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.ActivityRow row)
        {
            // Each nullable column is written as its sentinel so that every field is always
            // present; LoadActivity reverses the mapping. PictureWhiteBalance is not written.
            StreamWriter.Write((byte)ItemType.ACTIVITY);
            StreamWriter.Write(row.ActivityId.ToByteArray());
            StreamWriter.Write(row.ActivityTypeId);
            StreamWriter.Write(row.IsAzimuthCenterNull() ? double.NaN : row.AzimuthCenter);
            StreamWriter.Write(row.IsAzimuthCenterDeviationNull() ? double.NaN : row.AzimuthCenterDeviation);
            StreamWriter.Write(row.IsAzimuthRangeNull() ? double.NaN : row.AzimuthRange);
            StreamWriter.Write(row.IsElevationCenterNull() ? double.NaN : row.ElevationCenter);
            StreamWriter.Write(row.IsElevationCenterDeviationNull() ? double.NaN : row.ElevationCenterDeviation);
            StreamWriter.Write(row.IsElevationRangeNull() ? double.NaN : row.ElevationRange);
            StreamWriter.Write(row.IsEstimatedDistanceNull() ? double.NaN : row.EstimatedDistance);
            // The null check comes first because reading a null column through the typed property
            // throws. A null is therefore written as false.
            StreamWriter.Write((!row.IsIsTiltCompEnabledNull() && row.IsTiltCompEnabled));
            StreamWriter.Write(row.IsModeIdNull() ? -1 : row.ModeId);
            StreamWriter.Write(row.IsNoOfLinesHorizontalNull() ? -1 : row.NoOfLinesHorizontal);
            StreamWriter.Write(row.IsNoOfLinesVerticalNull() ? -1 : row.NoOfLinesVertical);
            StreamWriter.Write(row.IsPictureExposureTimeNull() ? double.NaN : row.PictureExposureTime);
            StreamWriter.Write(row.IsPictureHeightNull() ? -1 : row.PictureHeight);
            StreamWriter.Write(row.IsPictureWidthNull() ? -1 : row.PictureWidth);
            // Guid.Empty stands for a null point id, and LoadActivity maps it back to null.
            StreamWriter.Write(!row.IsPointIdNull() ? row.PointId.ToByteArray() : Guid.Empty.ToByteArray());
            StreamWriter.Write(row.IsResolutionDistanceNull() ? double.NaN : row.ResolutionDistance);
            StreamWriter.Write(row.IsResolutionHorizontalNull() ? double.NaN : row.ResolutionHorizontal);
            StreamWriter.Write(row.IsResolutionVerticalNull() ? double.NaN : row.ResolutionVertical);
            StreamWriter.Write(row.IsTargetDiameterNull() ? double.NaN : row.TargetDiameter);
            StreamWriter.Write(row.IsTargetFitTypeIdNull() ? -1 : row.TargetFitTypeId);
            StreamWriter.Write(row.IsTargetHeightNull() ? double.NaN : row.TargetHeight);
            // An empty string encodes a null text column, so an actually empty TargetId also loads
            // as unset.
            StreamWriter.Write(row.IsTargetIdNull() ? "" : row.TargetId);
            StreamWriter.Write(row.IsTargetOffsetNull() ? double.NaN : row.TargetOffset);
            StreamWriter.Write(row.IsTargetTypeNameNull() ? "" : row.TargetTypeName);
            StreamWriter.Write(row.IsUserFieldOfViewTypeNull() ? -1 : row.UserFieldOfViewType);
            StreamWriter.Write(row.IsUserResolutionTypeNull() ? -1 : row.UserResolutionType);
        }
        /// <summary>
        /// Save row into serialized file
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Save(DataSetScanning.ActivityGroupRow row)
        {
            // Matches LoadActivityGroup: the id, then the name.
            StreamWriter.Write((byte)ItemType.ACTIVITYGROUP);
            StreamWriter.Write(row.ActivityGroupId.ToByteArray());
            StreamWriter.Write(row.Name);
        }
        /// <summary>
        /// Save row into serialized file
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Save(DataSetScanning.ActivityGroupMemberRow row)
        {
            // Written in the order LoadActivityGroupMember reads: id, abort flag, group id,
            // activity id, order number, name, repeats, retries.
            StreamWriter.Write((byte)ItemType.ACTIVITYGROUPMEMBER);
            StreamWriter.Write(row.ActivityGroupMemberId.ToByteArray());
            StreamWriter.Write(row.AbortGroupOnError);
            StreamWriter.Write(row.ActivityGroupId.ToByteArray());
            StreamWriter.Write(row.ActivityId.ToByteArray());
            StreamWriter.Write(row.ActivityOrderNo);
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.Repeats);
            StreamWriter.Write(row.RetriesOnError);
        }

        /// <summary>
        /// Save table
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.PointRow row)
        {
            // Point records refer to their project by id, so the Project table has to be written
            // before the Point table for GetRow to find it.
            StreamWriter.Write((byte)ItemType.POINT);
            StreamWriter.Write(row.PointId.ToByteArray());
            StreamWriter.Write(row.Timestamp.ToBinary());
            StreamWriter.Write(row.IsControlPoint);
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.ProjectId.ToByteArray());
            StreamWriter.Write(row.IsDeleted);
            StreamWriter.Write(row.Version);
        }
        /// <summary>
        /// Save row into serialized file
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Save(DataSetScanning.PointCoordinateRow row)
        {
            // Only the two keys and the version are stored; the loader resolves both ids through
            // GetRow.
            StreamWriter.Write((byte)ItemType.POINTCOORD);
            StreamWriter.Write(row.PointId.ToByteArray());
            StreamWriter.Write(row.Version);
            StreamWriter.Write(row.CoordinateId.ToByteArray());
        }
        /// <summary>
        /// Save row into serialized file
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Save(DataSetScanning.CoordinateRow row)
        {
            // Position, then the six sigma values, each as an 8-byte double. One record is 1 + 16
            // + 8 + 4 + 9 × 8 = 101 bytes, plus the 4-byte separator that Save() adds.
            StreamWriter.Write((byte)ItemType.COORD);
            StreamWriter.Write(row.CoordinateId.ToByteArray());
            StreamWriter.Write(row.Timestamp.ToBinary());
            StreamWriter.Write(row.CoordinateTypeId);
            StreamWriter.Write(row.Easting);
            StreamWriter.Write(row.Northing);
            StreamWriter.Write(row.Height);
            StreamWriter.Write(row.SigmaEasting);
            StreamWriter.Write(row.SigmaNorthing);
            StreamWriter.Write(row.SigmaHeigth);
            StreamWriter.Write(row.SigmaKappa);
            StreamWriter.Write(row.SigmaOmega);
            StreamWriter.Write(row.SigmaPhi);
        }

        /// <summary>
        /// Save result row
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.ResultRow row)
        {
            // Field order must match LoadResult. Only the coordinate has a null check; it falls
            // back to Guid.Empty, which GetRow turns back into null.
            StreamWriter.Write((byte)ItemType.RESULT);
            StreamWriter.Write(row.ResultId.ToByteArray());
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.ActivityId.ToByteArray());
            StreamWriter.Write(row.ActivityTypeId);
            StreamWriter.Write(row.ExecutionContext.ToByteArray());
            // ScannerSerialNo becomes the Scanners3SerNo argument on load.
            StreamWriter.Write(row.ScannerSerialNo);
            StreamWriter.Write(row.SetupId.ToByteArray());
            StreamWriter.Write(row.ResultStateId);
            StreamWriter.Write(row.Started.ToBinary());
            StreamWriter.Write(row.Finished.ToBinary());
            StreamWriter.Write(row.TotalSize);
            StreamWriter.Write(row.ErrorMessage);
            StreamWriter.Write(row.AzimuthCenter);
            StreamWriter.Write(row.AzimuthRange);
            StreamWriter.Write(row.ElevationCenter);
            StreamWriter.Write(row.ElevationRange);
            StreamWriter.Write(row.NoOfLinesHorizontal);
            StreamWriter.Write(row.NoOfLinesVertical);
            StreamWriter.Write(row.IsCoordinateNull() ? Guid.Empty.ToByteArray() : row.Coordinate.ToByteArray());
        }

        /// <summary>
        /// Save row into serialized file
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.TargetScanRow row)
        {
            // A target scan record has no id of its own; it is identified by its result id and
            // data index.
            StreamWriter.Write((byte)ItemType.TARGETSCAN);
            StreamWriter.Write(row.ResultId.ToByteArray());
            StreamWriter.Write(row.DataIndex);
            StreamWriter.Write(row.TargetCenterX);
            StreamWriter.Write(row.TargetCenterY);
            StreamWriter.Write(row.TargetCenterZ);
            StreamWriter.Write(row.NormalVectorX);
            StreamWriter.Write(row.NormalVectorY);
            StreamWriter.Write(row.NormalVectorZ);
            StreamWriter.Write(row.TargetId);
            StreamWriter.Write(row.TargetTypeName);
            StreamWriter.Write(row.TargetFitTypeId);
            StreamWriter.Write(row.TargetHeight);
            StreamWriter.Write(row.TargetDiameter);
            // A null center coordinate is written as Guid.Empty, which LoadTargetScan turns back
            // into a null column.
            StreamWriter.Write(row.IsCenterCoordinateIdNull() ? Guid.Empty.ToByteArray() : row.CenterCoordinateId.ToByteArray());
        }
        /// <summary>
        /// Save row into serialized file
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.RangeDataRow row)
        {
            // The four placeholder fields (total size, timestamp, scan mode, scan type) are
            // written as zeros so the record keeps its layout; LoadRangeData reads and discards
            // them.
            StreamWriter.Write((byte)ItemType.RANGEDATA);
            StreamWriter.Write(row.ResultId.ToByteArray());
            StreamWriter.Write(row.DataIndex);
            StreamWriter.Write(0L); // total size
            StreamWriter.Write(0L); // timestamp(ticks)
            StreamWriter.Write(0); // scanMode
            StreamWriter.Write(0); // scanType
            // With no blob slice, binary type 0 and an empty path are written. The loader turns
            // the empty path back into no blob slice but still looks up type 0.
            if (row.IsBlobSliceIdNull())
            {
                StreamWriter.Write(0);
                StreamWriter.Write("");
            }
            else
            {
                StreamWriter.Write(row.BlobSliceRow.BinaryTypeId);
                StreamWriter.Write(row.BlobSliceRow.Path);
            }
        }

        /// <summary>
        /// Saves a row into the serialized file.
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.PictureRow row)
        {
            // Written in the order LoadPicture reads. Location, rotation, camera and gain values
            // are not written, which is why the loader fills in defaults for them.
            StreamWriter.Write((byte)ItemType.PICTURE);
            StreamWriter.Write(row.ResultId.ToByteArray());
            StreamWriter.Write(row.PictureIndex);
            StreamWriter.Write(row.Timestamp);
            StreamWriter.Write(row.CenterAz);
            StreamWriter.Write(row.CenterEl);
            StreamWriter.Write(row.ExposureTime);
            StreamWriter.Write(row.ImageWidth);
            StreamWriter.Write(row.ImageHeight);
            StreamWriter.Write(row.CaptureFace);
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.IsCompressed);
            // Same encoding as for range data: type 0 and an empty path when there is no blob
            // slice.
            if (row.IsBlobSliceIdNull())
            {
                StreamWriter.Write(0);
                StreamWriter.Write("");
            }
            else
            {
                StreamWriter.Write(row.BlobSliceRow.BinaryTypeId);
                StreamWriter.Write(row.BlobSliceRow.Path);
            }
        }

        /// <summary>
        /// Save row into serialized file
        /// </summary>
        /// <param name="row">The row.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.BackSightRow row)
        {
            // Field order must match LoadBacksight, with TargetId last in the file.
            StreamWriter.Write((byte)ItemType.BACKSIGHT);
            StreamWriter.Write(row.SetupId.ToByteArray());
            StreamWriter.Write(row.DataIndex);
            // Null coordinate references are written as Guid.Empty, which GetRow maps to null on
            // load.
            StreamWriter.Write(row.IsOrgCoordinateIdNull() ? Guid.Empty.ToByteArray() : row.OrgCoordinateId.ToByteArray());
            StreamWriter.Write(row.IsMeasuredCoordinateIdNull() ? Guid.Empty.ToByteArray() : row.MeasuredCoordinateId.ToByteArray());
            StreamWriter.Write(row.TargetScanResultId.ToByteArray());
            StreamWriter.Write(row.UsedForCalculation);
            StreamWriter.Write(row.TargetTypeName);
            StreamWriter.Write(row.TargetFitTypeId);
            StreamWriter.Write(row.TargetHeight);
            StreamWriter.Write(row.TargetDiameter);
            StreamWriter.Write(row.TargetId);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the underlying dataset
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanning GetDataSet()
        {
            // Returns the instance passed to the constructor, so after Load it holds the rows read
            // from the stream.
            return Dataset;
        }
        #endregion
    }
}
