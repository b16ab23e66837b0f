namespace Alrinor.Scanning.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The in-memory project database: a DataSetScanning read from and written to Project.prj,
    /// mapped to the domain objects.
    /// </summary>
    public partial class ProjectMetaData
    {
        private readonly DataSetScanning _dataSet;
        private readonly List<BlobSliceData> _addedBlobs = new List<BlobSliceData>();

        /// <summary>
        /// A new project that is not on disk yet.
        /// </summary>
        public ProjectMetaData(Project project)
        {
            _dataSet = new DataSetScanning();
            _dataSet.LoadEnumValues();
            _dataSet.Project.AddProjectRow(project.Id, project.Name, project.Creator ?? string.Empty, project.Description ?? string.Empty,
                project.Date, 0, 0u, string.Empty, Guid.Empty);
            Location = project.Location;
            OrgProjectName = project.Name;
            if (project.Setups != null)
            {
                foreach (var setup in project.Setups)
                {
                    Update(setup);
                }
            }
        }

        /// <summary>
        /// A project read from its project file. A corrupt file gives InvalidDataException.
        /// </summary>
        public ProjectMetaData(Stream stream, StorageLocation location, string projectName)
        {
            try
            {
                _dataSet = DataSetScanningSerializerFactory.Load(stream);
            }
            catch (Exception ex) when (!(ex is InvalidDataException) && !(ex is System.Security.SecurityException))
            {
                throw new InvalidDataException("The project file is corrupted: " + ex.Message, ex);
            }

            if (_dataSet.Project.Count == 0)
            {
                throw new InvalidDataException("The project file has no project");
            }

            // Rows just read are the saved state, not changes.
            _dataSet.AcceptChanges();
            Location = location;
            OrgProjectName = _dataSet.Project[0].Name;
        }

        public Guid ProjectId
        {
            get { return ProjectRow.ProjectId; }
        }

        public string ProjectName
        {
            get { return ProjectRow.Name; }
        }

        /// <summary>
        /// The name the project folder has on disk; SaveMetadata moves the folder when it differs.
        /// </summary>
        public string OrgProjectName { get; private set; }

        public StorageLocation Location { get; private set; }

        /// <summary>
        /// Grows by one with every save of changes, so a higher index on disk means a stale buffer.
        /// </summary>
        public uint ModificationIndex
        {
            get { return ProjectRow.ModificationIndex; }
        }

        public bool HasChanges
        {
            get { return _dataSet.HasChanges(); }
        }

        private DataSetScanning.ProjectRow ProjectRow
        {
            get { return _dataSet.Project[0]; }
        }

        public static ProjectInfo LoadProjectInfo(Stream stream, StorageLocation location, string projectName, Func<long> size)
        {
            var info = DataSetScanningSerializerFactory.LoadProjectInfo(stream);
            info.Location = location;
            info.Size = size();
            return info;
        }

        /// <summary>
        /// Writes the data set in the given format version (null: current). Only a save to the
        /// project file (a FileStream) ends the pending changes; a copy into memory keeps them.
        /// </summary>
        public void Save(Stream stream, Version fileFormatVersion)
        {
            var toFile = stream is FileStream;
            if (toFile && HasChanges)
            {
                ProjectRow.ModificationIndex++;
            }

            // The serializers write every row of a table, so deleted rows are left out of a copy.
            var copy = new DataSetScanning();
            copy.EnforceConstraints = false;
            foreach (DataTable table in _dataSet.Tables)
            {
                foreach (var row in Live(table.Rows.Cast<DataRow>()))
                {
                    copy.Tables[table.TableName].ImportRow(row);
                }
            }

            DataSetScanningSerializerFactory.Save(stream, copy, fileFormatVersion);

            if (toFile)
            {
                _dataSet.AcceptChanges();
                OrgProjectName = ProjectName;
                _addedBlobs.Clear();
            }
        }

        public ProjectInfo GetProjectInfo(Func<long> getSize)
        {
            var row = ProjectRow;
            var info = new ProjectInfo(row.ProjectId, row.Name, (ScannerType)row.ScannerType)
            {
                NumberOfControlPoints = _dataSet.Point.Count(p => p.RowState != DataRowState.Deleted && p.IsControlPoint),
                DataSetVersion = DataSetScanning.Version,
                ModificationIndex = row.ModificationIndex,
                Location = Location,
            };
            info.Size = getSize();
            return info;
        }

        /// <summary>
        /// Gives the project a new id; every row that names the project follows.
        /// </summary>
        public void UpdateProjectId()
        {
            var oldId = ProjectId;
            var newId = Guid.NewGuid();
            var enforce = _dataSet.EnforceConstraints;
            _dataSet.EnforceConstraints = false;
            foreach (DataTable table in _dataSet.Tables)
            {
                var column = table.Columns["ProjectId"];
                if (column == null)
                {
                    continue;
                }

                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState != DataRowState.Deleted && oldId.Equals(row[column]))
                    {
                        row[column] = newId;
                    }
                }
            }

            // The project's own environmental correction is keyed by the project id.
            var correction = Live(_dataSet.EnvironmentalCorrection).FirstOrDefault(r => r.EnvironmentalCorrectionId == oldId);
            if (correction != null)
            {
                correction.EnvironmentalCorrectionId = newId;
            }

            _dataSet.EnforceConstraints = enforce;
        }

        /// <summary>
        /// Takes over what another transaction saved: rows this buffer does not have are added,
        /// rows it has not touched get the newer values. Local edits and deletions win.
        /// </summary>
        public void Merge(ProjectMetaData newerFromDisk)
        {
            var enforce = _dataSet.EnforceConstraints;
            _dataSet.EnforceConstraints = false;
            foreach (DataTable table in _dataSet.Tables)
            {
                var newer = newerFromDisk._dataSet.Tables[table.TableName];
                if (newer == null)
                {
                    continue;
                }

                var keys = table.PrimaryKey.Length > 0 ? table.PrimaryKey : table.Columns.Cast<DataColumn>().ToArray();
                foreach (DataRow row in newer.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }

                    var existing = table.Rows.Cast<DataRow>().FirstOrDefault(r => keys.All(k => Equals(KeyValue(r, k), row[k.ColumnName])));
                    if (existing == null)
                    {
                        table.ImportRow(row);
                    }
                    else if (existing.RowState == DataRowState.Unchanged && table.PrimaryKey.Length > 0)
                    {
                        existing.ItemArray = row.ItemArray;
                    }
                }
            }

            _dataSet.EnforceConstraints = enforce;
            ProjectRow.ModificationIndex = Math.Max(ProjectRow.ModificationIndex, newerFromDisk.ModificationIndex);
        }

        private static object KeyValue(DataRow row, DataColumn column)
        {
            return row.RowState == DataRowState.Deleted ? row[column, DataRowVersion.Original] : row[column];
        }

        /// <summary>
        /// The blobs added since the last save; Rollback deletes their files.
        /// </summary>
        public IEnumerable<BlobSliceData> GetAddedBlobs()
        {
            return _addedBlobs.ToArray();
        }

        /// <summary>
        /// A result name unique in the project, ending in "-number".
        /// </summary>
        public string RecommendResultName(Result result)
        {
            var baseName = string.IsNullOrEmpty(result.Name) ? result.Type : result.Name;
            var dash = baseName.LastIndexOf('-');
            int ignored;
            if (dash > 0 && int.TryParse(baseName.Substring(dash + 1), out ignored))
            {
                baseName = baseName.Substring(0, dash);
            }

            var names = new HashSet<string>(Live(_dataSet.Result).Where(r => r.ResultId != result.Id).Select(r => r.Name), StringComparer.InvariantCultureIgnoreCase);
            var number = 1;
            while (names.Contains(baseName + "-" + number))
            {
                number++;
            }

            return baseName + "-" + number;
        }

        /// <summary>
        /// Rows that are not deleted.
        /// </summary>
        private static IEnumerable<T> Live<T>(IEnumerable<T> rows) where T : DataRow
        {
            return rows.Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached);
        }
    }
}
