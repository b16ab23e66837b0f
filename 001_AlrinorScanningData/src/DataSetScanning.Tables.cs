// Typed tables and rows of DataSetScanning, written in the style of the designer files
// (DataSetScanning.Designer.cs, DataSetScanning.TraverseSetupAndPoint.Designer.cs) with only the members the
// serializers use. The DataSet class itself is in DataSetScanning.Relations.cs and DataSetScanning.cs.
namespace Alrinor.Scanning.Data {
    using System;
    using System.Data;


    public partial class DataSetScanning {

        // Typed getter of a nullable column; DBNull throws StrongTypingException like a generated getter.
        private static T Field<T>(DataRow row, DataColumn column) {
            // Reads the current value through the row's column indexer. On a row whose RowState is
            // Deleted that indexer throws DeletedRowInaccessibleException before the DBNull test
            // is reached. Every typed getter that calls this helper therefore fails the same way
            // on deleted rows.
            object value = row[column];
            // DataRow hands back DBNull.Value, not a null reference, for a cell that holds no
            // value. This one comparison therefore covers every empty cell, whether the column
            // holds a value type, a string or an array.
            if ((value == DBNull.Value)) {
                // The message names both the column and the table. For example, reading Name on a
                // Point row whose Name cell is empty gives "The value for column 'Name' in table
                // 'Point' is DBNull.". The inner exception is null. Callers that may meet empty
                // cells test first with the row's Is...Null methods where one exists.
                throw new StrongTypingException("The value for column '" + column.ColumnName + "' in table '" + column.Table.TableName + "' is DBNull.", null);
            }
            // For value types this cast is an unbox, so T must be exactly the column's DataType.
            // The ModificationIndex columns are typeof(uint) and are read as Field<uint>; reading
            // one as Field<int> would throw InvalidCastException even though the number fits. For
            // string and double[] columns it is an ordinary reference cast.
            return ((T)(value));
        }

        public partial class VersionHistoryDataTable : TypedTableBase<VersionHistoryRow> {

            /// <summary>
            /// Every table in this file is built the same way. The table name is set first, so that
            /// DataSet lookups by name and the StrongTypingException message from Field both see
            /// it. InitClass then adds the schema inside the BeginInit/EndInit initialization
            /// bracket of DataTable. Rows can be added once the constructor has returned.
            /// </summary>
            public VersionHistoryDataTable() {
                this.TableName = "VersionHistory";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Each column property is written in exactly two places: InitClass, when the column is
            /// created, and InitVars, when it is looked up by name. The row accessors read only
            /// these properties, so if one stays null every getter and setter of that field fails.
            /// </summary>
            public DataColumn MajorColumn { get; private set; }
            public DataColumn MinorColumn { get; private set; }
            public DataColumn BuildColumn { get; private set; }
            public DataColumn RevisionColumn { get; private set; }
            public DataColumn TimestampColumn { get; private set; }

            /// <summary>
            /// Values are placed by position, so the array order must match the order in which
            /// InitClass adds the columns. AddVersionHistoryRow(2, 1, 0, 7, t) fills Major=2,
            /// Minor=1, Build=0, Revision=7 and Timestamp=t. The table declares no key or unique
            /// constraint, so adding the same version twice gives two rows.
            /// </summary>
            public VersionHistoryRow AddVersionHistoryRow(int Major, int Minor, int Build, int Revision, DateTime Timestamp) {
                // NewRow builds a detached row through NewRowFromBuilder below, which is why the
                // cast to VersionHistoryRow holds. The row is not yet part of Rows, so no
                // constraint has been checked at this point.
                VersionHistoryRow rowVersionHistoryRow = ((VersionHistoryRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { Major, Minor, Build, Revision, Timestamp };
                // Assigning ItemArray writes all five cells in one step. An array longer than the
                // column count throws ArgumentException, and so does a value that cannot be stored
                // in its column's type.
                rowVersionHistoryRow.ItemArray = columnValuesArray;
                // Rows.Add attaches the row with RowState Added, checks every constraint on the
                // table and raises the RowChanging and RowChanged events. When a check fails it
                // throws and the row is not added, so the caller never receives a half-inserted
                // row.
                this.Rows.Add(rowVersionHistoryRow);
                return rowVersionHistoryRow;
            }

            /// <summary>
            /// Rebinds the column properties to columns that already exist in Columns, looked up by
            /// name. The string indexer of DataColumnCollection returns null for a name it cannot
            /// find. A schema without a "Revision" column therefore leaves RevisionColumn null
            /// instead of throwing here, and the failure appears later on first use.
            /// </summary>
            internal void InitVars() {
                this.MajorColumn = base.Columns["Major"];
                this.MinorColumn = base.Columns["Minor"];
                this.BuildColumn = base.Columns["Build"];
                this.RevisionColumn = base.Columns["Revision"];
                this.TimestampColumn = base.Columns["Timestamp"];
            }

            /// <summary>
            /// Creates the five columns in the order that fixes their ItemArray positions, Major at
            /// 0 through Timestamp at 4. Columns.Add(name, type) leaves AllowDBNull true and
            /// DefaultValue DBNull, so every cell starts empty until a value is written.
            /// </summary>
            private void InitClass() {
                this.MajorColumn = base.Columns.Add("Major", typeof(int));
                this.MinorColumn = base.Columns.Add("Minor", typeof(int));
                this.BuildColumn = base.Columns.Add("Build", typeof(int));
                this.RevisionColumn = base.Columns.Add("Revision", typeof(int));
                this.TimestampColumn = base.Columns.Add("Timestamp", typeof(DateTime));
            }

            /// <summary>
            /// DataTable calls this whenever it needs a new row object, for NewRow as well as when
            /// loading data. That makes every row of this table a VersionHistoryRow, which the
            /// casts in AddVersionHistoryRow and elsewhere rely on.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new VersionHistoryRow(builder);
            }

            /// <summary>
            /// Reports the row class to DataTable, which uses it when it creates arrays of rows for
            /// this table.
            /// </summary>
            protected override Type GetRowType() {
                return typeof(VersionHistoryRow);
            }
        }

        public partial class VersionHistoryRow : DataRow {

            /// <summary>
            /// Typed reference to the owning table, cached once so each property reaches its
            /// DataColumn without casting Table on every access.
            /// </summary>
            private VersionHistoryDataTable tableVersionHistory;

            /// <summary>
            /// The builder comes from the table that is creating the row. When NewRowFromBuilder of
            /// VersionHistoryDataTable calls this constructor, Table is that table, so the cast
            /// holds.
            /// </summary>
            internal VersionHistoryRow(DataRowBuilder rb) : base(rb) {
                this.tableVersionHistory = ((VersionHistoryDataTable)(this.Table));
            }

            /// <summary>
            /// The getter goes through Field, so an empty Major throws StrongTypingException. The
            /// setter takes a plain int, so clearing the cell means writing DBNull.Value through
            /// the row indexer. Minor, Build, Revision and Timestamp follow the same pattern.
            /// </summary>
            public int Major { get { return Field<int>(this, this.tableVersionHistory.MajorColumn); } set { this[this.tableVersionHistory.MajorColumn] = value; } }
            public int Minor { get { return Field<int>(this, this.tableVersionHistory.MinorColumn); } set { this[this.tableVersionHistory.MinorColumn] = value; } }
            public int Build { get { return Field<int>(this, this.tableVersionHistory.BuildColumn); } set { this[this.tableVersionHistory.BuildColumn] = value; } }
            public int Revision { get { return Field<int>(this, this.tableVersionHistory.RevisionColumn); } set { this[this.tableVersionHistory.RevisionColumn] = value; } }
            public DateTime Timestamp { get { return Field<DateTime>(this, this.tableVersionHistory.TimestampColumn); } set { this[this.tableVersionHistory.TimestampColumn] = value; } }
        }

        public partial class ActivityGroupDataTable : TypedTableBase<ActivityGroupRow> {

            /// <summary>
            /// Same construction sequence as the other tables. Once it returns, the table has two
            /// columns and ActivityGroupId as its primary key.
            /// </summary>
            public ActivityGroupDataTable() {
                this.TableName = "ActivityGroup";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ActivityGroupIdColumn is the primary key of this table. It is also the value that
            /// AddActivityGroupMemberRow copies into a member's ActivityGroupId by reading a group
            /// row's first cell.
            /// </summary>
            public DataColumn ActivityGroupIdColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }

            /// <summary>
            /// The Guid goes to position 0 and the name to position 1. A Guid already present in
            /// the table makes Rows.Add throw ConstraintException because of the primary key. A
            /// null Name is stored as an empty cell, and the Name getter then throws.
            /// </summary>
            public ActivityGroupRow AddActivityGroupRow(Guid ActivityGroupId, string Name) {
                ActivityGroupRow rowActivityGroupRow = ((ActivityGroupRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { ActivityGroupId, Name };
                rowActivityGroupRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowActivityGroupRow);
                return rowActivityGroupRow;
            }

            internal void InitVars() {
                this.ActivityGroupIdColumn = base.Columns["ActivityGroupId"];
                this.NameColumn = base.Columns["Name"];
            }

            /// <summary>
            /// Column order sets the positions: ActivityGroupId is column 0, which is what
            /// AddActivityGroupMemberRow reads with parent[0].
            /// </summary>
            private void InitClass() {
                this.ActivityGroupIdColumn = base.Columns.Add("ActivityGroupId", typeof(Guid));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                // Passing true as the third argument makes this unique constraint the table's
                // PrimaryKey. That key is what Rows.Find and key-based relations use to locate a
                // group.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.ActivityGroupIdColumn }, true));
                // With AllowDBNull false, Rows.Add rejects a row whose key cell is empty with
                // NoNullAllowedException. Writing DBNull into the key of an attached row is
                // refused in the same way.
                this.ActivityGroupIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ActivityGroupRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ActivityGroupRow);
            }
        }

        public partial class ActivityGroupRow : DataRow {

            private ActivityGroupDataTable tableActivityGroup;

            internal ActivityGroupRow(DataRowBuilder rb) : base(rb) {
                this.tableActivityGroup = ((ActivityGroupDataTable)(this.Table));
            }

            /// <summary>
            /// The key is read with a plain cast instead of Field. Because the column refuses
            /// DBNull, an attached row holds a Guid here. An empty cell on a detached row would
            /// instead surface as InvalidCastException, not StrongTypingException.
            /// </summary>
            public Guid ActivityGroupId { get { return ((Guid)(this[this.tableActivityGroup.ActivityGroupIdColumn])); } set { this[this.tableActivityGroup.ActivityGroupIdColumn] = value; } }
            /// <summary>
            /// Name has no null test of its own, so an empty Name throws StrongTypingException
            /// through Field.
            /// </summary>
            public string Name { get { return Field<string>(this, this.tableActivityGroup.NameColumn); } set { this[this.tableActivityGroup.NameColumn] = value; } }
        }

        public partial class ActivityGroupMemberDataTable : TypedTableBase<ActivityGroupMemberRow> {

            /// <summary>
            /// Builds the eight member columns and makes ActivityGroupMemberId the primary key, all
            /// inside the initialization bracket.
            /// </summary>
            public ActivityGroupMemberDataTable() {
                this.TableName = "ActivityGroupMember";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ActivityGroupMemberId is the key of this table. ActivityGroupId and ActivityId hold
            /// the keys of the parent group and activity; the add method fills them from rows, not
            /// from Guid arguments.
            /// </summary>
            public DataColumn ActivityGroupMemberIdColumn { get; private set; }
            public DataColumn ActivityGroupIdColumn { get; private set; }
            public DataColumn ActivityOrderNoColumn { get; private set; }
            public DataColumn ActivityIdColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn RepeatsColumn { get; private set; }
            public DataColumn RetriesOnErrorColumn { get; private set; }
            public DataColumn AbortGroupOnErrorColumn { get; private set; }

            /// <summary>
            /// The two parents are passed as rows, not ids, and their first cells are copied. A
            /// group row whose ActivityGroupId is G and an activity row whose ActivityId is A give
            /// the array [memberId, G, order, A, name, repeats, retries, abort]. Passing null for
            /// either parent leaves that cell empty.
            /// </summary>
            public ActivityGroupMemberRow AddActivityGroupMemberRow(Guid ActivityGroupMemberId, ActivityGroupRow parentActivityGroupRowByFK_ActivityGroupMember_ActivityGroup, int ActivityOrderNo, ActivityRow parentActivityRowByFK_ActivityGroupMember_Activity, string Name, int Repeats, int RetriesOnError, bool AbortGroupOnError) {
                ActivityGroupMemberRow rowActivityGroupMemberRow = ((ActivityGroupMemberRow)(this.NewRow()));
                // The null entries mark the parent positions. A null in an ItemArray tells DataRow
                // to keep the column's default value, which is DBNull for these columns, so a
                // missing parent becomes an empty cell rather than an error.
                object[] columnValuesArray = new object[] { ActivityGroupMemberId, null, ActivityOrderNo, null, Name, Repeats, RetriesOnError, AbortGroupOnError };
                if ((parentActivityGroupRowByFK_ActivityGroupMember_ActivityGroup != null)) {
                    // parent[0] is the group's ActivityGroupId, because that is the first column
                    // ActivityGroupDataTable creates.
                    columnValuesArray[1] = parentActivityGroupRowByFK_ActivityGroupMember_ActivityGroup[0];
                }
                if ((parentActivityRowByFK_ActivityGroupMember_Activity != null)) {
                    // The activity row's first column is ActivityId, so position 3 receives the
                    // activity's key.
                    columnValuesArray[3] = parentActivityRowByFK_ActivityGroupMember_Activity[0];
                }
                rowActivityGroupMemberRow.ItemArray = columnValuesArray;
                // Besides the unique member id, Rows.Add enforces any foreign-key constraint
                // present on this table. A group or activity id with no matching parent row can
                // therefore be rejected here.
                this.Rows.Add(rowActivityGroupMemberRow);
                return rowActivityGroupMemberRow;
            }

            /// <summary>
            /// Looks each of the eight columns up by name. A name that is not found leaves its
            /// property null.
            /// </summary>
            internal void InitVars() {
                this.ActivityGroupMemberIdColumn = base.Columns["ActivityGroupMemberId"];
                this.ActivityGroupIdColumn = base.Columns["ActivityGroupId"];
                this.ActivityOrderNoColumn = base.Columns["ActivityOrderNo"];
                this.ActivityIdColumn = base.Columns["ActivityId"];
                this.NameColumn = base.Columns["Name"];
                this.RepeatsColumn = base.Columns["Repeats"];
                this.RetriesOnErrorColumn = base.Columns["RetriesOnError"];
                this.AbortGroupOnErrorColumn = base.Columns["AbortGroupOnError"];
            }

            /// <summary>
            /// Positions: member id 0, group id 1, order 2, activity id 3, name 4, repeats 5,
            /// retries 6, abort flag 7. AddActivityGroupMemberRow depends on exactly this sequence.
            /// </summary>
            private void InitClass() {
                this.ActivityGroupMemberIdColumn = base.Columns.Add("ActivityGroupMemberId", typeof(Guid));
                this.ActivityGroupIdColumn = base.Columns.Add("ActivityGroupId", typeof(Guid));
                this.ActivityOrderNoColumn = base.Columns.Add("ActivityOrderNo", typeof(int));
                this.ActivityIdColumn = base.Columns.Add("ActivityId", typeof(Guid));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.RepeatsColumn = base.Columns.Add("Repeats", typeof(int));
                this.RetriesOnErrorColumn = base.Columns.Add("RetriesOnError", typeof(int));
                this.AbortGroupOnErrorColumn = base.Columns.Add("AbortGroupOnError", typeof(bool));
                // The member id becomes the primary key, so two members with the same Guid cannot
                // both be in the table, even in different groups.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.ActivityGroupMemberIdColumn }, true));
                this.ActivityGroupMemberIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ActivityGroupMemberRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ActivityGroupMemberRow);
            }
        }

        public partial class ActivityGroupMemberRow : DataRow {

            private ActivityGroupMemberDataTable tableActivityGroupMember;

            internal ActivityGroupMemberRow(DataRowBuilder rb) : base(rb) {
                this.tableActivityGroupMember = ((ActivityGroupMemberDataTable)(this.Table));
            }

            public Guid ActivityGroupMemberId { get { return ((Guid)(this[this.tableActivityGroupMember.ActivityGroupMemberIdColumn])); } set { this[this.tableActivityGroupMember.ActivityGroupMemberIdColumn] = value; } }
            /// <summary>
            /// Read through Field, so a member added with a null group row throws
            /// StrongTypingException here.
            /// </summary>
            public Guid ActivityGroupId { get { return Field<Guid>(this, this.tableActivityGroupMember.ActivityGroupIdColumn); } set { this[this.tableActivityGroupMember.ActivityGroupIdColumn] = value; } }
            /// <summary>
            /// ActivityOrderNo is stored exactly as given. No uniqueness is declared for it, so two
            /// members of one group may share an order number.
            /// </summary>
            public int ActivityOrderNo { get { return Field<int>(this, this.tableActivityGroupMember.ActivityOrderNoColumn); } set { this[this.tableActivityGroupMember.ActivityOrderNoColumn] = value; } }
            public Guid ActivityId { get { return Field<Guid>(this, this.tableActivityGroupMember.ActivityIdColumn); } set { this[this.tableActivityGroupMember.ActivityIdColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tableActivityGroupMember.NameColumn); } set { this[this.tableActivityGroupMember.NameColumn] = value; } }
            /// <summary>
            /// Repeats and RetriesOnError are plain int columns with no range check, so the values
            /// are stored as given, including zero and negative numbers.
            /// </summary>
            public int Repeats { get { return Field<int>(this, this.tableActivityGroupMember.RepeatsColumn); } set { this[this.tableActivityGroupMember.RepeatsColumn] = value; } }
            public int RetriesOnError { get { return Field<int>(this, this.tableActivityGroupMember.RetriesOnErrorColumn); } set { this[this.tableActivityGroupMember.RetriesOnErrorColumn] = value; } }
            public bool AbortGroupOnError { get { return Field<bool>(this, this.tableActivityGroupMember.AbortGroupOnErrorColumn); } set { this[this.tableActivityGroupMember.AbortGroupOnErrorColumn] = value; } }
        }

        public partial class ActivityTypeDataTable : TypedTableBase<ActivityTypeRow> {

            /// <summary>
            /// ActivityType holds only its key column. The class offers no typed Add method, so
            /// rows go in through the inherited Rows collection.
            /// </summary>
            public ActivityTypeDataTable() {
                this.TableName = "ActivityType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn ActivityTypeIdColumn { get; private set; }

            internal void InitVars() {
                this.ActivityTypeIdColumn = base.Columns["ActivityTypeId"];
            }

            private void InitClass() {
                // The single int column is also the primary key, so each ActivityTypeId appears at
                // most once. AddResultRow copies it from position 0 of an ActivityTypeRow.
                this.ActivityTypeIdColumn = base.Columns.Add("ActivityTypeId", typeof(int));
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.ActivityTypeIdColumn }, true));
                this.ActivityTypeIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ActivityTypeRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ActivityTypeRow);
            }
        }

        public partial class ActivityTypeRow : DataRow {

            private ActivityTypeDataTable tableActivityType;

            internal ActivityTypeRow(DataRowBuilder rb) : base(rb) {
                this.tableActivityType = ((ActivityTypeDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the key. The column refuses DBNull, so attached rows hold an int here.
            /// </summary>
            public int ActivityTypeId { get { return ((int)(this[this.tableActivityType.ActivityTypeIdColumn])); } set { this[this.tableActivityType.ActivityTypeIdColumn] = value; } }
        }

        public partial class BackSightDataTable : TypedTableBase<BackSightRow> {

            /// <summary>
            /// Builds the thirteen back-sight columns. No key or unique constraint is declared for
            /// this table.
            /// </summary>
            public BackSightDataTable() {
                this.TableName = "BackSight";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Several columns hold the keys of other tables: SetupId, OrgCoordinateId,
            /// MeasuredCoordinateId and TargetFitTypeId are filled from parent rows by
            /// AddBackSightRow.
            /// </summary>
            public DataColumn SetupIdColumn { get; private set; }
            public DataColumn DataIndexColumn { get; private set; }
            public DataColumn OrgCoordinateIdColumn { get; private set; }
            public DataColumn MeasuredCoordinateIdColumn { get; private set; }
            public DataColumn TargetScanResultIdColumn { get; private set; }
            public DataColumn UsedForCalculationColumn { get; private set; }
            public DataColumn TargetIdColumn { get; private set; }
            public DataColumn TargetTypeNameColumn { get; private set; }
            public DataColumn TargetFitTypeIdColumn { get; private set; }
            public DataColumn TargetHeightColumn { get; private set; }
            public DataColumn TargetOffsetColumn { get; private set; }
            public DataColumn TargetDiameterColumn { get; private set; }
            public DataColumn DeltaAzColumn { get; private set; }

            /// <summary>
            /// Four parents fill four positions: the setup at 0, the original coordinate at 2, the
            /// measured coordinate at 3 and the fit type at 8. A TargetFitType row whose
            /// TargetFitTypeId is 2 puts 2 into position 8. TargetScanResultId is stored as the raw
            /// Guid passed in, not taken from a row.
            /// </summary>
            public BackSightRow AddBackSightRow(SetupRow parentSetupRowByFK_BackSight_Setup, int DataIndex, CoordinateRow parentCoordinateRowByFK_BackSight_OrgCoordinate, CoordinateRow parentCoordinateRowByFK_BackSight_MeasuredCenter, Guid TargetScanResultId, bool UsedForCalculation, string TargetId, string TargetTypeName, TargetFitTypeRow parentTargetFitTypeRowByFK_BackSight_TargetFitType, double TargetHeight, double TargetOffset, double TargetDiameter, double DeltaAz) {
                BackSightRow rowBackSightRow = ((BackSightRow)(this.NewRow()));
                // Array order is SetupId, DataIndex, OrgCoordinateId, MeasuredCoordinateId,
                // TargetScanResultId, UsedForCalculation, TargetId, TargetTypeName,
                // TargetFitTypeId, TargetHeight, TargetOffset, TargetDiameter, DeltaAz, matching
                // InitClass.
                object[] columnValuesArray = new object[] { null, DataIndex, null, null, TargetScanResultId, UsedForCalculation, TargetId, TargetTypeName, null, TargetHeight, TargetOffset, TargetDiameter, DeltaAz };
                if ((parentSetupRowByFK_BackSight_Setup != null)) {
                    // A SetupRow's first column is SetupId, so this copies the setup's key.
                    columnValuesArray[0] = parentSetupRowByFK_BackSight_Setup[0];
                }
                if ((parentCoordinateRowByFK_BackSight_OrgCoordinate != null)) {
                    // Both coordinate parameters read position 0 of a CoordinateRow, which is its
                    // CoordinateId. Only the target slot differs: 2 for the original coordinate, 3
                    // for the measured one.
                    columnValuesArray[2] = parentCoordinateRowByFK_BackSight_OrgCoordinate[0];
                }
                if ((parentCoordinateRowByFK_BackSight_MeasuredCenter != null)) {
                    // A null measured-coordinate row leaves position 3 empty, which
                    // IsMeasuredCoordinateIdNull later reports as true.
                    columnValuesArray[3] = parentCoordinateRowByFK_BackSight_MeasuredCenter[0];
                }
                if ((parentTargetFitTypeRowByFK_BackSight_TargetFitType != null)) {
                    // Position 0 of a TargetFitTypeRow is its TargetFitTypeId, the table's only
                    // column.
                    columnValuesArray[8] = parentTargetFitTypeRowByFK_BackSight_TargetFitType[0];
                }
                rowBackSightRow.ItemArray = columnValuesArray;
                // With no key declared, back sights with the same SetupId and DataIndex are all
                // accepted.
                this.Rows.Add(rowBackSightRow);
                return rowBackSightRow;
            }

            internal void InitVars() {
                this.SetupIdColumn = base.Columns["SetupId"];
                this.DataIndexColumn = base.Columns["DataIndex"];
                this.OrgCoordinateIdColumn = base.Columns["OrgCoordinateId"];
                this.MeasuredCoordinateIdColumn = base.Columns["MeasuredCoordinateId"];
                this.TargetScanResultIdColumn = base.Columns["TargetScanResultId"];
                this.UsedForCalculationColumn = base.Columns["UsedForCalculation"];
                this.TargetIdColumn = base.Columns["TargetId"];
                this.TargetTypeNameColumn = base.Columns["TargetTypeName"];
                this.TargetFitTypeIdColumn = base.Columns["TargetFitTypeId"];
                this.TargetHeightColumn = base.Columns["TargetHeight"];
                this.TargetOffsetColumn = base.Columns["TargetOffset"];
                this.TargetDiameterColumn = base.Columns["TargetDiameter"];
                this.DeltaAzColumn = base.Columns["DeltaAz"];
            }

            /// <summary>
            /// Creation order defines the thirteen positions used by AddBackSightRow. No column
            /// here is marked non-null.
            /// </summary>
            private void InitClass() {
                this.SetupIdColumn = base.Columns.Add("SetupId", typeof(Guid));
                this.DataIndexColumn = base.Columns.Add("DataIndex", typeof(int));
                this.OrgCoordinateIdColumn = base.Columns.Add("OrgCoordinateId", typeof(Guid));
                this.MeasuredCoordinateIdColumn = base.Columns.Add("MeasuredCoordinateId", typeof(Guid));
                this.TargetScanResultIdColumn = base.Columns.Add("TargetScanResultId", typeof(Guid));
                this.UsedForCalculationColumn = base.Columns.Add("UsedForCalculation", typeof(bool));
                this.TargetIdColumn = base.Columns.Add("TargetId", typeof(string));
                this.TargetTypeNameColumn = base.Columns.Add("TargetTypeName", typeof(string));
                this.TargetFitTypeIdColumn = base.Columns.Add("TargetFitTypeId", typeof(int));
                this.TargetHeightColumn = base.Columns.Add("TargetHeight", typeof(double));
                this.TargetOffsetColumn = base.Columns.Add("TargetOffset", typeof(double));
                this.TargetDiameterColumn = base.Columns.Add("TargetDiameter", typeof(double));
                this.DeltaAzColumn = base.Columns.Add("DeltaAz", typeof(double));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new BackSightRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(BackSightRow);
            }
        }

        public partial class BackSightRow : DataRow {

            private BackSightDataTable tableBackSight;

            internal BackSightRow(DataRowBuilder rb) : base(rb) {
                this.tableBackSight = ((BackSightDataTable)(this.Table));
            }

            /// <summary>
            /// SetupId is read through Field, so a back sight added without a setup row throws
            /// StrongTypingException here.
            /// </summary>
            public Guid SetupId { get { return Field<Guid>(this, this.tableBackSight.SetupIdColumn); } set { this[this.tableBackSight.SetupIdColumn] = value; } }
            public int DataIndex { get { return Field<int>(this, this.tableBackSight.DataIndexColumn); } set { this[this.tableBackSight.DataIndexColumn] = value; } }
            /// <summary>
            /// OrgCoordinateId and MeasuredCoordinateId may be empty. Test IsOrgCoordinateIdNull or
            /// IsMeasuredCoordinateIdNull before reading them.
            /// </summary>
            public Guid OrgCoordinateId { get { return Field<Guid>(this, this.tableBackSight.OrgCoordinateIdColumn); } set { this[this.tableBackSight.OrgCoordinateIdColumn] = value; } }
            public Guid MeasuredCoordinateId { get { return Field<Guid>(this, this.tableBackSight.MeasuredCoordinateIdColumn); } set { this[this.tableBackSight.MeasuredCoordinateIdColumn] = value; } }
            public Guid TargetScanResultId { get { return Field<Guid>(this, this.tableBackSight.TargetScanResultIdColumn); } set { this[this.tableBackSight.TargetScanResultIdColumn] = value; } }
            public bool UsedForCalculation { get { return Field<bool>(this, this.tableBackSight.UsedForCalculationColumn); } set { this[this.tableBackSight.UsedForCalculationColumn] = value; } }
            public string TargetId { get { return Field<string>(this, this.tableBackSight.TargetIdColumn); } set { this[this.tableBackSight.TargetIdColumn] = value; } }
            public string TargetTypeName { get { return Field<string>(this, this.tableBackSight.TargetTypeNameColumn); } set { this[this.tableBackSight.TargetTypeNameColumn] = value; } }
            /// <summary>
            /// TargetFitTypeId is an int copied from a TargetFitTypeRow. An empty cell throws
            /// StrongTypingException rather than returning zero.
            /// </summary>
            public int TargetFitTypeId { get { return Field<int>(this, this.tableBackSight.TargetFitTypeIdColumn); } set { this[this.tableBackSight.TargetFitTypeIdColumn] = value; } }
            public double TargetHeight { get { return Field<double>(this, this.tableBackSight.TargetHeightColumn); } set { this[this.tableBackSight.TargetHeightColumn] = value; } }
            public double TargetOffset { get { return Field<double>(this, this.tableBackSight.TargetOffsetColumn); } set { this[this.tableBackSight.TargetOffsetColumn] = value; } }
            public double TargetDiameter { get { return Field<double>(this, this.tableBackSight.TargetDiameterColumn); } set { this[this.tableBackSight.TargetDiameterColumn] = value; } }
            public double DeltaAz { get { return Field<double>(this, this.tableBackSight.DeltaAzColumn); } set { this[this.tableBackSight.DeltaAzColumn] = value; } }

            /// <summary>
            /// Returns true when the cell holds DBNull. That is the state AddBackSightRow leaves
            /// when its original-coordinate argument is null.
            /// </summary>
            public bool IsOrgCoordinateIdNull() { return this.IsNull(this.tableBackSight.OrgCoordinateIdColumn); }
            /// <summary>
            /// Same test for the measured coordinate, whose cell stays empty when AddBackSightRow
            /// receives a null measured-coordinate row.
            /// </summary>
            public bool IsMeasuredCoordinateIdNull() { return this.IsNull(this.tableBackSight.MeasuredCoordinateIdColumn); }
        }

        public partial class BinaryTypeDataTable : TypedTableBase<BinaryTypeRow> {

            /// <summary>
            /// BinaryType holds only an int key; rows are added through the inherited Rows
            /// collection.
            /// </summary>
            public BinaryTypeDataTable() {
                this.TableName = "BinaryType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn BinaryTypeIdColumn { get; private set; }

            internal void InitVars() {
                this.BinaryTypeIdColumn = base.Columns["BinaryTypeId"];
            }

            private void InitClass() {
                // BinaryTypeId is column 0 and the primary key. AddBlobSliceRow copies it from
                // position 0 of a BinaryTypeRow.
                this.BinaryTypeIdColumn = base.Columns.Add("BinaryTypeId", typeof(int));
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.BinaryTypeIdColumn }, true));
                this.BinaryTypeIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new BinaryTypeRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(BinaryTypeRow);
            }
        }

        public partial class BinaryTypeRow : DataRow {

            private BinaryTypeDataTable tableBinaryType;

            internal BinaryTypeRow(DataRowBuilder rb) : base(rb) {
                this.tableBinaryType = ((BinaryTypeDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public int BinaryTypeId { get { return ((int)(this[this.tableBinaryType.BinaryTypeIdColumn])); } set { this[this.tableBinaryType.BinaryTypeIdColumn] = value; } }
        }

        public partial class BlobSliceDataTable : TypedTableBase<BlobSliceRow> {

            /// <summary>
            /// Builds the three BlobSlice columns with BlobSliceId as the primary key.
            /// </summary>
            public BlobSliceDataTable() {
                this.TableName = "BlobSlice";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// BlobSliceId is the key that RangeData, Picture, FishEyePicture, LwpoData, Tag and
            /// Thumbnail copy from position 0 of a BlobSliceRow in their add methods.
            /// </summary>
            public DataColumn BlobSliceIdColumn { get; private set; }
            public DataColumn BinaryTypeIdColumn { get; private set; }
            public DataColumn PathColumn { get; private set; }

            /// <summary>
            /// Positions: id 0, binary type 1, path 2. A null binary type row leaves BinaryTypeId
            /// empty, and the BinaryTypeId getter then throws StrongTypingException.
            /// </summary>
            public BlobSliceRow AddBlobSliceRow(Guid BlobSliceId, BinaryTypeRow parentBinaryTypeRowByFK_Blob_BinaryType, string Path) {
                BlobSliceRow rowBlobSliceRow = ((BlobSliceRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { BlobSliceId, null, Path };
                if ((parentBinaryTypeRowByFK_Blob_BinaryType != null)) {
                    // parent[0] is the BinaryTypeId of the given row.
                    columnValuesArray[1] = parentBinaryTypeRowByFK_Blob_BinaryType[0];
                }
                rowBlobSliceRow.ItemArray = columnValuesArray;
                // A BlobSliceId already in the table makes Rows.Add throw ConstraintException.
                this.Rows.Add(rowBlobSliceRow);
                return rowBlobSliceRow;
            }

            internal void InitVars() {
                this.BlobSliceIdColumn = base.Columns["BlobSliceId"];
                this.BinaryTypeIdColumn = base.Columns["BinaryTypeId"];
                this.PathColumn = base.Columns["Path"];
            }

            private void InitClass() {
                this.BlobSliceIdColumn = base.Columns.Add("BlobSliceId", typeof(Guid));
                this.BinaryTypeIdColumn = base.Columns.Add("BinaryTypeId", typeof(int));
                this.PathColumn = base.Columns.Add("Path", typeof(string));
                // Primary key on BlobSliceId, which is what the parent lookups of the BlobSliceRow
                // properties on other rows match against.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.BlobSliceIdColumn }, true));
                this.BlobSliceIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new BlobSliceRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(BlobSliceRow);
            }
        }

        public partial class BlobSliceRow : DataRow {

            private BlobSliceDataTable tableBlobSlice;

            internal BlobSliceRow(DataRowBuilder rb) : base(rb) {
                this.tableBlobSlice = ((BlobSliceDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid BlobSliceId { get { return ((Guid)(this[this.tableBlobSlice.BlobSliceIdColumn])); } set { this[this.tableBlobSlice.BlobSliceIdColumn] = value; } }
            public int BinaryTypeId { get { return Field<int>(this, this.tableBlobSlice.BinaryTypeIdColumn); } set { this[this.tableBlobSlice.BinaryTypeIdColumn] = value; } }
            /// <summary>
            /// Path is read through Field, so an empty cell throws StrongTypingException.
            /// </summary>
            public string Path { get { return Field<string>(this, this.tableBlobSlice.PathColumn); } set { this[this.tableBlobSlice.PathColumn] = value; } }
        }

        public partial class CoordinateDataTable : TypedTableBase<CoordinateRow> {

            /// <summary>
            /// Builds the twelve Coordinate columns with CoordinateId as the primary key.
            /// </summary>
            public CoordinateDataTable() {
                this.TableName = "Coordinate";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// CoordinateId, column 0, is what BackSight, PointCoordinate and Result copy from a
            /// CoordinateRow.
            /// </summary>
            public DataColumn CoordinateIdColumn { get; private set; }
            public DataColumn TimestampColumn { get; private set; }
            public DataColumn CoordinateTypeIdColumn { get; private set; }
            public DataColumn EastingColumn { get; private set; }
            public DataColumn NorthingColumn { get; private set; }
            public DataColumn HeightColumn { get; private set; }
            public DataColumn SigmaNorthingColumn { get; private set; }
            public DataColumn SigmaEastingColumn { get; private set; }
            public DataColumn SigmaHeigthColumn { get; private set; }
            public DataColumn SigmaKappaColumn { get; private set; }
            public DataColumn SigmaOmegaColumn { get; private set; }
            public DataColumn SigmaPhiColumn { get; private set; }

            /// <summary>
            /// Positions: id 0, timestamp 1, type 2, then Easting, Northing, Height, then
            /// SigmaNorthing, SigmaEasting, SigmaHeigth, SigmaKappa, SigmaOmega, SigmaPhi. Easting
            /// precedes Northing among the values, but SigmaNorthing precedes SigmaEasting among
            /// the sigmas, so arguments must follow this exact parameter order.
            /// </summary>
            public CoordinateRow AddCoordinateRow(Guid CoordinateId, DateTime Timestamp, CoordinateTypeRow parentCoordinateTypeRowByFK_Coordinate_CoordinateType, double Easting, double Northing, double Height, double SigmaNorthing, double SigmaEasting, double SigmaHeigth, double SigmaKappa, double SigmaOmega, double SigmaPhi) {
                CoordinateRow rowCoordinateRow = ((CoordinateRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { CoordinateId, Timestamp, null, Easting, Northing, Height, SigmaNorthing, SigmaEasting, SigmaHeigth, SigmaKappa, SigmaOmega, SigmaPhi };
                if ((parentCoordinateTypeRowByFK_Coordinate_CoordinateType != null)) {
                    // Position 0 of a CoordinateTypeRow is its CoordinateTypeId. A null type row
                    // leaves position 2 empty.
                    columnValuesArray[2] = parentCoordinateTypeRowByFK_Coordinate_CoordinateType[0];
                }
                rowCoordinateRow.ItemArray = columnValuesArray;
                // A repeated CoordinateId makes Rows.Add throw ConstraintException.
                this.Rows.Add(rowCoordinateRow);
                return rowCoordinateRow;
            }

            internal void InitVars() {
                this.CoordinateIdColumn = base.Columns["CoordinateId"];
                this.TimestampColumn = base.Columns["Timestamp"];
                this.CoordinateTypeIdColumn = base.Columns["CoordinateTypeId"];
                this.EastingColumn = base.Columns["Easting"];
                this.NorthingColumn = base.Columns["Northing"];
                this.HeightColumn = base.Columns["Height"];
                this.SigmaNorthingColumn = base.Columns["SigmaNorthing"];
                this.SigmaEastingColumn = base.Columns["SigmaEasting"];
                this.SigmaHeigthColumn = base.Columns["SigmaHeigth"];
                this.SigmaKappaColumn = base.Columns["SigmaKappa"];
                this.SigmaOmegaColumn = base.Columns["SigmaOmega"];
                this.SigmaPhiColumn = base.Columns["SigmaPhi"];
            }

            /// <summary>
            /// The twelve columns are created in the same order as the AddCoordinateRow array.
            /// Every value column is a double.
            /// </summary>
            private void InitClass() {
                this.CoordinateIdColumn = base.Columns.Add("CoordinateId", typeof(Guid));
                this.TimestampColumn = base.Columns.Add("Timestamp", typeof(DateTime));
                this.CoordinateTypeIdColumn = base.Columns.Add("CoordinateTypeId", typeof(int));
                this.EastingColumn = base.Columns.Add("Easting", typeof(double));
                this.NorthingColumn = base.Columns.Add("Northing", typeof(double));
                this.HeightColumn = base.Columns.Add("Height", typeof(double));
                this.SigmaNorthingColumn = base.Columns.Add("SigmaNorthing", typeof(double));
                this.SigmaEastingColumn = base.Columns.Add("SigmaEasting", typeof(double));
                this.SigmaHeigthColumn = base.Columns.Add("SigmaHeigth", typeof(double));
                this.SigmaKappaColumn = base.Columns.Add("SigmaKappa", typeof(double));
                this.SigmaOmegaColumn = base.Columns.Add("SigmaOmega", typeof(double));
                this.SigmaPhiColumn = base.Columns.Add("SigmaPhi", typeof(double));
                // CoordinateId is the primary key and non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.CoordinateIdColumn }, true));
                this.CoordinateIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new CoordinateRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(CoordinateRow);
            }
        }

        public partial class CoordinateRow : DataRow {

            private CoordinateDataTable tableCoordinate;

            internal CoordinateRow(DataRowBuilder rb) : base(rb) {
                this.tableCoordinate = ((CoordinateDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the key column.
            /// </summary>
            public Guid CoordinateId { get { return ((Guid)(this[this.tableCoordinate.CoordinateIdColumn])); } set { this[this.tableCoordinate.CoordinateIdColumn] = value; } }
            public DateTime Timestamp { get { return Field<DateTime>(this, this.tableCoordinate.TimestampColumn); } set { this[this.tableCoordinate.TimestampColumn] = value; } }
            public int CoordinateTypeId { get { return Field<int>(this, this.tableCoordinate.CoordinateTypeIdColumn); } set { this[this.tableCoordinate.CoordinateTypeIdColumn] = value; } }
            /// <summary>
            /// The coordinate values are doubles read through Field; an empty cell throws
            /// StrongTypingException instead of yielding NaN or zero.
            /// </summary>
            public double Easting { get { return Field<double>(this, this.tableCoordinate.EastingColumn); } set { this[this.tableCoordinate.EastingColumn] = value; } }
            public double Northing { get { return Field<double>(this, this.tableCoordinate.NorthingColumn); } set { this[this.tableCoordinate.NorthingColumn] = value; } }
            public double Height { get { return Field<double>(this, this.tableCoordinate.HeightColumn); } set { this[this.tableCoordinate.HeightColumn] = value; } }
            public double SigmaNorthing { get { return Field<double>(this, this.tableCoordinate.SigmaNorthingColumn); } set { this[this.tableCoordinate.SigmaNorthingColumn] = value; } }
            public double SigmaEasting { get { return Field<double>(this, this.tableCoordinate.SigmaEastingColumn); } set { this[this.tableCoordinate.SigmaEastingColumn] = value; } }
            public double SigmaHeigth { get { return Field<double>(this, this.tableCoordinate.SigmaHeigthColumn); } set { this[this.tableCoordinate.SigmaHeigthColumn] = value; } }
            public double SigmaKappa { get { return Field<double>(this, this.tableCoordinate.SigmaKappaColumn); } set { this[this.tableCoordinate.SigmaKappaColumn] = value; } }
            public double SigmaOmega { get { return Field<double>(this, this.tableCoordinate.SigmaOmegaColumn); } set { this[this.tableCoordinate.SigmaOmegaColumn] = value; } }
            public double SigmaPhi { get { return Field<double>(this, this.tableCoordinate.SigmaPhiColumn); } set { this[this.tableCoordinate.SigmaPhiColumn] = value; } }
        }

        public partial class CoordinateTypeDataTable : TypedTableBase<CoordinateTypeRow> {

            /// <summary>
            /// CoordinateType holds only an int key; rows are added through the inherited Rows
            /// collection.
            /// </summary>
            public CoordinateTypeDataTable() {
                this.TableName = "CoordinateType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn CoordinateTypeIdColumn { get; private set; }

            internal void InitVars() {
                this.CoordinateTypeIdColumn = base.Columns["CoordinateTypeId"];
            }

            private void InitClass() {
                // Key column at position 0, which AddCoordinateRow reads from a CoordinateTypeRow.
                this.CoordinateTypeIdColumn = base.Columns.Add("CoordinateTypeId", typeof(int));
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.CoordinateTypeIdColumn }, true));
                this.CoordinateTypeIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new CoordinateTypeRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(CoordinateTypeRow);
            }
        }

        public partial class CoordinateTypeRow : DataRow {

            private CoordinateTypeDataTable tableCoordinateType;

            internal CoordinateTypeRow(DataRowBuilder rb) : base(rb) {
                this.tableCoordinateType = ((CoordinateTypeDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public int CoordinateTypeId { get { return ((int)(this[this.tableCoordinateType.CoordinateTypeIdColumn])); } set { this[this.tableCoordinateType.CoordinateTypeIdColumn] = value; } }
        }

        public partial class ExtCameraParamsDataTable : TypedTableBase<ExtCameraParamsRow> {

            /// <summary>
            /// Builds the eleven camera-parameter columns. No key or unique constraint is declared.
            /// </summary>
            public ExtCameraParamsDataTable() {
                this.TableName = "ExtCameraParams";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ProjectId comes from a ProjectRow. P0 to P3 are columns of type double[].
            /// </summary>
            public DataColumn ProjectIdColumn { get; private set; }
            public DataColumn SerialNumberColumn { get; private set; }
            public DataColumn TimestampColumn { get; private set; }
            public DataColumn ModelNameColumn { get; private set; }
            public DataColumn WidthColumn { get; private set; }
            public DataColumn HeightColumn { get; private set; }
            public DataColumn P0Column { get; private set; }
            public DataColumn P1Column { get; private set; }
            public DataColumn P2Column { get; private set; }
            public DataColumn P3Column { get; private set; }
            public DataColumn UserNameColumn { get; private set; }

            /// <summary>
            /// Only the project comes from a parent row, at position 0. The four arrays go into
            /// positions 6 to 9 as objects. Two calls with the same project and serial number give
            /// two rows, since no uniqueness is declared.
            /// </summary>
            public ExtCameraParamsRow AddExtCameraParamsRow(ProjectRow parentProjectRowByProject_ExtCameraParams, string SerialNumber, DateTime Timestamp, string ModelName, int Width, int Height, double[] P0, double[] P1, double[] P2, double[] P3, string UserName) {
                ExtCameraParamsRow rowExtCameraParamsRow = ((ExtCameraParamsRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { null, SerialNumber, Timestamp, ModelName, Width, Height, P0, P1, P2, P3, UserName };
                if ((parentProjectRowByProject_ExtCameraParams != null)) {
                    // Position 0 of a ProjectRow is its ProjectId.
                    columnValuesArray[0] = parentProjectRowByProject_ExtCameraParams[0];
                }
                rowExtCameraParamsRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowExtCameraParamsRow);
                return rowExtCameraParamsRow;
            }

            internal void InitVars() {
                this.ProjectIdColumn = base.Columns["ProjectId"];
                this.SerialNumberColumn = base.Columns["SerialNumber"];
                this.TimestampColumn = base.Columns["Timestamp"];
                this.ModelNameColumn = base.Columns["ModelName"];
                this.WidthColumn = base.Columns["Width"];
                this.HeightColumn = base.Columns["Height"];
                this.P0Column = base.Columns["P0"];
                this.P1Column = base.Columns["P1"];
                this.P2Column = base.Columns["P2"];
                this.P3Column = base.Columns["P3"];
                this.UserNameColumn = base.Columns["UserName"];
            }

            private void InitClass() {
                this.ProjectIdColumn = base.Columns.Add("ProjectId", typeof(Guid));
                this.SerialNumberColumn = base.Columns.Add("SerialNumber", typeof(string));
                this.TimestampColumn = base.Columns.Add("Timestamp", typeof(DateTime));
                this.ModelNameColumn = base.Columns.Add("ModelName", typeof(string));
                this.WidthColumn = base.Columns.Add("Width", typeof(int));
                this.HeightColumn = base.Columns.Add("Height", typeof(int));
                // A DataColumn can hold any type. These four columns use double[], so each cell
                // holds one array object, and the getters return it by a reference cast.
                this.P0Column = base.Columns.Add("P0", typeof(double[]));
                this.P1Column = base.Columns.Add("P1", typeof(double[]));
                this.P2Column = base.Columns.Add("P2", typeof(double[]));
                this.P3Column = base.Columns.Add("P3", typeof(double[]));
                this.UserNameColumn = base.Columns.Add("UserName", typeof(string));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ExtCameraParamsRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ExtCameraParamsRow);
            }
        }

        public partial class ExtCameraParamsRow : DataRow {

            private ExtCameraParamsDataTable tableExtCameraParams;

            internal ExtCameraParamsRow(DataRowBuilder rb) : base(rb) {
                this.tableExtCameraParams = ((ExtCameraParamsDataTable)(this.Table));
            }

            /// <summary>
            /// Read through Field, so a row added with a null project throws StrongTypingException
            /// here.
            /// </summary>
            public Guid ProjectId { get { return Field<Guid>(this, this.tableExtCameraParams.ProjectIdColumn); } set { this[this.tableExtCameraParams.ProjectIdColumn] = value; } }
            /// <summary>
            /// Unlike Field, this getter maps an empty cell to null. SerialNumber, ModelName and
            /// UserName can therefore be read without a prior null test.
            /// </summary>
            public string SerialNumber { get { return this.IsNull(this.tableExtCameraParams.SerialNumberColumn) ? null : ((string)(this[this.tableExtCameraParams.SerialNumberColumn])); } set { this[this.tableExtCameraParams.SerialNumberColumn] = value; } }
            public DateTime Timestamp { get { return Field<DateTime>(this, this.tableExtCameraParams.TimestampColumn); } set { this[this.tableExtCameraParams.TimestampColumn] = value; } }
            public string ModelName { get { return this.IsNull(this.tableExtCameraParams.ModelNameColumn) ? null : ((string)(this[this.tableExtCameraParams.ModelNameColumn])); } set { this[this.tableExtCameraParams.ModelNameColumn] = value; } }
            public int Width { get { return Field<int>(this, this.tableExtCameraParams.WidthColumn); } set { this[this.tableExtCameraParams.WidthColumn] = value; } }
            public int Height { get { return Field<int>(this, this.tableExtCameraParams.HeightColumn); } set { this[this.tableExtCameraParams.HeightColumn] = value; } }
            /// <summary>
            /// P0 to P3 go through Field, so an empty array cell throws StrongTypingException
            /// instead of returning null.
            /// </summary>
            public double[] P0 { get { return Field<double[]>(this, this.tableExtCameraParams.P0Column); } set { this[this.tableExtCameraParams.P0Column] = value; } }
            public double[] P1 { get { return Field<double[]>(this, this.tableExtCameraParams.P1Column); } set { this[this.tableExtCameraParams.P1Column] = value; } }
            public double[] P2 { get { return Field<double[]>(this, this.tableExtCameraParams.P2Column); } set { this[this.tableExtCameraParams.P2Column] = value; } }
            public double[] P3 { get { return Field<double[]>(this, this.tableExtCameraParams.P3Column); } set { this[this.tableExtCameraParams.P3Column] = value; } }
            public string UserName { get { return this.IsNull(this.tableExtCameraParams.UserNameColumn) ? null : ((string)(this[this.tableExtCameraParams.UserNameColumn])); } set { this[this.tableExtCameraParams.UserNameColumn] = value; } }
        }

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class PointDataTable : TypedTableBase<PointRow> {

            // Raised by OnRowDeleted / OnRowDeleting in DataSetScanning.TraverseSetupAndPoint.Designer.cs.
            public event PointRowChangeEventHandler PointRowDeleted;
            public event PointRowChangeEventHandler PointRowDeleting;
            /// <summary>
            /// Builds the eight Point columns with PointId as the primary key.
            /// </summary>
            public PointDataTable() {
                this.TableName = "Point";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// PointId, column 0, is copied from a PointRow by AddPointCoordinateRow and by
            /// AddSetupRow into its StationPoint column.
            /// </summary>
            public DataColumn PointIdColumn { get; private set; }
            public DataColumn TimestampColumn { get; private set; }
            public DataColumn IsControlPointColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn ProjectIdColumn { get; private set; }
            public DataColumn IsDeletedColumn { get; private set; }
            public DataColumn VersionColumn { get; private set; }
            public DataColumn UnadjustedVersionColumn { get; private set; }

            /// <summary>
            /// Positions: id 0, timestamp 1, control-point flag 2, name 3, project 4, deleted flag
            /// 5, version 6, unadjusted version 7. Only the project comes from a parent row.
            /// IsDeleted is a stored flag like any other value and does not remove the row.
            /// </summary>
            public PointRow AddPointRow(Guid PointId, DateTime Timestamp, bool IsControlPoint, string Name, ProjectRow parentProjectRowByFK_Point_Project, bool IsDeleted, int Version, int UnadjustedVersion) {
                PointRow rowPointRow = ((PointRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { PointId, Timestamp, IsControlPoint, Name, null, IsDeleted, Version, UnadjustedVersion };
                if ((parentProjectRowByFK_Point_Project != null)) {
                    // Position 0 of a ProjectRow is its ProjectId.
                    columnValuesArray[4] = parentProjectRowByFK_Point_Project[0];
                }
                rowPointRow.ItemArray = columnValuesArray;
                // A PointId already in the table makes Rows.Add throw ConstraintException.
                this.Rows.Add(rowPointRow);
                return rowPointRow;
            }

            internal void InitVars() {
                this.PointIdColumn = base.Columns["PointId"];
                this.TimestampColumn = base.Columns["Timestamp"];
                this.IsControlPointColumn = base.Columns["IsControlPoint"];
                this.NameColumn = base.Columns["Name"];
                this.ProjectIdColumn = base.Columns["ProjectId"];
                this.IsDeletedColumn = base.Columns["IsDeleted"];
                this.VersionColumn = base.Columns["Version"];
                this.UnadjustedVersionColumn = base.Columns["UnadjustedVersion"];
            }

            private void InitClass() {
                this.PointIdColumn = base.Columns.Add("PointId", typeof(Guid));
                this.TimestampColumn = base.Columns.Add("Timestamp", typeof(DateTime));
                this.IsControlPointColumn = base.Columns.Add("IsControlPoint", typeof(bool));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.ProjectIdColumn = base.Columns.Add("ProjectId", typeof(Guid));
                this.IsDeletedColumn = base.Columns.Add("IsDeleted", typeof(bool));
                this.VersionColumn = base.Columns.Add("Version", typeof(int));
                this.UnadjustedVersionColumn = base.Columns.Add("UnadjustedVersion", typeof(int));
                // Primary key on PointId, non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.PointIdColumn }, true));
                this.PointIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new PointRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(PointRow);
            }
        }

        public partial class PointRow : DataRow {

            private PointDataTable tablePoint;

            internal PointRow(DataRowBuilder rb) : base(rb) {
                this.tablePoint = ((PointDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid PointId { get { return ((Guid)(this[this.tablePoint.PointIdColumn])); } set { this[this.tablePoint.PointIdColumn] = value; } }
            public DateTime Timestamp { get { return Field<DateTime>(this, this.tablePoint.TimestampColumn); } set { this[this.tablePoint.TimestampColumn] = value; } }
            public bool IsControlPoint { get { return Field<bool>(this, this.tablePoint.IsControlPointColumn); } set { this[this.tablePoint.IsControlPointColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tablePoint.NameColumn); } set { this[this.tablePoint.NameColumn] = value; } }
            public Guid ProjectId { get { return Field<Guid>(this, this.tablePoint.ProjectIdColumn); } set { this[this.tablePoint.ProjectIdColumn] = value; } }
            /// <summary>
            /// IsDeleted is an ordinary column. Setting it changes only the flag, not the row's
            /// RowState, so the row stays visible to anything iterating Rows.
            /// </summary>
            public bool IsDeleted { get { return Field<bool>(this, this.tablePoint.IsDeletedColumn); } set { this[this.tablePoint.IsDeletedColumn] = value; } }
            /// <summary>
            /// Version and UnadjustedVersion are plain ints. No relation between them is enforced
            /// here.
            /// </summary>
            public int Version { get { return Field<int>(this, this.tablePoint.VersionColumn); } set { this[this.tablePoint.VersionColumn] = value; } }
            public int UnadjustedVersion { get { return Field<int>(this, this.tablePoint.UnadjustedVersionColumn); } set { this[this.tablePoint.UnadjustedVersionColumn] = value; } }
        }

        /// <summary>
        /// Handler signature for PointRowDeleted and PointRowDeleting: the sender plus a
        /// PointRowChangeEvent carrying the row and the action.
        /// </summary>
        public delegate void PointRowChangeEventHandler(object sender, PointRowChangeEvent e);

        /// <summary>
        /// Event data fixed at construction. Row and Action have private setters, so handlers can
        /// read them but cannot replace them.
        /// </summary>
        public class PointRowChangeEvent : EventArgs {

            /// <summary>
            /// Stores the row and the action as given. A null row is accepted without a check.
            /// </summary>
            public PointRowChangeEvent(PointRow row, DataRowAction action) {
                this.Row = row;
                this.Action = action;
            }

            public PointRow Row { get; private set; }

            /// <summary>
            /// The DataRowAction reported with the change, for example Delete for the delete
            /// events.
            /// </summary>
            public DataRowAction Action { get; private set; }
        }

        public partial class PointCoordinateDataTable : TypedTableBase<PointCoordinateRow> {

            /// <summary>
            /// Builds the three PointCoordinate columns. No key or unique constraint is declared.
            /// </summary>
            public PointCoordinateDataTable() {
                this.TableName = "PointCoordinate";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// With no key, a point can have any number of coordinate rows, one per Version or even
            /// several with the same Version.
            /// </summary>
            public DataColumn PointIdColumn { get; private set; }
            public DataColumn VersionColumn { get; private set; }
            public DataColumn CoordinateIdColumn { get; private set; }

            /// <summary>
            /// A point row with PointId P, version 3 and a coordinate row with CoordinateId C give
            /// the array [P, 3, C]. A null point or coordinate row leaves that id empty, and the
            /// matching getter then throws StrongTypingException.
            /// </summary>
            public PointCoordinateRow AddPointCoordinateRow(PointRow parentPointRowByFK_PointCoordinate_Point, int Version, CoordinateRow parentCoordinateRowByFK_PointCoordinate_Coordinate) {
                PointCoordinateRow rowPointCoordinateRow = ((PointCoordinateRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { null, Version, null };
                if ((parentPointRowByFK_PointCoordinate_Point != null)) {
                    // Position 0 of a PointRow is its PointId.
                    columnValuesArray[0] = parentPointRowByFK_PointCoordinate_Point[0];
                }
                if ((parentCoordinateRowByFK_PointCoordinate_Coordinate != null)) {
                    // Position 0 of a CoordinateRow is its CoordinateId, stored at position 2.
                    columnValuesArray[2] = parentCoordinateRowByFK_PointCoordinate_Coordinate[0];
                }
                rowPointCoordinateRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowPointCoordinateRow);
                return rowPointCoordinateRow;
            }

            internal void InitVars() {
                this.PointIdColumn = base.Columns["PointId"];
                this.VersionColumn = base.Columns["Version"];
                this.CoordinateIdColumn = base.Columns["CoordinateId"];
            }

            /// <summary>
            /// Column order PointId, Version, CoordinateId matches the array in
            /// AddPointCoordinateRow.
            /// </summary>
            private void InitClass() {
                this.PointIdColumn = base.Columns.Add("PointId", typeof(Guid));
                this.VersionColumn = base.Columns.Add("Version", typeof(int));
                this.CoordinateIdColumn = base.Columns.Add("CoordinateId", typeof(Guid));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new PointCoordinateRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(PointCoordinateRow);
            }
        }

        public partial class PointCoordinateRow : DataRow {

            private PointCoordinateDataTable tablePointCoordinate;

            internal PointCoordinateRow(DataRowBuilder rb) : base(rb) {
                this.tablePointCoordinate = ((PointCoordinateDataTable)(this.Table));
            }

            /// <summary>
            /// Read through Field; empty only when the row was added with a null point row.
            /// </summary>
            public Guid PointId { get { return Field<Guid>(this, this.tablePointCoordinate.PointIdColumn); } set { this[this.tablePointCoordinate.PointIdColumn] = value; } }
            public int Version { get { return Field<int>(this, this.tablePointCoordinate.VersionColumn); } set { this[this.tablePointCoordinate.VersionColumn] = value; } }
            public Guid CoordinateId { get { return Field<Guid>(this, this.tablePointCoordinate.CoordinateIdColumn); } set { this[this.tablePointCoordinate.CoordinateIdColumn] = value; } }
        }

        public partial class ProjectDataTable : TypedTableBase<ProjectRow> {

            /// <summary>
            /// Builds the nine Project columns with ProjectId as the primary key.
            /// </summary>
            public ProjectDataTable() {
                this.TableName = "Project";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ProjectId, column 0, is the key that ExtCameraParams, Point, Setup, Traverse, Tag
            /// and Thumbnail copy from a ProjectRow.
            /// </summary>
            public DataColumn ProjectIdColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn CreatorColumn { get; private set; }
            public DataColumn DescriptionColumn { get; private set; }
            public DataColumn TimestampColumn { get; private set; }
            public DataColumn ScannerTypeColumn { get; private set; }
            public DataColumn ModificationIndexColumn { get; private set; }
            public DataColumn StationIdTemplateColumn { get; private set; }
            public DataColumn ThumbnailIdColumn { get; private set; }

            /// <summary>
            /// Indexes the Rows collection in its current order and casts to ProjectRow. An index
            /// outside 0 to Count-1 throws IndexOutOfRangeException. A row deleted after the last
            /// AcceptChanges stays in Rows with RowState Deleted, so it is returned here, and its
            /// typed getters then throw.
            /// </summary>
            public ProjectRow this[int index] { get { return ((ProjectRow)(this.Rows[index])); } }

            /// <summary>
            /// Counts every entry of Rows, including rows in Deleted state, so Count and the
            /// indexer agree on the range.
            /// </summary>
            public int Count { get { return this.Rows.Count; } }

            /// <summary>
            /// No parent rows; every value is stored by position. ModificationIndex is a uint,
            /// matching the column's uint type, so the boxed value can later be unboxed by
            /// Field&lt;uint&gt;.
            /// </summary>
            public ProjectRow AddProjectRow(Guid ProjectId, string Name, string Creator, string Description, DateTime Timestamp, int ScannerType, uint ModificationIndex, string StationIdTemplate, Guid ThumbnailId) {
                ProjectRow rowProjectRow = ((ProjectRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { ProjectId, Name, Creator, Description, Timestamp, ScannerType, ModificationIndex, StationIdTemplate, ThumbnailId };
                rowProjectRow.ItemArray = columnValuesArray;
                // A ProjectId already present makes Rows.Add throw ConstraintException.
                this.Rows.Add(rowProjectRow);
                return rowProjectRow;
            }

            internal void InitVars() {
                this.ProjectIdColumn = base.Columns["ProjectId"];
                this.NameColumn = base.Columns["Name"];
                this.CreatorColumn = base.Columns["Creator"];
                this.DescriptionColumn = base.Columns["Description"];
                this.TimestampColumn = base.Columns["Timestamp"];
                this.ScannerTypeColumn = base.Columns["ScannerType"];
                this.ModificationIndexColumn = base.Columns["ModificationIndex"];
                this.StationIdTemplateColumn = base.Columns["StationIdTemplate"];
                this.ThumbnailIdColumn = base.Columns["ThumbnailId"];
            }

            private void InitClass() {
                this.ProjectIdColumn = base.Columns.Add("ProjectId", typeof(Guid));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.CreatorColumn = base.Columns.Add("Creator", typeof(string));
                this.DescriptionColumn = base.Columns.Add("Description", typeof(string));
                this.TimestampColumn = base.Columns.Add("Timestamp", typeof(DateTime));
                this.ScannerTypeColumn = base.Columns.Add("ScannerType", typeof(int));
                // ModificationIndex is typeof(uint), so it must be read as uint and written with a
                // uint value.
                this.ModificationIndexColumn = base.Columns.Add("ModificationIndex", typeof(uint));
                this.StationIdTemplateColumn = base.Columns.Add("StationIdTemplate", typeof(string));
                this.ThumbnailIdColumn = base.Columns.Add("ThumbnailId", typeof(Guid));
                // Primary key on ProjectId, non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.ProjectIdColumn }, true));
                this.ProjectIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ProjectRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ProjectRow);
            }
        }

        public partial class ProjectRow : DataRow {

            private ProjectDataTable tableProject;

            internal ProjectRow(DataRowBuilder rb) : base(rb) {
                this.tableProject = ((ProjectDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid ProjectId { get { return ((Guid)(this[this.tableProject.ProjectIdColumn])); } set { this[this.tableProject.ProjectIdColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tableProject.NameColumn); } set { this[this.tableProject.NameColumn] = value; } }
            public string Creator { get { return Field<string>(this, this.tableProject.CreatorColumn); } set { this[this.tableProject.CreatorColumn] = value; } }
            public string Description { get { return Field<string>(this, this.tableProject.DescriptionColumn); } set { this[this.tableProject.DescriptionColumn] = value; } }
            public DateTime Timestamp { get { return Field<DateTime>(this, this.tableProject.TimestampColumn); } set { this[this.tableProject.TimestampColumn] = value; } }
            public int ScannerType { get { return Field<int>(this, this.tableProject.ScannerTypeColumn); } set { this[this.tableProject.ScannerTypeColumn] = value; } }
            /// <summary>
            /// Unboxed as uint through Field; an empty cell throws StrongTypingException.
            /// </summary>
            public uint ModificationIndex { get { return Field<uint>(this, this.tableProject.ModificationIndexColumn); } set { this[this.tableProject.ModificationIndexColumn] = value; } }
            public string StationIdTemplate { get { return Field<string>(this, this.tableProject.StationIdTemplateColumn); } set { this[this.tableProject.StationIdTemplateColumn] = value; } }
            /// <summary>
            /// ThumbnailId goes through Field, so test IsThumbnailIdNull first when a project may
            /// have no thumbnail.
            /// </summary>
            public Guid ThumbnailId { get { return Field<Guid>(this, this.tableProject.ThumbnailIdColumn); } set { this[this.tableProject.ThumbnailIdColumn] = value; } }

            /// <summary>
            /// True when ThumbnailId holds DBNull.
            /// </summary>
            public bool IsThumbnailIdNull() { return this.IsNull(this.tableProject.ThumbnailIdColumn); }
        }

        public partial class RangeDataDataTable : TypedTableBase<RangeDataRow> {

            /// <summary>
            /// Builds the five RangeData columns. No key or unique constraint is declared.
            /// </summary>
            public RangeDataDataTable() {
                this.TableName = "RangeData";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ResultId and BlobSliceId are filled from parent rows. DataIndex, Session and Pass
            /// are stored as given.
            /// </summary>
            public DataColumn ResultIdColumn { get; private set; }
            public DataColumn DataIndexColumn { get; private set; }
            public DataColumn BlobSliceIdColumn { get; private set; }
            public DataColumn SessionColumn { get; private set; }
            public DataColumn PassColumn { get; private set; }

            /// <summary>
            /// Positions: result 0, DataIndex 1, blob slice 2, Session 3, Pass 4. Pass is a short,
            /// so the boxed value matches the column. A null blob slice row leaves BlobSliceId
            /// empty, which IsBlobSliceIdNull reports and which makes BlobSliceRow return null.
            /// </summary>
            public RangeDataRow AddRangeDataRow(ResultRow parentResultRowByFK_RangeData_Result, int DataIndex, BlobSliceRow parentBlobSliceRowByFK_RangeData_Blob, int Session, short Pass) {
                RangeDataRow rowRangeDataRow = ((RangeDataRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { null, DataIndex, null, Session, Pass };
                if ((parentResultRowByFK_RangeData_Result != null)) {
                    // Position 0 of a ResultRow is its ResultId.
                    columnValuesArray[0] = parentResultRowByFK_RangeData_Result[0];
                }
                if ((parentBlobSliceRowByFK_RangeData_Blob != null)) {
                    // Position 0 of a BlobSliceRow is its BlobSliceId.
                    columnValuesArray[2] = parentBlobSliceRowByFK_RangeData_Blob[0];
                }
                rowRangeDataRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowRangeDataRow);
                return rowRangeDataRow;
            }

            internal void InitVars() {
                this.ResultIdColumn = base.Columns["ResultId"];
                this.DataIndexColumn = base.Columns["DataIndex"];
                this.BlobSliceIdColumn = base.Columns["BlobSliceId"];
                this.SessionColumn = base.Columns["Session"];
                this.PassColumn = base.Columns["Pass"];
            }

            private void InitClass() {
                this.ResultIdColumn = base.Columns.Add("ResultId", typeof(Guid));
                this.DataIndexColumn = base.Columns.Add("DataIndex", typeof(int));
                this.BlobSliceIdColumn = base.Columns.Add("BlobSliceId", typeof(Guid));
                this.SessionColumn = base.Columns.Add("Session", typeof(int));
                // Pass is typeof(short), so Field<short> in the getter matches it exactly.
                this.PassColumn = base.Columns.Add("Pass", typeof(short));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new RangeDataRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(RangeDataRow);
            }
        }

        public partial class RangeDataRow : DataRow {

            private RangeDataDataTable tableRangeData;

            internal RangeDataRow(DataRowBuilder rb) : base(rb) {
                this.tableRangeData = ((RangeDataDataTable)(this.Table));
            }

            /// <summary>
            /// Read through Field; empty only when the row was added with a null result row.
            /// </summary>
            public Guid ResultId { get { return Field<Guid>(this, this.tableRangeData.ResultIdColumn); } set { this[this.tableRangeData.ResultIdColumn] = value; } }
            public int DataIndex { get { return Field<int>(this, this.tableRangeData.DataIndexColumn); } set { this[this.tableRangeData.DataIndexColumn] = value; } }
            public Guid BlobSliceId { get { return Field<Guid>(this, this.tableRangeData.BlobSliceIdColumn); } set { this[this.tableRangeData.BlobSliceIdColumn] = value; } }
            public int Session { get { return Field<int>(this, this.tableRangeData.SessionColumn); } set { this[this.tableRangeData.SessionColumn] = value; } }
            public short Pass { get { return Field<short>(this, this.tableRangeData.PassColumn); } set { this[this.tableRangeData.PassColumn] = value; } }

            /// <summary>
            /// True when no blob slice was attached. Test this before reading BlobSliceId, whose
            /// getter would throw.
            /// </summary>
            public bool IsBlobSliceIdNull() { return this.IsNull(this.tableRangeData.BlobSliceIdColumn); }

            /// <summary>
            /// Follows the parent relation named FK_RangeData_Blob to the BlobSlice row with the
            /// same BlobSliceId. When the cell is empty or no blob slice has that id, GetParentRow
            /// returns null.
            /// </summary>
            public BlobSliceRow BlobSliceRow {
                get { return ((BlobSliceRow)(this.GetParentRow(this.Table.ParentRelations["FK_RangeData_Blob"]))); }
            }
        }

        public partial class ResultStateDataTable : TypedTableBase<ResultStateRow> {

            /// <summary>
            /// ResultState holds only an int key; rows are added through the inherited Rows
            /// collection.
            /// </summary>
            public ResultStateDataTable() {
                this.TableName = "ResultState";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn ResultStateIdColumn { get; private set; }

            internal void InitVars() {
                this.ResultStateIdColumn = base.Columns["ResultStateId"];
            }

            private void InitClass() {
                // Key column at position 0, which AddResultRow reads from a ResultStateRow.
                this.ResultStateIdColumn = base.Columns.Add("ResultStateId", typeof(int));
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.ResultStateIdColumn }, true));
                this.ResultStateIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ResultStateRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ResultStateRow);
            }
        }

        public partial class ResultStateRow : DataRow {

            private ResultStateDataTable tableResultState;

            internal ResultStateRow(DataRowBuilder rb) : base(rb) {
                this.tableResultState = ((ResultStateDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public int ResultStateId { get { return ((int)(this[this.tableResultState.ResultStateIdColumn])); } set { this[this.tableResultState.ResultStateIdColumn] = value; } }
        }

        public partial class ScanModeTypeDataTable : TypedTableBase<ScanModeTypeRow> {

            /// <summary>
            /// ScanModeType holds only an int key with the same single-column layout.
            /// </summary>
            public ScanModeTypeDataTable() {
                this.TableName = "ScanModeType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn ScanModeTypeIdColumn { get; private set; }

            internal void InitVars() {
                this.ScanModeTypeIdColumn = base.Columns["ScanModeTypeId"];
            }

            private void InitClass() {
                // Primary key on the only column, so each ScanModeTypeId appears at most once.
                this.ScanModeTypeIdColumn = base.Columns.Add("ScanModeTypeId", typeof(int));
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.ScanModeTypeIdColumn }, true));
                this.ScanModeTypeIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ScanModeTypeRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ScanModeTypeRow);
            }
        }

        public partial class ScanModeTypeRow : DataRow {

            private ScanModeTypeDataTable tableScanModeType;

            internal ScanModeTypeRow(DataRowBuilder rb) : base(rb) {
                this.tableScanModeType = ((ScanModeTypeDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public int ScanModeTypeId { get { return ((int)(this[this.tableScanModeType.ScanModeTypeIdColumn])); } set { this[this.tableScanModeType.ScanModeTypeIdColumn] = value; } }
        }

        public partial class SetupTypeDataTable : TypedTableBase<SetupTypeRow> {

            /// <summary>
            /// SetupType holds only an int key; AddSetupRow copies it from position 0.
            /// </summary>
            public SetupTypeDataTable() {
                this.TableName = "SetupType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn SetupTypeIdColumn { get; private set; }

            internal void InitVars() {
                this.SetupTypeIdColumn = base.Columns["SetupTypeId"];
            }

            private void InitClass() {
                // Primary key on SetupTypeId, non-null.
                this.SetupTypeIdColumn = base.Columns.Add("SetupTypeId", typeof(int));
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.SetupTypeIdColumn }, true));
                this.SetupTypeIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new SetupTypeRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(SetupTypeRow);
            }
        }

        public partial class SetupTypeRow : DataRow {

            private SetupTypeDataTable tableSetupType;

            internal SetupTypeRow(DataRowBuilder rb) : base(rb) {
                this.tableSetupType = ((SetupTypeDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public int SetupTypeId { get { return ((int)(this[this.tableSetupType.SetupTypeIdColumn])); } set { this[this.tableSetupType.SetupTypeIdColumn] = value; } }
        }

        public partial class TargetFitTypeDataTable : TypedTableBase<TargetFitTypeRow> {

            /// <summary>
            /// TargetFitType holds only an int key; BackSight rows copy it from position 0.
            /// </summary>
            public TargetFitTypeDataTable() {
                this.TableName = "TargetFitType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn TargetFitTypeIdColumn { get; private set; }

            internal void InitVars() {
                this.TargetFitTypeIdColumn = base.Columns["TargetFitTypeId"];
            }

            private void InitClass() {
                // Primary key on TargetFitTypeId, non-null.
                this.TargetFitTypeIdColumn = base.Columns.Add("TargetFitTypeId", typeof(int));
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.TargetFitTypeIdColumn }, true));
                this.TargetFitTypeIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new TargetFitTypeRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(TargetFitTypeRow);
            }
        }

        public partial class TargetFitTypeRow : DataRow {

            private TargetFitTypeDataTable tableTargetFitType;

            internal TargetFitTypeRow(DataRowBuilder rb) : base(rb) {
                this.tableTargetFitType = ((TargetFitTypeDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public int TargetFitTypeId { get { return ((int)(this[this.tableTargetFitType.TargetFitTypeIdColumn])); } set { this[this.tableTargetFitType.TargetFitTypeIdColumn] = value; } }
        }

        public partial class TargetTypeDataTable : TypedTableBase<TargetTypeRow> {

            /// <summary>
            /// TargetType has a single TargetFitTypeId column and declares no key or unique
            /// constraint, so the same id may appear in several rows.
            /// </summary>
            public TargetTypeDataTable() {
                this.TableName = "TargetType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            public DataColumn TargetFitTypeIdColumn { get; private set; }

            internal void InitVars() {
                this.TargetFitTypeIdColumn = base.Columns["TargetFitTypeId"];
            }

            private void InitClass() {
                // The column keeps the default AllowDBNull true, so a row may leave it empty.
                this.TargetFitTypeIdColumn = base.Columns.Add("TargetFitTypeId", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new TargetTypeRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(TargetTypeRow);
            }
        }

        public partial class TargetTypeRow : DataRow {

            private TargetTypeDataTable tableTargetType;

            internal TargetTypeRow(DataRowBuilder rb) : base(rb) {
                this.tableTargetType = ((TargetTypeDataTable)(this.Table));
            }

            /// <summary>
            /// Read through Field, so an empty cell throws StrongTypingException.
            /// </summary>
            public int TargetFitTypeId { get { return Field<int>(this, this.tableTargetType.TargetFitTypeIdColumn); } set { this[this.tableTargetType.TargetFitTypeIdColumn] = value; } }
        }

        public partial class PictureDataTable : TypedTableBase<PictureRow> {

            /// <summary>
            /// Builds the twenty-six Picture columns. No key or unique constraint is declared.
            /// </summary>
            public PictureDataTable() {
                this.TableName = "Picture";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ResultId and BlobSliceId are filled from parent rows. The rest are stored in
            /// argument order.
            /// </summary>
            public DataColumn ResultIdColumn { get; private set; }
            public DataColumn PictureIndexColumn { get; private set; }
            public DataColumn TimestampColumn { get; private set; }
            public DataColumn CenterAzColumn { get; private set; }
            public DataColumn CenterElColumn { get; private set; }
            public DataColumn ExposureTimeColumn { get; private set; }
            public DataColumn BlobSliceIdColumn { get; private set; }
            public DataColumn ImageWidthColumn { get; private set; }
            public DataColumn ImageHeightColumn { get; private set; }
            public DataColumn CaptureFaceColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn IsCompressedColumn { get; private set; }
            public DataColumn LocationEastingColumn { get; private set; }
            public DataColumn LocationNorthingColumn { get; private set; }
            public DataColumn LocationHeightColumn { get; private set; }
            public DataColumn RotatonOmegaColumn { get; private set; }
            public DataColumn RotationPhiColumn { get; private set; }
            public DataColumn RotationKappaColumn { get; private set; }
            public DataColumn CameraPrincipalPointXColumn { get; private set; }
            public DataColumn CameraPrincipalPointYColumn { get; private set; }
            public DataColumn CameraFocalLengthColumn { get; private set; }
            public DataColumn CameraPixelSizeColumn { get; private set; }
            public DataColumn GainRedColumn { get; private set; }
            public DataColumn GainGreenColumn { get; private set; }
            public DataColumn GainBlueColumn { get; private set; }
            public DataColumn IsHdrColumn { get; private set; }

            /// <summary>
            /// Positions 0 (result) and 6 (blob slice) come from parent rows; the other 24 values
            /// are stored by position in argument order. Timestamp is a long here, unlike the
            /// DateTime timestamps of most other tables, so the column holds a number.
            /// </summary>
            public PictureRow AddPictureRow(ResultRow parentResultRowByFK_Picture_Result, int PictureIndex, long Timestamp, double CenterAz, double CenterEl, double ExposureTime, BlobSliceRow parentBlobSliceRowByFK_Picture_Blob, int ImageWidth, int ImageHeight, int CaptureFace, string Name, bool IsCompressed, double LocationEasting, double LocationNorthing, double LocationHeight, double RotatonOmega, double RotationPhi, double RotationKappa, double CameraPrincipalPointX, double CameraPrincipalPointY, double CameraFocalLength, double CameraPixelSize, double GainRed, double GainGreen, double GainBlue, bool IsHdr) {
                PictureRow rowPictureRow = ((PictureRow)(this.NewRow()));
                // Order: ResultId, PictureIndex, Timestamp, CenterAz, CenterEl, ExposureTime,
                // BlobSliceId, ImageWidth, ImageHeight, CaptureFace, Name, IsCompressed,
                // LocationEasting, LocationNorthing, LocationHeight, RotatonOmega, RotationPhi,
                // RotationKappa, CameraPrincipalPointX, CameraPrincipalPointY, CameraFocalLength,
                // CameraPixelSize, GainRed, GainGreen, GainBlue, IsHdr.
                object[] columnValuesArray = new object[] { null, PictureIndex, Timestamp, CenterAz, CenterEl, ExposureTime, null, ImageWidth, ImageHeight, CaptureFace, Name, IsCompressed, LocationEasting, LocationNorthing, LocationHeight, RotatonOmega, RotationPhi, RotationKappa, CameraPrincipalPointX, CameraPrincipalPointY, CameraFocalLength, CameraPixelSize, GainRed, GainGreen, GainBlue, IsHdr };
                if ((parentResultRowByFK_Picture_Result != null)) {
                    // Position 0 of a ResultRow is its ResultId.
                    columnValuesArray[0] = parentResultRowByFK_Picture_Result[0];
                }
                if ((parentBlobSliceRowByFK_Picture_Blob != null)) {
                    // Position 0 of a BlobSliceRow is its BlobSliceId, stored at position 6.
                    columnValuesArray[6] = parentBlobSliceRowByFK_Picture_Blob[0];
                }
                rowPictureRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowPictureRow);
                return rowPictureRow;
            }

            internal void InitVars() {
                this.ResultIdColumn = base.Columns["ResultId"];
                this.PictureIndexColumn = base.Columns["PictureIndex"];
                this.TimestampColumn = base.Columns["Timestamp"];
                this.CenterAzColumn = base.Columns["CenterAz"];
                this.CenterElColumn = base.Columns["CenterEl"];
                this.ExposureTimeColumn = base.Columns["ExposureTime"];
                this.BlobSliceIdColumn = base.Columns["BlobSliceId"];
                this.ImageWidthColumn = base.Columns["ImageWidth"];
                this.ImageHeightColumn = base.Columns["ImageHeight"];
                this.CaptureFaceColumn = base.Columns["CaptureFace"];
                this.NameColumn = base.Columns["Name"];
                this.IsCompressedColumn = base.Columns["IsCompressed"];
                this.LocationEastingColumn = base.Columns["LocationEasting"];
                this.LocationNorthingColumn = base.Columns["LocationNorthing"];
                this.LocationHeightColumn = base.Columns["LocationHeight"];
                this.RotatonOmegaColumn = base.Columns["RotatonOmega"];
                this.RotationPhiColumn = base.Columns["RotationPhi"];
                this.RotationKappaColumn = base.Columns["RotationKappa"];
                this.CameraPrincipalPointXColumn = base.Columns["CameraPrincipalPointX"];
                this.CameraPrincipalPointYColumn = base.Columns["CameraPrincipalPointY"];
                this.CameraFocalLengthColumn = base.Columns["CameraFocalLength"];
                this.CameraPixelSizeColumn = base.Columns["CameraPixelSize"];
                this.GainRedColumn = base.Columns["GainRed"];
                this.GainGreenColumn = base.Columns["GainGreen"];
                this.GainBlueColumn = base.Columns["GainBlue"];
                this.IsHdrColumn = base.Columns["IsHdr"];
            }

            private void InitClass() {
                this.ResultIdColumn = base.Columns.Add("ResultId", typeof(Guid));
                this.PictureIndexColumn = base.Columns.Add("PictureIndex", typeof(int));
                // Timestamp is typeof(long), so it must be read as long; Field<DateTime> would
                // throw InvalidCastException.
                this.TimestampColumn = base.Columns.Add("Timestamp", typeof(long));
                this.CenterAzColumn = base.Columns.Add("CenterAz", typeof(double));
                this.CenterElColumn = base.Columns.Add("CenterEl", typeof(double));
                this.ExposureTimeColumn = base.Columns.Add("ExposureTime", typeof(double));
                this.BlobSliceIdColumn = base.Columns.Add("BlobSliceId", typeof(Guid));
                this.ImageWidthColumn = base.Columns.Add("ImageWidth", typeof(int));
                this.ImageHeightColumn = base.Columns.Add("ImageHeight", typeof(int));
                this.CaptureFaceColumn = base.Columns.Add("CaptureFace", typeof(int));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.IsCompressedColumn = base.Columns.Add("IsCompressed", typeof(bool));
                this.LocationEastingColumn = base.Columns.Add("LocationEasting", typeof(double));
                this.LocationNorthingColumn = base.Columns.Add("LocationNorthing", typeof(double));
                this.LocationHeightColumn = base.Columns.Add("LocationHeight", typeof(double));
                // The name RotatonOmega is used as is. InitVars and any lookup by name must use
                // exactly this spelling, or the column is not found.
                this.RotatonOmegaColumn = base.Columns.Add("RotatonOmega", typeof(double));
                this.RotationPhiColumn = base.Columns.Add("RotationPhi", typeof(double));
                this.RotationKappaColumn = base.Columns.Add("RotationKappa", typeof(double));
                this.CameraPrincipalPointXColumn = base.Columns.Add("CameraPrincipalPointX", typeof(double));
                this.CameraPrincipalPointYColumn = base.Columns.Add("CameraPrincipalPointY", typeof(double));
                this.CameraFocalLengthColumn = base.Columns.Add("CameraFocalLength", typeof(double));
                this.CameraPixelSizeColumn = base.Columns.Add("CameraPixelSize", typeof(double));
                this.GainRedColumn = base.Columns.Add("GainRed", typeof(double));
                this.GainGreenColumn = base.Columns.Add("GainGreen", typeof(double));
                this.GainBlueColumn = base.Columns.Add("GainBlue", typeof(double));
                this.IsHdrColumn = base.Columns.Add("IsHdr", typeof(bool));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new PictureRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(PictureRow);
            }
        }

        public partial class PictureRow : DataRow {

            private PictureDataTable tablePicture;

            internal PictureRow(DataRowBuilder rb) : base(rb) {
                this.tablePicture = ((PictureDataTable)(this.Table));
            }

            public Guid ResultId { get { return Field<Guid>(this, this.tablePicture.ResultIdColumn); } set { this[this.tablePicture.ResultIdColumn] = value; } }
            public int PictureIndex { get { return Field<int>(this, this.tablePicture.PictureIndexColumn); } set { this[this.tablePicture.PictureIndexColumn] = value; } }
            /// <summary>
            /// Unboxed as long through Field.
            /// </summary>
            public long Timestamp { get { return Field<long>(this, this.tablePicture.TimestampColumn); } set { this[this.tablePicture.TimestampColumn] = value; } }
            public double CenterAz { get { return Field<double>(this, this.tablePicture.CenterAzColumn); } set { this[this.tablePicture.CenterAzColumn] = value; } }
            public double CenterEl { get { return Field<double>(this, this.tablePicture.CenterElColumn); } set { this[this.tablePicture.CenterElColumn] = value; } }
            public double ExposureTime { get { return Field<double>(this, this.tablePicture.ExposureTimeColumn); } set { this[this.tablePicture.ExposureTimeColumn] = value; } }
            public Guid BlobSliceId { get { return Field<Guid>(this, this.tablePicture.BlobSliceIdColumn); } set { this[this.tablePicture.BlobSliceIdColumn] = value; } }
            public int ImageWidth { get { return Field<int>(this, this.tablePicture.ImageWidthColumn); } set { this[this.tablePicture.ImageWidthColumn] = value; } }
            public int ImageHeight { get { return Field<int>(this, this.tablePicture.ImageHeightColumn); } set { this[this.tablePicture.ImageHeightColumn] = value; } }
            public int CaptureFace { get { return Field<int>(this, this.tablePicture.CaptureFaceColumn); } set { this[this.tablePicture.CaptureFaceColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tablePicture.NameColumn); } set { this[this.tablePicture.NameColumn] = value; } }
            public bool IsCompressed { get { return Field<bool>(this, this.tablePicture.IsCompressedColumn); } set { this[this.tablePicture.IsCompressedColumn] = value; } }
            public double LocationEasting { get { return Field<double>(this, this.tablePicture.LocationEastingColumn); } set { this[this.tablePicture.LocationEastingColumn] = value; } }
            public double LocationNorthing { get { return Field<double>(this, this.tablePicture.LocationNorthingColumn); } set { this[this.tablePicture.LocationNorthingColumn] = value; } }
            public double LocationHeight { get { return Field<double>(this, this.tablePicture.LocationHeightColumn); } set { this[this.tablePicture.LocationHeightColumn] = value; } }
            public double RotatonOmega { get { return Field<double>(this, this.tablePicture.RotatonOmegaColumn); } set { this[this.tablePicture.RotatonOmegaColumn] = value; } }
            public double RotationPhi { get { return Field<double>(this, this.tablePicture.RotationPhiColumn); } set { this[this.tablePicture.RotationPhiColumn] = value; } }
            public double RotationKappa { get { return Field<double>(this, this.tablePicture.RotationKappaColumn); } set { this[this.tablePicture.RotationKappaColumn] = value; } }
            public double CameraPrincipalPointX { get { return Field<double>(this, this.tablePicture.CameraPrincipalPointXColumn); } set { this[this.tablePicture.CameraPrincipalPointXColumn] = value; } }
            public double CameraPrincipalPointY { get { return Field<double>(this, this.tablePicture.CameraPrincipalPointYColumn); } set { this[this.tablePicture.CameraPrincipalPointYColumn] = value; } }
            public double CameraFocalLength { get { return Field<double>(this, this.tablePicture.CameraFocalLengthColumn); } set { this[this.tablePicture.CameraFocalLengthColumn] = value; } }
            public double CameraPixelSize { get { return Field<double>(this, this.tablePicture.CameraPixelSizeColumn); } set { this[this.tablePicture.CameraPixelSizeColumn] = value; } }
            public double GainRed { get { return Field<double>(this, this.tablePicture.GainRedColumn); } set { this[this.tablePicture.GainRedColumn] = value; } }
            public double GainGreen { get { return Field<double>(this, this.tablePicture.GainGreenColumn); } set { this[this.tablePicture.GainGreenColumn] = value; } }
            public double GainBlue { get { return Field<double>(this, this.tablePicture.GainBlueColumn); } set { this[this.tablePicture.GainBlueColumn] = value; } }
            public bool IsHdr { get { return Field<bool>(this, this.tablePicture.IsHdrColumn); } set { this[this.tablePicture.IsHdrColumn] = value; } }

            /// <summary>
            /// True when the picture has no blob slice. Test this before reading BlobSliceId.
            /// </summary>
            public bool IsBlobSliceIdNull() { return this.IsNull(this.tablePicture.BlobSliceIdColumn); }

            /// <summary>
            /// Follows FK_Picture_Blob to the BlobSlice row with the same id. Returns null when the
            /// cell is empty or no blob slice matches.
            /// </summary>
            public BlobSliceRow BlobSliceRow {
                get { return ((BlobSliceRow)(this.GetParentRow(this.Table.ParentRelations["FK_Picture_Blob"]))); }
            }
        }

        public partial class ResultDataTable : TypedTableBase<ResultRow> {

            /// <summary>
            /// Builds the thirty Result columns with ResultId as the primary key.
            /// </summary>
            public ResultDataTable() {
                this.TableName = "Result";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ResultId, column 0, is what RangeData, Picture, FishEyePicture and LwpoData copy
            /// from a ResultRow.
            /// </summary>
            public DataColumn ResultIdColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn ActivityIdColumn { get; private set; }
            public DataColumn ActivityTypeIdColumn { get; private set; }
            public DataColumn ExecutionContextColumn { get; private set; }
            public DataColumn ScannerSerialNoColumn { get; private set; }
            public DataColumn SetupIdColumn { get; private set; }
            public DataColumn ResultStateIdColumn { get; private set; }
            public DataColumn StartedColumn { get; private set; }
            public DataColumn FinishedColumn { get; private set; }
            public DataColumn TotalSizeColumn { get; private set; }
            public DataColumn ErrorMessageColumn { get; private set; }
            public DataColumn AzimuthCenterColumn { get; private set; }
            public DataColumn AzimuthRangeColumn { get; private set; }
            public DataColumn ElevationCenterColumn { get; private set; }
            public DataColumn ElevationRangeColumn { get; private set; }
            public DataColumn NoOfLinesHorizontalColumn { get; private set; }
            public DataColumn NoOfLinesVerticalColumn { get; private set; }
            public DataColumn CoordinateColumn { get; private set; }
            public DataColumn NumReturnsColumn { get; private set; }
            public DataColumn NumScannedLinesColumn { get; private set; }
            public DataColumn NumInvalidTiltLinesColumn { get; private set; }
            public DataColumn CompensatorStateColumn { get; private set; }
            public DataColumn ScanModeColumn { get; private set; }
            public DataColumn NumberOfBackScanLinesColumn { get; private set; }
            public DataColumn ScanQualityColumn { get; private set; }
            public DataColumn UpsideDownColumn { get; private set; }
            public DataColumn ScannerHardwareRevisionColumn { get; private set; }
            public DataColumn EnvironmentalCorrectionIdColumn { get; private set; }
            public DataColumn DoubleScanColumn { get; private set; }

            /// <summary>
            /// Five parents fill five positions, each from position 0 of its row: ActivityTypeId at
            /// 3, SetupId at 6, ResultStateId at 7, Coordinate at 18 and EnvironmentalCorrectionId
            /// at 28. ActivityId at position 2 is a plain Guid parameter, not taken from an
            /// ActivityRow.
            /// </summary>
            public ResultRow AddResultRow(Guid ResultId, string Name, Guid ActivityId, ActivityTypeRow parentActivityTypeRowByFK_Result_ActivityType, Guid ExecutionContext, string ScannerSerialNo, SetupRow parentSetupRowByFK_ActivityResult_Setup, ResultStateRow parentResultStateRowByFK_ResultState, DateTime Started, DateTime Finished, long TotalSize, string ErrorMessage, double AzimuthCenter, double AzimuthRange, double ElevationCenter, double ElevationRange, int NoOfLinesHorizontal, int NoOfLinesVertical, CoordinateRow parentCoordinateRowByFK_Result_Coordinate, int NumReturns, int NumScannedLines, int NumInvalidTiltLines, bool CompensatorState, int ScanMode, int NumberOfBackScanLines, int ScanQuality, bool UpsideDown, string ScannerHardwareRevision, EnvironmentalCorrectionRow parentEnvironmentalCorrectionRowByEnvironmentalCorrection_Result, bool DoubleScan) {
                ResultRow rowResultRow = ((ResultRow)(this.NewRow()));
                // The thirty entries follow the column order of InitClass. The five nulls sit at
                // positions 3, 6, 7, 18 and 28 and are overwritten only when the matching parent
                // row is given.
                object[] columnValuesArray = new object[] { ResultId, Name, ActivityId, null, ExecutionContext, ScannerSerialNo, null, null, Started, Finished, TotalSize, ErrorMessage, AzimuthCenter, AzimuthRange, ElevationCenter, ElevationRange, NoOfLinesHorizontal, NoOfLinesVertical, null, NumReturns, NumScannedLines, NumInvalidTiltLines, CompensatorState, ScanMode, NumberOfBackScanLines, ScanQuality, UpsideDown, ScannerHardwareRevision, null, DoubleScan };
                if ((parentActivityTypeRowByFK_Result_ActivityType != null)) {
                    // Position 0 of an ActivityTypeRow is its ActivityTypeId.
                    columnValuesArray[3] = parentActivityTypeRowByFK_Result_ActivityType[0];
                }
                if ((parentSetupRowByFK_ActivityResult_Setup != null)) {
                    // Position 0 of a SetupRow is its SetupId.
                    columnValuesArray[6] = parentSetupRowByFK_ActivityResult_Setup[0];
                }
                if ((parentResultStateRowByFK_ResultState != null)) {
                    // Position 0 of a ResultStateRow is its ResultStateId.
                    columnValuesArray[7] = parentResultStateRowByFK_ResultState[0];
                }
                if ((parentCoordinateRowByFK_Result_Coordinate != null)) {
                    // Position 0 of a CoordinateRow is its CoordinateId. The target column here is
                    // named Coordinate, not CoordinateId.
                    columnValuesArray[18] = parentCoordinateRowByFK_Result_Coordinate[0];
                }
                if ((parentEnvironmentalCorrectionRowByEnvironmentalCorrection_Result != null)) {
                    // Position 0 of an EnvironmentalCorrectionRow is its
                    // EnvironmentalCorrectionId. A null row leaves position 28 empty, as
                    // IsEnvironmentalCorrectionIdNull reports.
                    columnValuesArray[28] = parentEnvironmentalCorrectionRowByEnvironmentalCorrection_Result[0];
                }
                rowResultRow.ItemArray = columnValuesArray;
                // A repeated ResultId makes Rows.Add throw ConstraintException.
                this.Rows.Add(rowResultRow);
                return rowResultRow;
            }

            internal void InitVars() {
                this.ResultIdColumn = base.Columns["ResultId"];
                this.NameColumn = base.Columns["Name"];
                this.ActivityIdColumn = base.Columns["ActivityId"];
                this.ActivityTypeIdColumn = base.Columns["ActivityTypeId"];
                this.ExecutionContextColumn = base.Columns["ExecutionContext"];
                this.ScannerSerialNoColumn = base.Columns["ScannerSerialNo"];
                this.SetupIdColumn = base.Columns["SetupId"];
                this.ResultStateIdColumn = base.Columns["ResultStateId"];
                this.StartedColumn = base.Columns["Started"];
                this.FinishedColumn = base.Columns["Finished"];
                this.TotalSizeColumn = base.Columns["TotalSize"];
                this.ErrorMessageColumn = base.Columns["ErrorMessage"];
                this.AzimuthCenterColumn = base.Columns["AzimuthCenter"];
                this.AzimuthRangeColumn = base.Columns["AzimuthRange"];
                this.ElevationCenterColumn = base.Columns["ElevationCenter"];
                this.ElevationRangeColumn = base.Columns["ElevationRange"];
                this.NoOfLinesHorizontalColumn = base.Columns["NoOfLinesHorizontal"];
                this.NoOfLinesVerticalColumn = base.Columns["NoOfLinesVertical"];
                this.CoordinateColumn = base.Columns["Coordinate"];
                this.NumReturnsColumn = base.Columns["NumReturns"];
                this.NumScannedLinesColumn = base.Columns["NumScannedLines"];
                this.NumInvalidTiltLinesColumn = base.Columns["NumInvalidTiltLines"];
                this.CompensatorStateColumn = base.Columns["CompensatorState"];
                this.ScanModeColumn = base.Columns["ScanMode"];
                this.NumberOfBackScanLinesColumn = base.Columns["NumberOfBackScanLines"];
                this.ScanQualityColumn = base.Columns["ScanQuality"];
                this.UpsideDownColumn = base.Columns["UpsideDown"];
                this.ScannerHardwareRevisionColumn = base.Columns["ScannerHardwareRevision"];
                this.EnvironmentalCorrectionIdColumn = base.Columns["EnvironmentalCorrectionId"];
                this.DoubleScanColumn = base.Columns["DoubleScan"];
            }

            private void InitClass() {
                this.ResultIdColumn = base.Columns.Add("ResultId", typeof(Guid));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.ActivityIdColumn = base.Columns.Add("ActivityId", typeof(Guid));
                this.ActivityTypeIdColumn = base.Columns.Add("ActivityTypeId", typeof(int));
                this.ExecutionContextColumn = base.Columns.Add("ExecutionContext", typeof(Guid));
                this.ScannerSerialNoColumn = base.Columns.Add("ScannerSerialNo", typeof(string));
                this.SetupIdColumn = base.Columns.Add("SetupId", typeof(Guid));
                this.ResultStateIdColumn = base.Columns.Add("ResultStateId", typeof(int));
                this.StartedColumn = base.Columns.Add("Started", typeof(DateTime));
                this.FinishedColumn = base.Columns.Add("Finished", typeof(DateTime));
                // TotalSize is a long column, so the getter unboxes it as long.
                this.TotalSizeColumn = base.Columns.Add("TotalSize", typeof(long));
                this.ErrorMessageColumn = base.Columns.Add("ErrorMessage", typeof(string));
                this.AzimuthCenterColumn = base.Columns.Add("AzimuthCenter", typeof(double));
                this.AzimuthRangeColumn = base.Columns.Add("AzimuthRange", typeof(double));
                this.ElevationCenterColumn = base.Columns.Add("ElevationCenter", typeof(double));
                this.ElevationRangeColumn = base.Columns.Add("ElevationRange", typeof(double));
                this.NoOfLinesHorizontalColumn = base.Columns.Add("NoOfLinesHorizontal", typeof(int));
                this.NoOfLinesVerticalColumn = base.Columns.Add("NoOfLinesVertical", typeof(int));
                // The Coordinate column holds a Guid key of a Coordinate row, not coordinate
                // values.
                this.CoordinateColumn = base.Columns.Add("Coordinate", typeof(Guid));
                this.NumReturnsColumn = base.Columns.Add("NumReturns", typeof(int));
                this.NumScannedLinesColumn = base.Columns.Add("NumScannedLines", typeof(int));
                this.NumInvalidTiltLinesColumn = base.Columns.Add("NumInvalidTiltLines", typeof(int));
                this.CompensatorStateColumn = base.Columns.Add("CompensatorState", typeof(bool));
                this.ScanModeColumn = base.Columns.Add("ScanMode", typeof(int));
                this.NumberOfBackScanLinesColumn = base.Columns.Add("NumberOfBackScanLines", typeof(int));
                this.ScanQualityColumn = base.Columns.Add("ScanQuality", typeof(int));
                this.UpsideDownColumn = base.Columns.Add("UpsideDown", typeof(bool));
                this.ScannerHardwareRevisionColumn = base.Columns.Add("ScannerHardwareRevision", typeof(string));
                this.EnvironmentalCorrectionIdColumn = base.Columns.Add("EnvironmentalCorrectionId", typeof(Guid));
                this.DoubleScanColumn = base.Columns.Add("DoubleScan", typeof(bool));
                // Primary key on ResultId, non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.ResultIdColumn }, true));
                this.ResultIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ResultRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ResultRow);
            }
        }

        public partial class ResultRow : DataRow {

            private ResultDataTable tableResult;

            internal ResultRow(DataRowBuilder rb) : base(rb) {
                this.tableResult = ((ResultDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid ResultId { get { return ((Guid)(this[this.tableResult.ResultIdColumn])); } set { this[this.tableResult.ResultIdColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tableResult.NameColumn); } set { this[this.tableResult.NameColumn] = value; } }
            public Guid ActivityId { get { return Field<Guid>(this, this.tableResult.ActivityIdColumn); } set { this[this.tableResult.ActivityIdColumn] = value; } }
            public int ActivityTypeId { get { return Field<int>(this, this.tableResult.ActivityTypeIdColumn); } set { this[this.tableResult.ActivityTypeIdColumn] = value; } }
            public Guid ExecutionContext { get { return Field<Guid>(this, this.tableResult.ExecutionContextColumn); } set { this[this.tableResult.ExecutionContextColumn] = value; } }
            public string ScannerSerialNo { get { return Field<string>(this, this.tableResult.ScannerSerialNoColumn); } set { this[this.tableResult.ScannerSerialNoColumn] = value; } }
            public Guid SetupId { get { return Field<Guid>(this, this.tableResult.SetupIdColumn); } set { this[this.tableResult.SetupIdColumn] = value; } }
            public int ResultStateId { get { return Field<int>(this, this.tableResult.ResultStateIdColumn); } set { this[this.tableResult.ResultStateIdColumn] = value; } }
            public DateTime Started { get { return Field<DateTime>(this, this.tableResult.StartedColumn); } set { this[this.tableResult.StartedColumn] = value; } }
            public DateTime Finished { get { return Field<DateTime>(this, this.tableResult.FinishedColumn); } set { this[this.tableResult.FinishedColumn] = value; } }
            public long TotalSize { get { return Field<long>(this, this.tableResult.TotalSizeColumn); } set { this[this.tableResult.TotalSizeColumn] = value; } }
            public string ErrorMessage { get { return Field<string>(this, this.tableResult.ErrorMessageColumn); } set { this[this.tableResult.ErrorMessageColumn] = value; } }
            public double AzimuthCenter { get { return Field<double>(this, this.tableResult.AzimuthCenterColumn); } set { this[this.tableResult.AzimuthCenterColumn] = value; } }
            public double AzimuthRange { get { return Field<double>(this, this.tableResult.AzimuthRangeColumn); } set { this[this.tableResult.AzimuthRangeColumn] = value; } }
            public double ElevationCenter { get { return Field<double>(this, this.tableResult.ElevationCenterColumn); } set { this[this.tableResult.ElevationCenterColumn] = value; } }
            public double ElevationRange { get { return Field<double>(this, this.tableResult.ElevationRangeColumn); } set { this[this.tableResult.ElevationRangeColumn] = value; } }
            public int NoOfLinesHorizontal { get { return Field<int>(this, this.tableResult.NoOfLinesHorizontalColumn); } set { this[this.tableResult.NoOfLinesHorizontalColumn] = value; } }
            public int NoOfLinesVertical { get { return Field<int>(this, this.tableResult.NoOfLinesVerticalColumn); } set { this[this.tableResult.NoOfLinesVerticalColumn] = value; } }
            /// <summary>
            /// Read through Field; test IsCoordinateNull first for results added without a
            /// coordinate row.
            /// </summary>
            public Guid Coordinate { get { return Field<Guid>(this, this.tableResult.CoordinateColumn); } set { this[this.tableResult.CoordinateColumn] = value; } }
            public int NumReturns { get { return Field<int>(this, this.tableResult.NumReturnsColumn); } set { this[this.tableResult.NumReturnsColumn] = value; } }
            public int NumScannedLines { get { return Field<int>(this, this.tableResult.NumScannedLinesColumn); } set { this[this.tableResult.NumScannedLinesColumn] = value; } }
            public int NumInvalidTiltLines { get { return Field<int>(this, this.tableResult.NumInvalidTiltLinesColumn); } set { this[this.tableResult.NumInvalidTiltLinesColumn] = value; } }
            public bool CompensatorState { get { return Field<bool>(this, this.tableResult.CompensatorStateColumn); } set { this[this.tableResult.CompensatorStateColumn] = value; } }
            public int ScanMode { get { return Field<int>(this, this.tableResult.ScanModeColumn); } set { this[this.tableResult.ScanModeColumn] = value; } }
            public int NumberOfBackScanLines { get { return Field<int>(this, this.tableResult.NumberOfBackScanLinesColumn); } set { this[this.tableResult.NumberOfBackScanLinesColumn] = value; } }
            public int ScanQuality { get { return Field<int>(this, this.tableResult.ScanQualityColumn); } set { this[this.tableResult.ScanQualityColumn] = value; } }
            public bool UpsideDown { get { return Field<bool>(this, this.tableResult.UpsideDownColumn); } set { this[this.tableResult.UpsideDownColumn] = value; } }
            public string ScannerHardwareRevision { get { return Field<string>(this, this.tableResult.ScannerHardwareRevisionColumn); } set { this[this.tableResult.ScannerHardwareRevisionColumn] = value; } }
            public Guid EnvironmentalCorrectionId { get { return Field<Guid>(this, this.tableResult.EnvironmentalCorrectionIdColumn); } set { this[this.tableResult.EnvironmentalCorrectionIdColumn] = value; } }
            public bool DoubleScan { get { return Field<bool>(this, this.tableResult.DoubleScanColumn); } set { this[this.tableResult.DoubleScanColumn] = value; } }

            /// <summary>
            /// True when no coordinate row was given.
            /// </summary>
            public bool IsCoordinateNull() { return this.IsNull(this.tableResult.CoordinateColumn); }
            /// <summary>
            /// True when no environmental-correction row was given.
            /// </summary>
            public bool IsEnvironmentalCorrectionIdNull() { return this.IsNull(this.tableResult.EnvironmentalCorrectionIdColumn); }
        }

        public partial class SetupDataTable : TypedTableBase<SetupRow> {

            /// <summary>
            /// Builds the twenty-four Setup columns with SetupId as the primary key.
            /// </summary>
            public SetupDataTable() {
                this.TableName = "Setup";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// SetupId, column 0, is copied by BackSight, Result, Tag, Link and SetupPose from a
            /// SetupRow.
            /// </summary>
            public DataColumn SetupIdColumn { get; private set; }
            public DataColumn ProjectIdColumn { get; private set; }
            public DataColumn InstrumentSerialNrColumn { get; private set; }
            public DataColumn InstrumentTypeColumn { get; private set; }
            public DataColumn SetupTypeIdColumn { get; private set; }
            public DataColumn StationPointColumn { get; private set; }
            public DataColumn HeightOverPointColumn { get; private set; }
            public DataColumn OrientationColumn { get; private set; }
            public DataColumn OmegaColumn { get; private set; }
            public DataColumn PhiColumn { get; private set; }
            public DataColumn TimestampColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn UserDefinedOrientationColumn { get; private set; }
            public DataColumn CheckBackSightIndexColumn { get; private set; }
            public DataColumn ThresholdPositionColumn { get; private set; }
            public DataColumn ThresholdHeightColumn { get; private set; }
            public DataColumn ThresholdOrientationColumn { get; private set; }
            public DataColumn ResultIDColumn { get; private set; }
            public DataColumn InstrumentFirmwareColumn { get; private set; }
            public DataColumn GpsPositionMessageColumn { get; private set; }
            public DataColumn GpsPositionSourceColumn { get; private set; }
            public DataColumn GpsPositionTimeColumn { get; private set; }
            public DataColumn ModificationIndexColumn { get; private set; }
            public DataColumn ThumbnailIdColumn { get; private set; }

            /// <summary>
            /// Parents fill positions 1 (ProjectId), 4 (SetupTypeId) and 5 (StationPoint);
            /// StationPoint receives the PointId of the given PointRow. ResultID at 17 and
            /// ThumbnailId at 23 are raw Guids passed by the caller.
            /// </summary>
            public SetupRow AddSetupRow(Guid SetupId, ProjectRow parentProjectRowByFK_Setup_Project, string InstrumentSerialNr, string InstrumentType, SetupTypeRow parentSetupTypeRowByFK_Setup_SetupType, PointRow parentPointRowByFK_Setup_Point, double HeightOverPoint, double Orientation, double Omega, double Phi, DateTime Timestamp, string Name, double UserDefinedOrientation, int CheckBackSightIndex, double ThresholdPosition, double ThresholdHeight, double ThresholdOrientation, Guid ResultID, string InstrumentFirmware, string GpsPositionMessage, short GpsPositionSource, DateTime GpsPositionTime, uint ModificationIndex, Guid ThumbnailId) {
                SetupRow rowSetupRow = ((SetupRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { SetupId, null, InstrumentSerialNr, InstrumentType, null, null, HeightOverPoint, Orientation, Omega, Phi, Timestamp, Name, UserDefinedOrientation, CheckBackSightIndex, ThresholdPosition, ThresholdHeight, ThresholdOrientation, ResultID, InstrumentFirmware, GpsPositionMessage, GpsPositionSource, GpsPositionTime, ModificationIndex, ThumbnailId };
                if ((parentProjectRowByFK_Setup_Project != null)) {
                    // Position 0 of a ProjectRow is its ProjectId.
                    columnValuesArray[1] = parentProjectRowByFK_Setup_Project[0];
                }
                if ((parentSetupTypeRowByFK_Setup_SetupType != null)) {
                    // Position 0 of a SetupTypeRow is its SetupTypeId.
                    columnValuesArray[4] = parentSetupTypeRowByFK_Setup_SetupType[0];
                }
                if ((parentPointRowByFK_Setup_Point != null)) {
                    // Position 0 of a PointRow is its PointId, stored in the StationPoint column.
                    columnValuesArray[5] = parentPointRowByFK_Setup_Point[0];
                }
                rowSetupRow.ItemArray = columnValuesArray;
                // A repeated SetupId makes Rows.Add throw ConstraintException.
                this.Rows.Add(rowSetupRow);
                return rowSetupRow;
            }

            internal void InitVars() {
                this.SetupIdColumn = base.Columns["SetupId"];
                this.ProjectIdColumn = base.Columns["ProjectId"];
                this.InstrumentSerialNrColumn = base.Columns["InstrumentSerialNr"];
                this.InstrumentTypeColumn = base.Columns["InstrumentType"];
                this.SetupTypeIdColumn = base.Columns["SetupTypeId"];
                this.StationPointColumn = base.Columns["StationPoint"];
                this.HeightOverPointColumn = base.Columns["HeightOverPoint"];
                this.OrientationColumn = base.Columns["Orientation"];
                this.OmegaColumn = base.Columns["Omega"];
                this.PhiColumn = base.Columns["Phi"];
                this.TimestampColumn = base.Columns["Timestamp"];
                this.NameColumn = base.Columns["Name"];
                this.UserDefinedOrientationColumn = base.Columns["UserDefinedOrientation"];
                this.CheckBackSightIndexColumn = base.Columns["CheckBackSightIndex"];
                this.ThresholdPositionColumn = base.Columns["ThresholdPosition"];
                this.ThresholdHeightColumn = base.Columns["ThresholdHeight"];
                this.ThresholdOrientationColumn = base.Columns["ThresholdOrientation"];
                this.ResultIDColumn = base.Columns["ResultID"];
                this.InstrumentFirmwareColumn = base.Columns["InstrumentFirmware"];
                this.GpsPositionMessageColumn = base.Columns["GpsPositionMessage"];
                this.GpsPositionSourceColumn = base.Columns["GpsPositionSource"];
                this.GpsPositionTimeColumn = base.Columns["GpsPositionTime"];
                this.ModificationIndexColumn = base.Columns["ModificationIndex"];
                this.ThumbnailIdColumn = base.Columns["ThumbnailId"];
            }

            private void InitClass() {
                this.SetupIdColumn = base.Columns.Add("SetupId", typeof(Guid));
                this.ProjectIdColumn = base.Columns.Add("ProjectId", typeof(Guid));
                this.InstrumentSerialNrColumn = base.Columns.Add("InstrumentSerialNr", typeof(string));
                this.InstrumentTypeColumn = base.Columns.Add("InstrumentType", typeof(string));
                this.SetupTypeIdColumn = base.Columns.Add("SetupTypeId", typeof(int));
                this.StationPointColumn = base.Columns.Add("StationPoint", typeof(Guid));
                this.HeightOverPointColumn = base.Columns.Add("HeightOverPoint", typeof(double));
                this.OrientationColumn = base.Columns.Add("Orientation", typeof(double));
                this.OmegaColumn = base.Columns.Add("Omega", typeof(double));
                this.PhiColumn = base.Columns.Add("Phi", typeof(double));
                this.TimestampColumn = base.Columns.Add("Timestamp", typeof(DateTime));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.UserDefinedOrientationColumn = base.Columns.Add("UserDefinedOrientation", typeof(double));
                this.CheckBackSightIndexColumn = base.Columns.Add("CheckBackSightIndex", typeof(int));
                this.ThresholdPositionColumn = base.Columns.Add("ThresholdPosition", typeof(double));
                this.ThresholdHeightColumn = base.Columns.Add("ThresholdHeight", typeof(double));
                this.ThresholdOrientationColumn = base.Columns.Add("ThresholdOrientation", typeof(double));
                this.ResultIDColumn = base.Columns.Add("ResultID", typeof(Guid));
                this.InstrumentFirmwareColumn = base.Columns.Add("InstrumentFirmware", typeof(string));
                this.GpsPositionMessageColumn = base.Columns.Add("GpsPositionMessage", typeof(string));
                // GpsPositionSource is typeof(short), so it is read and written as a short.
                this.GpsPositionSourceColumn = base.Columns.Add("GpsPositionSource", typeof(short));
                this.GpsPositionTimeColumn = base.Columns.Add("GpsPositionTime", typeof(DateTime));
                // ModificationIndex is typeof(uint), like the other ModificationIndex columns.
                this.ModificationIndexColumn = base.Columns.Add("ModificationIndex", typeof(uint));
                this.ThumbnailIdColumn = base.Columns.Add("ThumbnailId", typeof(Guid));
                // Primary key on SetupId, non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.SetupIdColumn }, true));
                this.SetupIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new SetupRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(SetupRow);
            }
        }

        public partial class SetupRow : DataRow {

            private SetupDataTable tableSetup;

            internal SetupRow(DataRowBuilder rb) : base(rb) {
                this.tableSetup = ((SetupDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid SetupId { get { return ((Guid)(this[this.tableSetup.SetupIdColumn])); } set { this[this.tableSetup.SetupIdColumn] = value; } }
            public Guid ProjectId { get { return Field<Guid>(this, this.tableSetup.ProjectIdColumn); } set { this[this.tableSetup.ProjectIdColumn] = value; } }
            /// <summary>
            /// InstrumentSerialNr, InstrumentType, InstrumentFirmware and GpsPositionMessage map an
            /// empty cell to null instead of throwing.
            /// </summary>
            public string InstrumentSerialNr { get { return this.IsNull(this.tableSetup.InstrumentSerialNrColumn) ? null : ((string)(this[this.tableSetup.InstrumentSerialNrColumn])); } set { this[this.tableSetup.InstrumentSerialNrColumn] = value; } }
            public string InstrumentType { get { return this.IsNull(this.tableSetup.InstrumentTypeColumn) ? null : ((string)(this[this.tableSetup.InstrumentTypeColumn])); } set { this[this.tableSetup.InstrumentTypeColumn] = value; } }
            public int SetupTypeId { get { return Field<int>(this, this.tableSetup.SetupTypeIdColumn); } set { this[this.tableSetup.SetupTypeIdColumn] = value; } }
            /// <summary>
            /// StationPoint holds the Guid of a Point row. It is read through Field, so a setup
            /// added without a point row throws here.
            /// </summary>
            public Guid StationPoint { get { return Field<Guid>(this, this.tableSetup.StationPointColumn); } set { this[this.tableSetup.StationPointColumn] = value; } }
            public double HeightOverPoint { get { return Field<double>(this, this.tableSetup.HeightOverPointColumn); } set { this[this.tableSetup.HeightOverPointColumn] = value; } }
            public double Orientation { get { return Field<double>(this, this.tableSetup.OrientationColumn); } set { this[this.tableSetup.OrientationColumn] = value; } }
            public double Omega { get { return Field<double>(this, this.tableSetup.OmegaColumn); } set { this[this.tableSetup.OmegaColumn] = value; } }
            public double Phi { get { return Field<double>(this, this.tableSetup.PhiColumn); } set { this[this.tableSetup.PhiColumn] = value; } }
            public DateTime Timestamp { get { return Field<DateTime>(this, this.tableSetup.TimestampColumn); } set { this[this.tableSetup.TimestampColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tableSetup.NameColumn); } set { this[this.tableSetup.NameColumn] = value; } }
            public double UserDefinedOrientation { get { return Field<double>(this, this.tableSetup.UserDefinedOrientationColumn); } set { this[this.tableSetup.UserDefinedOrientationColumn] = value; } }
            public int CheckBackSightIndex { get { return Field<int>(this, this.tableSetup.CheckBackSightIndexColumn); } set { this[this.tableSetup.CheckBackSightIndexColumn] = value; } }
            public double ThresholdPosition { get { return Field<double>(this, this.tableSetup.ThresholdPositionColumn); } set { this[this.tableSetup.ThresholdPositionColumn] = value; } }
            public double ThresholdHeight { get { return Field<double>(this, this.tableSetup.ThresholdHeightColumn); } set { this[this.tableSetup.ThresholdHeightColumn] = value; } }
            public double ThresholdOrientation { get { return Field<double>(this, this.tableSetup.ThresholdOrientationColumn); } set { this[this.tableSetup.ThresholdOrientationColumn] = value; } }
            public Guid ResultID { get { return Field<Guid>(this, this.tableSetup.ResultIDColumn); } set { this[this.tableSetup.ResultIDColumn] = value; } }
            public string InstrumentFirmware { get { return this.IsNull(this.tableSetup.InstrumentFirmwareColumn) ? null : ((string)(this[this.tableSetup.InstrumentFirmwareColumn])); } set { this[this.tableSetup.InstrumentFirmwareColumn] = value; } }
            public string GpsPositionMessage { get { return this.IsNull(this.tableSetup.GpsPositionMessageColumn) ? null : ((string)(this[this.tableSetup.GpsPositionMessageColumn])); } set { this[this.tableSetup.GpsPositionMessageColumn] = value; } }
            /// <summary>
            /// Unboxed as short through Field.
            /// </summary>
            public short GpsPositionSource { get { return Field<short>(this, this.tableSetup.GpsPositionSourceColumn); } set { this[this.tableSetup.GpsPositionSourceColumn] = value; } }
            public DateTime GpsPositionTime { get { return Field<DateTime>(this, this.tableSetup.GpsPositionTimeColumn); } set { this[this.tableSetup.GpsPositionTimeColumn] = value; } }
            public uint ModificationIndex { get { return Field<uint>(this, this.tableSetup.ModificationIndexColumn); } set { this[this.tableSetup.ModificationIndexColumn] = value; } }
            public Guid ThumbnailId { get { return Field<Guid>(this, this.tableSetup.ThumbnailIdColumn); } set { this[this.tableSetup.ThumbnailIdColumn] = value; } }

            /// <summary>
            /// True when ThumbnailId holds DBNull; test it before reading ThumbnailId.
            /// </summary>
            public bool IsThumbnailIdNull() { return this.IsNull(this.tableSetup.ThumbnailIdColumn); }
        }

        public partial class TargetScanDataTable : TypedTableBase<TargetScanRow> {

            /// <summary>
            /// Builds the seventeen TargetScan columns. No key or unique constraint is declared.
            /// </summary>
            public TargetScanDataTable() {
                this.TableName = "TargetScan";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ResultId and CenterCoordinateId hold keys of other tables, but here they are set
            /// through properties, not from parent rows.
            /// </summary>
            public DataColumn ResultIdColumn { get; private set; }
            public DataColumn DataIndexColumn { get; private set; }
            public DataColumn TargetCenterXColumn { get; private set; }
            public DataColumn TargetCenterYColumn { get; private set; }
            public DataColumn TargetCenterZColumn { get; private set; }
            public DataColumn NormalVectorXColumn { get; private set; }
            public DataColumn NormalVectorYColumn { get; private set; }
            public DataColumn NormalVectorZColumn { get; private set; }
            public DataColumn TargetIdColumn { get; private set; }
            public DataColumn TargetTypeNameColumn { get; private set; }
            public DataColumn TargetFitTypeIdColumn { get; private set; }
            public DataColumn TargetHeightColumn { get; private set; }
            public DataColumn TargetDiameterColumn { get; private set; }
            public DataColumn CenterCoordinateIdColumn { get; private set; }
            public DataColumn TargetOffsetColumn { get; private set; }
            public DataColumn PlaneDistanceColumn { get; private set; }
            public DataColumn TargetAngleColumn { get; private set; }

            /// <summary>
            /// Adds a row built beforehand, normally one from NewTargetScanRow filled in property
            /// by property. Rows.Add throws ArgumentException if the row already belongs to this or
            /// another table.
            /// </summary>
            public void AddTargetScanRow(TargetScanRow row) {
                this.Rows.Add(row);
            }

            internal void InitVars() {
                this.ResultIdColumn = base.Columns["ResultId"];
                this.DataIndexColumn = base.Columns["DataIndex"];
                this.TargetCenterXColumn = base.Columns["TargetCenterX"];
                this.TargetCenterYColumn = base.Columns["TargetCenterY"];
                this.TargetCenterZColumn = base.Columns["TargetCenterZ"];
                this.NormalVectorXColumn = base.Columns["NormalVectorX"];
                this.NormalVectorYColumn = base.Columns["NormalVectorY"];
                this.NormalVectorZColumn = base.Columns["NormalVectorZ"];
                this.TargetIdColumn = base.Columns["TargetId"];
                this.TargetTypeNameColumn = base.Columns["TargetTypeName"];
                this.TargetFitTypeIdColumn = base.Columns["TargetFitTypeId"];
                this.TargetHeightColumn = base.Columns["TargetHeight"];
                this.TargetDiameterColumn = base.Columns["TargetDiameter"];
                this.CenterCoordinateIdColumn = base.Columns["CenterCoordinateId"];
                this.TargetOffsetColumn = base.Columns["TargetOffset"];
                this.PlaneDistanceColumn = base.Columns["PlaneDistance"];
                this.TargetAngleColumn = base.Columns["TargetAngle"];
            }

            /// <summary>
            /// No column is marked non-null, so any of the seventeen cells may be left empty when
            /// the row is added.
            /// </summary>
            private void InitClass() {
                this.ResultIdColumn = base.Columns.Add("ResultId", typeof(Guid));
                this.DataIndexColumn = base.Columns.Add("DataIndex", typeof(int));
                this.TargetCenterXColumn = base.Columns.Add("TargetCenterX", typeof(double));
                this.TargetCenterYColumn = base.Columns.Add("TargetCenterY", typeof(double));
                this.TargetCenterZColumn = base.Columns.Add("TargetCenterZ", typeof(double));
                this.NormalVectorXColumn = base.Columns.Add("NormalVectorX", typeof(double));
                this.NormalVectorYColumn = base.Columns.Add("NormalVectorY", typeof(double));
                this.NormalVectorZColumn = base.Columns.Add("NormalVectorZ", typeof(double));
                this.TargetIdColumn = base.Columns.Add("TargetId", typeof(string));
                this.TargetTypeNameColumn = base.Columns.Add("TargetTypeName", typeof(string));
                this.TargetFitTypeIdColumn = base.Columns.Add("TargetFitTypeId", typeof(int));
                this.TargetHeightColumn = base.Columns.Add("TargetHeight", typeof(double));
                this.TargetDiameterColumn = base.Columns.Add("TargetDiameter", typeof(double));
                this.CenterCoordinateIdColumn = base.Columns.Add("CenterCoordinateId", typeof(Guid));
                this.TargetOffsetColumn = base.Columns.Add("TargetOffset", typeof(double));
                this.PlaneDistanceColumn = base.Columns.Add("PlaneDistance", typeof(double));
                this.TargetAngleColumn = base.Columns.Add("TargetAngle", typeof(double));
            }

            /// <summary>
            /// Returns a detached row with every cell empty. Set its fields, then pass it to
            /// AddTargetScanRow. Until then it is not in Rows and no constraint has been checked.
            /// </summary>
            public TargetScanRow NewTargetScanRow() {
                return ((TargetScanRow)(this.NewRow()));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new TargetScanRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(TargetScanRow);
            }
        }

        public partial class TargetScanRow : DataRow {

            private TargetScanDataTable tableTargetScan;

            internal TargetScanRow(DataRowBuilder rb) : base(rb) {
                this.tableTargetScan = ((TargetScanDataTable)(this.Table));
            }

            /// <summary>
            /// Read through Field, so a row added without setting ResultId throws
            /// StrongTypingException here.
            /// </summary>
            public Guid ResultId { get { return Field<Guid>(this, this.tableTargetScan.ResultIdColumn); } set { this[this.tableTargetScan.ResultIdColumn] = value; } }
            public int DataIndex { get { return Field<int>(this, this.tableTargetScan.DataIndexColumn); } set { this[this.tableTargetScan.DataIndexColumn] = value; } }
            public double TargetCenterX { get { return Field<double>(this, this.tableTargetScan.TargetCenterXColumn); } set { this[this.tableTargetScan.TargetCenterXColumn] = value; } }
            public double TargetCenterY { get { return Field<double>(this, this.tableTargetScan.TargetCenterYColumn); } set { this[this.tableTargetScan.TargetCenterYColumn] = value; } }
            public double TargetCenterZ { get { return Field<double>(this, this.tableTargetScan.TargetCenterZColumn); } set { this[this.tableTargetScan.TargetCenterZColumn] = value; } }
            public double NormalVectorX { get { return Field<double>(this, this.tableTargetScan.NormalVectorXColumn); } set { this[this.tableTargetScan.NormalVectorXColumn] = value; } }
            public double NormalVectorY { get { return Field<double>(this, this.tableTargetScan.NormalVectorYColumn); } set { this[this.tableTargetScan.NormalVectorYColumn] = value; } }
            public double NormalVectorZ { get { return Field<double>(this, this.tableTargetScan.NormalVectorZColumn); } set { this[this.tableTargetScan.NormalVectorZColumn] = value; } }
            public string TargetId { get { return Field<string>(this, this.tableTargetScan.TargetIdColumn); } set { this[this.tableTargetScan.TargetIdColumn] = value; } }
            public string TargetTypeName { get { return Field<string>(this, this.tableTargetScan.TargetTypeNameColumn); } set { this[this.tableTargetScan.TargetTypeNameColumn] = value; } }
            public int TargetFitTypeId { get { return Field<int>(this, this.tableTargetScan.TargetFitTypeIdColumn); } set { this[this.tableTargetScan.TargetFitTypeIdColumn] = value; } }
            public double TargetHeight { get { return Field<double>(this, this.tableTargetScan.TargetHeightColumn); } set { this[this.tableTargetScan.TargetHeightColumn] = value; } }
            public double TargetDiameter { get { return Field<double>(this, this.tableTargetScan.TargetDiameterColumn); } set { this[this.tableTargetScan.TargetDiameterColumn] = value; } }
            /// <summary>
            /// CenterCoordinateId, PlaneDistance and TargetAngle may be empty; each has an
            /// Is...Null test below.
            /// </summary>
            public Guid CenterCoordinateId { get { return Field<Guid>(this, this.tableTargetScan.CenterCoordinateIdColumn); } set { this[this.tableTargetScan.CenterCoordinateIdColumn] = value; } }
            public double TargetOffset { get { return Field<double>(this, this.tableTargetScan.TargetOffsetColumn); } set { this[this.tableTargetScan.TargetOffsetColumn] = value; } }
            public double PlaneDistance { get { return Field<double>(this, this.tableTargetScan.PlaneDistanceColumn); } set { this[this.tableTargetScan.PlaneDistanceColumn] = value; } }
            public double TargetAngle { get { return Field<double>(this, this.tableTargetScan.TargetAngleColumn); } set { this[this.tableTargetScan.TargetAngleColumn] = value; } }

            /// <summary>
            /// True when CenterCoordinateId holds DBNull.
            /// </summary>
            public bool IsCenterCoordinateIdNull() { return this.IsNull(this.tableTargetScan.CenterCoordinateIdColumn); }
            /// <summary>
            /// Convert.DBNull is DBNull.Value, so this empties the cell. The CenterCoordinateId
            /// getter then throws until a value is written again.
            /// </summary>
            public void SetCenterCoordinateIdNull() { this[this.tableTargetScan.CenterCoordinateIdColumn] = Convert.DBNull; }
            /// <summary>
            /// True when PlaneDistance holds DBNull.
            /// </summary>
            public bool IsPlaneDistanceNull() { return this.IsNull(this.tableTargetScan.PlaneDistanceColumn); }
            /// <summary>
            /// Empties the PlaneDistance cell.
            /// </summary>
            public void SetPlaneDistanceNull() { this[this.tableTargetScan.PlaneDistanceColumn] = Convert.DBNull; }
            /// <summary>
            /// True when TargetAngle holds DBNull.
            /// </summary>
            public bool IsTargetAngleNull() { return this.IsNull(this.tableTargetScan.TargetAngleColumn); }
            /// <summary>
            /// Empties the TargetAngle cell.
            /// </summary>
            public void SetTargetAngleNull() { this[this.tableTargetScan.TargetAngleColumn] = Convert.DBNull; }
        }

        public partial class FishEyePictureDataTable : TypedTableBase<FishEyePictureRow> {

            /// <summary>
            /// Builds the fifteen FishEyePicture columns. No key or unique constraint is declared.
            /// </summary>
            public FishEyePictureDataTable() {
                this.TableName = "FishEyePicture";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// The first twelve columns share names and types with Picture. RKin, VCam and
            /// IsCamOriCalib follow them.
            /// </summary>
            public DataColumn ResultIdColumn { get; private set; }
            public DataColumn PictureIndexColumn { get; private set; }
            public DataColumn TimestampColumn { get; private set; }
            public DataColumn CenterAzColumn { get; private set; }
            public DataColumn CenterElColumn { get; private set; }
            public DataColumn ExposureTimeColumn { get; private set; }
            public DataColumn BlobSliceIdColumn { get; private set; }
            public DataColumn ImageWidthColumn { get; private set; }
            public DataColumn ImageHeightColumn { get; private set; }
            public DataColumn CaptureFaceColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn IsCompressedColumn { get; private set; }
            public DataColumn RKinColumn { get; private set; }
            public DataColumn VCamColumn { get; private set; }
            public DataColumn IsCamOriCalibColumn { get; private set; }

            /// <summary>
            /// Positions 0 (result) and 6 (blob slice) come from parent rows. The other thirteen
            /// values are stored in argument order, ending with RKin, VCam and IsCamOriCalib at 12
            /// to 14.
            /// </summary>
            public FishEyePictureRow AddFishEyePictureRow(ResultRow parentResultRowByFK_Result_FishEyePicture, int PictureIndex, long Timestamp, double CenterAz, double CenterEl, double ExposureTime, BlobSliceRow parentBlobSliceRowByFK_BlobSlice_FishEyePicture, int ImageWidth, int ImageHeight, int CaptureFace, string Name, bool IsCompressed, string RKin, string VCam, bool IsCamOriCalib) {
                FishEyePictureRow rowFishEyePictureRow = ((FishEyePictureRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { null, PictureIndex, Timestamp, CenterAz, CenterEl, ExposureTime, null, ImageWidth, ImageHeight, CaptureFace, Name, IsCompressed, RKin, VCam, IsCamOriCalib };
                if ((parentResultRowByFK_Result_FishEyePicture != null)) {
                    // Position 0 of a ResultRow is its ResultId.
                    columnValuesArray[0] = parentResultRowByFK_Result_FishEyePicture[0];
                }
                if ((parentBlobSliceRowByFK_BlobSlice_FishEyePicture != null)) {
                    // Position 0 of a BlobSliceRow is its BlobSliceId, stored at position 6.
                    columnValuesArray[6] = parentBlobSliceRowByFK_BlobSlice_FishEyePicture[0];
                }
                rowFishEyePictureRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowFishEyePictureRow);
                return rowFishEyePictureRow;
            }

            internal void InitVars() {
                this.ResultIdColumn = base.Columns["ResultId"];
                this.PictureIndexColumn = base.Columns["PictureIndex"];
                this.TimestampColumn = base.Columns["Timestamp"];
                this.CenterAzColumn = base.Columns["CenterAz"];
                this.CenterElColumn = base.Columns["CenterEl"];
                this.ExposureTimeColumn = base.Columns["ExposureTime"];
                this.BlobSliceIdColumn = base.Columns["BlobSliceId"];
                this.ImageWidthColumn = base.Columns["ImageWidth"];
                this.ImageHeightColumn = base.Columns["ImageHeight"];
                this.CaptureFaceColumn = base.Columns["CaptureFace"];
                this.NameColumn = base.Columns["Name"];
                this.IsCompressedColumn = base.Columns["IsCompressed"];
                this.RKinColumn = base.Columns["RKin"];
                this.VCamColumn = base.Columns["VCam"];
                this.IsCamOriCalibColumn = base.Columns["IsCamOriCalib"];
            }

            private void InitClass() {
                this.ResultIdColumn = base.Columns.Add("ResultId", typeof(Guid));
                this.PictureIndexColumn = base.Columns.Add("PictureIndex", typeof(int));
                // Timestamp is typeof(long), as in Picture.
                this.TimestampColumn = base.Columns.Add("Timestamp", typeof(long));
                this.CenterAzColumn = base.Columns.Add("CenterAz", typeof(double));
                this.CenterElColumn = base.Columns.Add("CenterEl", typeof(double));
                this.ExposureTimeColumn = base.Columns.Add("ExposureTime", typeof(double));
                this.BlobSliceIdColumn = base.Columns.Add("BlobSliceId", typeof(Guid));
                this.ImageWidthColumn = base.Columns.Add("ImageWidth", typeof(int));
                this.ImageHeightColumn = base.Columns.Add("ImageHeight", typeof(int));
                this.CaptureFaceColumn = base.Columns.Add("CaptureFace", typeof(int));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.IsCompressedColumn = base.Columns.Add("IsCompressed", typeof(bool));
                // RKin and VCam are string columns and are stored as given.
                this.RKinColumn = base.Columns.Add("RKin", typeof(string));
                this.VCamColumn = base.Columns.Add("VCam", typeof(string));
                this.IsCamOriCalibColumn = base.Columns.Add("IsCamOriCalib", typeof(bool));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new FishEyePictureRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(FishEyePictureRow);
            }
        }

        public partial class FishEyePictureRow : DataRow {

            private FishEyePictureDataTable tableFishEyePicture;

            internal FishEyePictureRow(DataRowBuilder rb) : base(rb) {
                this.tableFishEyePicture = ((FishEyePictureDataTable)(this.Table));
            }

            public Guid ResultId { get { return Field<Guid>(this, this.tableFishEyePicture.ResultIdColumn); } set { this[this.tableFishEyePicture.ResultIdColumn] = value; } }
            public int PictureIndex { get { return Field<int>(this, this.tableFishEyePicture.PictureIndexColumn); } set { this[this.tableFishEyePicture.PictureIndexColumn] = value; } }
            /// <summary>
            /// Unboxed as long through Field.
            /// </summary>
            public long Timestamp { get { return Field<long>(this, this.tableFishEyePicture.TimestampColumn); } set { this[this.tableFishEyePicture.TimestampColumn] = value; } }
            public double CenterAz { get { return Field<double>(this, this.tableFishEyePicture.CenterAzColumn); } set { this[this.tableFishEyePicture.CenterAzColumn] = value; } }
            public double CenterEl { get { return Field<double>(this, this.tableFishEyePicture.CenterElColumn); } set { this[this.tableFishEyePicture.CenterElColumn] = value; } }
            public double ExposureTime { get { return Field<double>(this, this.tableFishEyePicture.ExposureTimeColumn); } set { this[this.tableFishEyePicture.ExposureTimeColumn] = value; } }
            public Guid BlobSliceId { get { return Field<Guid>(this, this.tableFishEyePicture.BlobSliceIdColumn); } set { this[this.tableFishEyePicture.BlobSliceIdColumn] = value; } }
            public int ImageWidth { get { return Field<int>(this, this.tableFishEyePicture.ImageWidthColumn); } set { this[this.tableFishEyePicture.ImageWidthColumn] = value; } }
            public int ImageHeight { get { return Field<int>(this, this.tableFishEyePicture.ImageHeightColumn); } set { this[this.tableFishEyePicture.ImageHeightColumn] = value; } }
            public int CaptureFace { get { return Field<int>(this, this.tableFishEyePicture.CaptureFaceColumn); } set { this[this.tableFishEyePicture.CaptureFaceColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tableFishEyePicture.NameColumn); } set { this[this.tableFishEyePicture.NameColumn] = value; } }
            public bool IsCompressed { get { return Field<bool>(this, this.tableFishEyePicture.IsCompressedColumn); } set { this[this.tableFishEyePicture.IsCompressedColumn] = value; } }
            /// <summary>
            /// Read through Field, so an empty cell throws instead of returning null.
            /// </summary>
            public string RKin { get { return Field<string>(this, this.tableFishEyePicture.RKinColumn); } set { this[this.tableFishEyePicture.RKinColumn] = value; } }
            public string VCam { get { return Field<string>(this, this.tableFishEyePicture.VCamColumn); } set { this[this.tableFishEyePicture.VCamColumn] = value; } }
            public bool IsCamOriCalib { get { return Field<bool>(this, this.tableFishEyePicture.IsCamOriCalibColumn); } set { this[this.tableFishEyePicture.IsCamOriCalibColumn] = value; } }

            /// <summary>
            /// True when no blob slice was attached.
            /// </summary>
            public bool IsBlobSliceIdNull() { return this.IsNull(this.tableFishEyePicture.BlobSliceIdColumn); }

            /// <summary>
            /// Follows FK_BlobSlice_FishEyePicture to the BlobSlice row with the same id. Returns
            /// null when the cell is empty or nothing matches.
            /// </summary>
            public BlobSliceRow BlobSliceRow {
                get { return ((BlobSliceRow)(this.GetParentRow(this.Table.ParentRelations["FK_BlobSlice_FishEyePicture"]))); }
            }
        }

        public partial class TraverseDataTable : TypedTableBase<TraverseRow> {

            /// <summary>
            /// Builds the fourteen Traverse columns with TraverseId as the primary key.
            /// </summary>
            public TraverseDataTable() {
                this.TableName = "Traverse";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// TraverseId is the key. ProjectId is filled from a ProjectRow by AddTraverseRow.
            /// </summary>
            public DataColumn TraverseIdColumn { get; private set; }
            public DataColumn TimestampColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn DescriptionColumn { get; private set; }
            public DataColumn CreatorColumn { get; private set; }
            public DataColumn ProjectIdColumn { get; private set; }
            public DataColumn CurrentStationIdxColumn { get; private set; }
            public DataColumn StateColumn { get; private set; }
            public DataColumn DistanceColumn { get; private set; }
            public DataColumn DeltaNorthingColumn { get; private set; }
            public DataColumn DeltaEastingColumn { get; private set; }
            public DataColumn DeltaHeightColumn { get; private set; }
            public DataColumn AdjustedDistanceColumn { get; private set; }
            public DataColumn DeltaAzColumn { get; private set; }

            /// <summary>
            /// Only the project comes from a parent row, at position 5. The other thirteen values
            /// are stored in argument order.
            /// </summary>
            public TraverseRow AddTraverseRow(Guid TraverseId, DateTime Timestamp, string Name, string Description, string Creator, ProjectRow parentProjectRowByFK_Project_Traverse, int CurrentStationIdx, int State, double Distance, double DeltaNorthing, double DeltaEasting, double DeltaHeight, double AdjustedDistance, double DeltaAz) {
                TraverseRow rowTraverseRow = ((TraverseRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { TraverseId, Timestamp, Name, Description, Creator, null, CurrentStationIdx, State, Distance, DeltaNorthing, DeltaEasting, DeltaHeight, AdjustedDistance, DeltaAz };
                if ((parentProjectRowByFK_Project_Traverse != null)) {
                    // Position 0 of a ProjectRow is its ProjectId.
                    columnValuesArray[5] = parentProjectRowByFK_Project_Traverse[0];
                }
                rowTraverseRow.ItemArray = columnValuesArray;
                // A repeated TraverseId makes Rows.Add throw ConstraintException.
                this.Rows.Add(rowTraverseRow);
                return rowTraverseRow;
            }

            internal void InitVars() {
                this.TraverseIdColumn = base.Columns["TraverseId"];
                this.TimestampColumn = base.Columns["Timestamp"];
                this.NameColumn = base.Columns["Name"];
                this.DescriptionColumn = base.Columns["Description"];
                this.CreatorColumn = base.Columns["Creator"];
                this.ProjectIdColumn = base.Columns["ProjectId"];
                this.CurrentStationIdxColumn = base.Columns["CurrentStationIdx"];
                this.StateColumn = base.Columns["State"];
                this.DistanceColumn = base.Columns["Distance"];
                this.DeltaNorthingColumn = base.Columns["DeltaNorthing"];
                this.DeltaEastingColumn = base.Columns["DeltaEasting"];
                this.DeltaHeightColumn = base.Columns["DeltaHeight"];
                this.AdjustedDistanceColumn = base.Columns["AdjustedDistance"];
                this.DeltaAzColumn = base.Columns["DeltaAz"];
            }

            private void InitClass() {
                this.TraverseIdColumn = base.Columns.Add("TraverseId", typeof(Guid));
                this.TimestampColumn = base.Columns.Add("Timestamp", typeof(DateTime));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.DescriptionColumn = base.Columns.Add("Description", typeof(string));
                this.CreatorColumn = base.Columns.Add("Creator", typeof(string));
                this.ProjectIdColumn = base.Columns.Add("ProjectId", typeof(Guid));
                this.CurrentStationIdxColumn = base.Columns.Add("CurrentStationIdx", typeof(int));
                this.StateColumn = base.Columns.Add("State", typeof(int));
                this.DistanceColumn = base.Columns.Add("Distance", typeof(double));
                this.DeltaNorthingColumn = base.Columns.Add("DeltaNorthing", typeof(double));
                this.DeltaEastingColumn = base.Columns.Add("DeltaEasting", typeof(double));
                this.DeltaHeightColumn = base.Columns.Add("DeltaHeight", typeof(double));
                this.AdjustedDistanceColumn = base.Columns.Add("AdjustedDistance", typeof(double));
                this.DeltaAzColumn = base.Columns.Add("DeltaAz", typeof(double));
                // Primary key on TraverseId, non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.TraverseIdColumn }, true));
                this.TraverseIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new TraverseRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(TraverseRow);
            }
        }

        public partial class TraverseRow : DataRow {

            private TraverseDataTable tableTraverse;

            internal TraverseRow(DataRowBuilder rb) : base(rb) {
                this.tableTraverse = ((TraverseDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid TraverseId { get { return ((Guid)(this[this.tableTraverse.TraverseIdColumn])); } set { this[this.tableTraverse.TraverseIdColumn] = value; } }
            public DateTime Timestamp { get { return Field<DateTime>(this, this.tableTraverse.TimestampColumn); } set { this[this.tableTraverse.TimestampColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tableTraverse.NameColumn); } set { this[this.tableTraverse.NameColumn] = value; } }
            public string Description { get { return Field<string>(this, this.tableTraverse.DescriptionColumn); } set { this[this.tableTraverse.DescriptionColumn] = value; } }
            public string Creator { get { return Field<string>(this, this.tableTraverse.CreatorColumn); } set { this[this.tableTraverse.CreatorColumn] = value; } }
            public Guid ProjectId { get { return Field<Guid>(this, this.tableTraverse.ProjectIdColumn); } set { this[this.tableTraverse.ProjectIdColumn] = value; } }
            /// <summary>
            /// CurrentStationIdx and State are plain ints; no range is checked here.
            /// </summary>
            public int CurrentStationIdx { get { return Field<int>(this, this.tableTraverse.CurrentStationIdxColumn); } set { this[this.tableTraverse.CurrentStationIdxColumn] = value; } }
            public int State { get { return Field<int>(this, this.tableTraverse.StateColumn); } set { this[this.tableTraverse.StateColumn] = value; } }
            public double Distance { get { return Field<double>(this, this.tableTraverse.DistanceColumn); } set { this[this.tableTraverse.DistanceColumn] = value; } }
            public double DeltaNorthing { get { return Field<double>(this, this.tableTraverse.DeltaNorthingColumn); } set { this[this.tableTraverse.DeltaNorthingColumn] = value; } }
            public double DeltaEasting { get { return Field<double>(this, this.tableTraverse.DeltaEastingColumn); } set { this[this.tableTraverse.DeltaEastingColumn] = value; } }
            public double DeltaHeight { get { return Field<double>(this, this.tableTraverse.DeltaHeightColumn); } set { this[this.tableTraverse.DeltaHeightColumn] = value; } }
            public double AdjustedDistance { get { return Field<double>(this, this.tableTraverse.AdjustedDistanceColumn); } set { this[this.tableTraverse.AdjustedDistanceColumn] = value; } }
            public double DeltaAz { get { return Field<double>(this, this.tableTraverse.DeltaAzColumn); } set { this[this.tableTraverse.DeltaAzColumn] = value; } }
        }

        public partial class TraverseSetupRow : DataRow {

            /// <summary>
            /// Typed reference to the owning table, cached once for the column properties below.
            /// </summary>
            private TraverseSetupDataTable tableTraverseSetup;

            /// <summary>
            /// The row's table is a TraverseSetupDataTable when that table creates the row, so the
            /// cast holds.
            /// </summary>
            internal TraverseSetupRow(DataRowBuilder rb) : base(rb) {
                this.tableTraverseSetup = ((TraverseSetupDataTable)(this.Table));
            }

            /// <summary>
            /// TraverseId and StationIdx use a plain cast instead of Field, so an empty cell
            /// surfaces as InvalidCastException, not StrongTypingException.
            /// </summary>
            public Guid TraverseId { get { return ((Guid)(this[this.tableTraverseSetup.TraverseIdColumn])); } set { this[this.tableTraverseSetup.TraverseIdColumn] = value; } }
            public int StationIdx { get { return ((int)(this[this.tableTraverseSetup.StationIdxColumn])); } set { this[this.tableTraverseSetup.StationIdxColumn] = value; } }
            /// <summary>
            /// Read through Field, so an empty SetupId throws StrongTypingException.
            /// </summary>
            public Guid SetupId { get { return Field<Guid>(this, this.tableTraverseSetup.SetupIdColumn); } set { this[this.tableTraverseSetup.SetupIdColumn] = value; } }
            public bool CanClose { get { return Field<bool>(this, this.tableTraverseSetup.CanCloseColumn); } set { this[this.tableTraverseSetup.CanCloseColumn] = value; } }
            public Guid ForesightResultId { get { return Field<Guid>(this, this.tableTraverseSetup.ForesightResultIdColumn); } set { this[this.tableTraverseSetup.ForesightResultIdColumn] = value; } }
            public bool IsModifiedStation { get { return Field<bool>(this, this.tableTraverseSetup.IsModifiedStationColumn); } set { this[this.tableTraverseSetup.IsModifiedStationColumn] = value; } }
            /// <summary>
            /// OrgCoordinateId may be empty; test IsOrgCoordinateIdNull first.
            /// </summary>
            public Guid OrgCoordinateId { get { return Field<Guid>(this, this.tableTraverseSetup.OrgCoordinateIdColumn); } set { this[this.tableTraverseSetup.OrgCoordinateIdColumn] = value; } }

            /// <summary>
            /// True when OrgCoordinateId holds DBNull.
            /// </summary>
            public bool IsOrgCoordinateIdNull() { return this.IsNull(this.tableTraverseSetup.OrgCoordinateIdColumn); }
        }

        /// <summary>
        /// Handler signature for TraverseSetup row events: the sender plus a
        /// TraverseSetupRowChangeEvent.
        /// </summary>
        public delegate void TraverseSetupRowChangeEventHandler(object sender, TraverseSetupRowChangeEvent e);

        /// <summary>
        /// Event data fixed at construction. Row and Action have private setters.
        /// </summary>
        public class TraverseSetupRowChangeEvent : EventArgs {

            /// <summary>
            /// Stores the row and the action as given, without checks.
            /// </summary>
            public TraverseSetupRowChangeEvent(TraverseSetupRow row, DataRowAction action) {
                this.Row = row;
                this.Action = action;
            }

            public TraverseSetupRow Row { get; private set; }

            public DataRowAction Action { get; private set; }
        }

        public partial class UserIntensityMapDataTable : TypedTableBase<UserIntensityMapRow> {

            /// <summary>
            /// Builds the five UserIntensityMap columns with UserIntensityMapId as the primary key.
            /// </summary>
            public UserIntensityMapDataTable() {
                this.TableName = "UserIntensityMap";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// The four coordinate columns are floats, not doubles.
            /// </summary>
            public DataColumn UserIntensityMapIdColumn { get; private set; }
            public DataColumn X1Column { get; private set; }
            public DataColumn Y1Column { get; private set; }
            public DataColumn X2Column { get; private set; }
            public DataColumn Y2Column { get; private set; }

            /// <summary>
            /// No parent rows. The float parameters box as float, which matches the column type.
            /// </summary>
            public UserIntensityMapRow AddUserIntensityMapRow(Guid UserIntensityMapId, float X1, float Y1, float X2, float Y2) {
                UserIntensityMapRow rowUserIntensityMapRow = ((UserIntensityMapRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { UserIntensityMapId, X1, Y1, X2, Y2 };
                rowUserIntensityMapRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowUserIntensityMapRow);
                return rowUserIntensityMapRow;
            }

            internal void InitVars() {
                this.UserIntensityMapIdColumn = base.Columns["UserIntensityMapId"];
                this.X1Column = base.Columns["X1"];
                this.Y1Column = base.Columns["Y1"];
                this.X2Column = base.Columns["X2"];
                this.Y2Column = base.Columns["Y2"];
            }

            private void InitClass() {
                this.UserIntensityMapIdColumn = base.Columns.Add("UserIntensityMapId", typeof(Guid));
                // X1 to Y2 are typeof(float), so Field<float> reads them; Field<double> would
                // throw InvalidCastException.
                this.X1Column = base.Columns.Add("X1", typeof(float));
                this.Y1Column = base.Columns.Add("Y1", typeof(float));
                this.X2Column = base.Columns.Add("X2", typeof(float));
                this.Y2Column = base.Columns.Add("Y2", typeof(float));
                // Primary key on UserIntensityMapId, non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.UserIntensityMapIdColumn }, true));
                this.UserIntensityMapIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new UserIntensityMapRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(UserIntensityMapRow);
            }
        }

        public partial class UserIntensityMapRow : DataRow {

            private UserIntensityMapDataTable tableUserIntensityMap;

            internal UserIntensityMapRow(DataRowBuilder rb) : base(rb) {
                this.tableUserIntensityMap = ((UserIntensityMapDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid UserIntensityMapId { get { return ((Guid)(this[this.tableUserIntensityMap.UserIntensityMapIdColumn])); } set { this[this.tableUserIntensityMap.UserIntensityMapIdColumn] = value; } }
            public float X1 { get { return Field<float>(this, this.tableUserIntensityMap.X1Column); } set { this[this.tableUserIntensityMap.X1Column] = value; } }
            public float Y1 { get { return Field<float>(this, this.tableUserIntensityMap.Y1Column); } set { this[this.tableUserIntensityMap.Y1Column] = value; } }
            public float X2 { get { return Field<float>(this, this.tableUserIntensityMap.X2Column); } set { this[this.tableUserIntensityMap.X2Column] = value; } }
            public float Y2 { get { return Field<float>(this, this.tableUserIntensityMap.Y2Column); } set { this[this.tableUserIntensityMap.Y2Column] = value; } }
        }

        public partial class EnvironmentalCorrectionDataTable : TypedTableBase<EnvironmentalCorrectionRow> {

            /// <summary>
            /// Builds the eight EnvironmentalCorrection columns with EnvironmentalCorrectionId as
            /// the primary key.
            /// </summary>
            public EnvironmentalCorrectionDataTable() {
                this.TableName = "EnvironmentalCorrection";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// EnvironmentalCorrectionId, column 0, is what AddResultRow copies into position 28 of
            /// a Result row.
            /// </summary>
            public DataColumn EnvironmentalCorrectionIdColumn { get; private set; }
            public DataColumn TemperatureColumn { get; private set; }
            public DataColumn PressureColumn { get; private set; }
            public DataColumn GroundHeightColumn { get; private set; }
            public DataColumn UserDefCorrectionColumn { get; private set; }
            public DataColumn AtmosphericCorrectionColumn { get; private set; }
            public DataColumn GeometricCorrectionColumn { get; private set; }
            public DataColumn ApplyGeometricToScansColumn { get; private set; }

            /// <summary>
            /// No parent rows; the eight values are stored in argument order. A repeated id makes
            /// Rows.Add throw ConstraintException.
            /// </summary>
            public EnvironmentalCorrectionRow AddEnvironmentalCorrectionRow(Guid EnvironmentalCorrectionId, double Temperature, double Pressure, double GroundHeight, double UserDefCorrection, double AtmosphericCorrection, double GeometricCorrection, bool ApplyGeometricToScans) {
                EnvironmentalCorrectionRow rowEnvironmentalCorrectionRow = ((EnvironmentalCorrectionRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { EnvironmentalCorrectionId, Temperature, Pressure, GroundHeight, UserDefCorrection, AtmosphericCorrection, GeometricCorrection, ApplyGeometricToScans };
                rowEnvironmentalCorrectionRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowEnvironmentalCorrectionRow);
                return rowEnvironmentalCorrectionRow;
            }

            internal void InitVars() {
                this.EnvironmentalCorrectionIdColumn = base.Columns["EnvironmentalCorrectionId"];
                this.TemperatureColumn = base.Columns["Temperature"];
                this.PressureColumn = base.Columns["Pressure"];
                this.GroundHeightColumn = base.Columns["GroundHeight"];
                this.UserDefCorrectionColumn = base.Columns["UserDefCorrection"];
                this.AtmosphericCorrectionColumn = base.Columns["AtmosphericCorrection"];
                this.GeometricCorrectionColumn = base.Columns["GeometricCorrection"];
                this.ApplyGeometricToScansColumn = base.Columns["ApplyGeometricToScans"];
            }

            private void InitClass() {
                this.EnvironmentalCorrectionIdColumn = base.Columns.Add("EnvironmentalCorrectionId", typeof(Guid));
                this.TemperatureColumn = base.Columns.Add("Temperature", typeof(double));
                this.PressureColumn = base.Columns.Add("Pressure", typeof(double));
                this.GroundHeightColumn = base.Columns.Add("GroundHeight", typeof(double));
                this.UserDefCorrectionColumn = base.Columns.Add("UserDefCorrection", typeof(double));
                this.AtmosphericCorrectionColumn = base.Columns.Add("AtmosphericCorrection", typeof(double));
                this.GeometricCorrectionColumn = base.Columns.Add("GeometricCorrection", typeof(double));
                this.ApplyGeometricToScansColumn = base.Columns.Add("ApplyGeometricToScans", typeof(bool));
                // Primary key on EnvironmentalCorrectionId, non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.EnvironmentalCorrectionIdColumn }, true));
                this.EnvironmentalCorrectionIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new EnvironmentalCorrectionRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(EnvironmentalCorrectionRow);
            }
        }

        public partial class EnvironmentalCorrectionRow : DataRow {

            private EnvironmentalCorrectionDataTable tableEnvironmentalCorrection;

            internal EnvironmentalCorrectionRow(DataRowBuilder rb) : base(rb) {
                this.tableEnvironmentalCorrection = ((EnvironmentalCorrectionDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid EnvironmentalCorrectionId { get { return ((Guid)(this[this.tableEnvironmentalCorrection.EnvironmentalCorrectionIdColumn])); } set { this[this.tableEnvironmentalCorrection.EnvironmentalCorrectionIdColumn] = value; } }
            /// <summary>
            /// The correction values are doubles read through Field; an empty cell throws
            /// StrongTypingException.
            /// </summary>
            public double Temperature { get { return Field<double>(this, this.tableEnvironmentalCorrection.TemperatureColumn); } set { this[this.tableEnvironmentalCorrection.TemperatureColumn] = value; } }
            public double Pressure { get { return Field<double>(this, this.tableEnvironmentalCorrection.PressureColumn); } set { this[this.tableEnvironmentalCorrection.PressureColumn] = value; } }
            public double GroundHeight { get { return Field<double>(this, this.tableEnvironmentalCorrection.GroundHeightColumn); } set { this[this.tableEnvironmentalCorrection.GroundHeightColumn] = value; } }
            public double UserDefCorrection { get { return Field<double>(this, this.tableEnvironmentalCorrection.UserDefCorrectionColumn); } set { this[this.tableEnvironmentalCorrection.UserDefCorrectionColumn] = value; } }
            public double AtmosphericCorrection { get { return Field<double>(this, this.tableEnvironmentalCorrection.AtmosphericCorrectionColumn); } set { this[this.tableEnvironmentalCorrection.AtmosphericCorrectionColumn] = value; } }
            public double GeometricCorrection { get { return Field<double>(this, this.tableEnvironmentalCorrection.GeometricCorrectionColumn); } set { this[this.tableEnvironmentalCorrection.GeometricCorrectionColumn] = value; } }
            public bool ApplyGeometricToScans { get { return Field<bool>(this, this.tableEnvironmentalCorrection.ApplyGeometricToScansColumn); } set { this[this.tableEnvironmentalCorrection.ApplyGeometricToScansColumn] = value; } }
        }

        public partial class ActivityDataTable : TypedTableBase<ActivityRow> {

            /// <summary>
            /// Builds the thirty-four Activity columns with ActivityId as the primary key.
            /// </summary>
            public ActivityDataTable() {
                this.TableName = "Activity";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ActivityId, column 0, is what AddActivityGroupMemberRow copies from an ActivityRow.
            /// </summary>
            public DataColumn ActivityIdColumn { get; private set; }
            public DataColumn ActivityTypeIdColumn { get; private set; }
            public DataColumn AzimuthCenterColumn { get; private set; }
            public DataColumn AzimuthCenterDeviationColumn { get; private set; }
            public DataColumn AzimuthRangeColumn { get; private set; }
            public DataColumn ElevationCenterColumn { get; private set; }
            public DataColumn ElevationCenterDeviationColumn { get; private set; }
            public DataColumn ElevationRangeColumn { get; private set; }
            public DataColumn EstimatedDistanceColumn { get; private set; }
            public DataColumn IsTiltCompEnabledColumn { get; private set; }
            public DataColumn ModeIdColumn { get; private set; }
            public DataColumn NoOfLinesHorizontalColumn { get; private set; }
            public DataColumn NoOfLinesVerticalColumn { get; private set; }
            public DataColumn PictureExposureTimeColumn { get; private set; }
            public DataColumn PictureHeightColumn { get; private set; }
            public DataColumn PictureWidthColumn { get; private set; }
            public DataColumn PointIdColumn { get; private set; }
            public DataColumn ResolutionDistanceColumn { get; private set; }
            public DataColumn ResolutionHorizontalColumn { get; private set; }
            public DataColumn ResolutionVerticalColumn { get; private set; }
            public DataColumn TargetDiameterColumn { get; private set; }
            public DataColumn TargetFitTypeIdColumn { get; private set; }
            public DataColumn TargetHeightColumn { get; private set; }
            public DataColumn TargetIdColumn { get; private set; }
            public DataColumn TargetOffsetColumn { get; private set; }
            public DataColumn TargetTypeNameColumn { get; private set; }
            public DataColumn UserFieldOfViewTypeColumn { get; private set; }
            public DataColumn UserResolutionTypeColumn { get; private set; }
            public DataColumn PictureWhiteBalanceColumn { get; private set; }
            public DataColumn EnvironmentalCorrectionIdColumn { get; private set; }
            public DataColumn DoubleScanColumn { get; private set; }
            public DataColumn ApplyRangeFilterColumn { get; private set; }
            public DataColumn MinimumRangeColumn { get; private set; }
            public DataColumn MaximumRangeColumn { get; private set; }

            /// <summary>
            /// Adds a row built beforehand, normally one from NewActivityRow. Rows.Add checks the
            /// ActivityId key, so a repeated id throws ConstraintException and an empty one throws
            /// NoNullAllowedException.
            /// </summary>
            public void AddActivityRow(ActivityRow row) {
                this.Rows.Add(row);
            }

            internal void InitVars() {
                this.ActivityIdColumn = base.Columns["ActivityId"];
                this.ActivityTypeIdColumn = base.Columns["ActivityTypeId"];
                this.AzimuthCenterColumn = base.Columns["AzimuthCenter"];
                this.AzimuthCenterDeviationColumn = base.Columns["AzimuthCenterDeviation"];
                this.AzimuthRangeColumn = base.Columns["AzimuthRange"];
                this.ElevationCenterColumn = base.Columns["ElevationCenter"];
                this.ElevationCenterDeviationColumn = base.Columns["ElevationCenterDeviation"];
                this.ElevationRangeColumn = base.Columns["ElevationRange"];
                this.EstimatedDistanceColumn = base.Columns["EstimatedDistance"];
                this.IsTiltCompEnabledColumn = base.Columns["IsTiltCompEnabled"];
                this.ModeIdColumn = base.Columns["ModeId"];
                this.NoOfLinesHorizontalColumn = base.Columns["NoOfLinesHorizontal"];
                this.NoOfLinesVerticalColumn = base.Columns["NoOfLinesVertical"];
                this.PictureExposureTimeColumn = base.Columns["PictureExposureTime"];
                this.PictureHeightColumn = base.Columns["PictureHeight"];
                this.PictureWidthColumn = base.Columns["PictureWidth"];
                this.PointIdColumn = base.Columns["PointId"];
                this.ResolutionDistanceColumn = base.Columns["ResolutionDistance"];
                this.ResolutionHorizontalColumn = base.Columns["ResolutionHorizontal"];
                this.ResolutionVerticalColumn = base.Columns["ResolutionVertical"];
                this.TargetDiameterColumn = base.Columns["TargetDiameter"];
                this.TargetFitTypeIdColumn = base.Columns["TargetFitTypeId"];
                this.TargetHeightColumn = base.Columns["TargetHeight"];
                this.TargetIdColumn = base.Columns["TargetId"];
                this.TargetOffsetColumn = base.Columns["TargetOffset"];
                this.TargetTypeNameColumn = base.Columns["TargetTypeName"];
                this.UserFieldOfViewTypeColumn = base.Columns["UserFieldOfViewType"];
                this.UserResolutionTypeColumn = base.Columns["UserResolutionType"];
                this.PictureWhiteBalanceColumn = base.Columns["PictureWhiteBalance"];
                this.EnvironmentalCorrectionIdColumn = base.Columns["EnvironmentalCorrectionId"];
                this.DoubleScanColumn = base.Columns["DoubleScan"];
                this.ApplyRangeFilterColumn = base.Columns["ApplyRangeFilter"];
                this.MinimumRangeColumn = base.Columns["MinimumRange"];
                this.MaximumRangeColumn = base.Columns["MaximumRange"];
            }

            /// <summary>
            /// Only ActivityId is non-null, so every other cell may be empty when the row is added.
            /// </summary>
            private void InitClass() {
                this.ActivityIdColumn = base.Columns.Add("ActivityId", typeof(Guid));
                this.ActivityTypeIdColumn = base.Columns.Add("ActivityTypeId", typeof(int));
                this.AzimuthCenterColumn = base.Columns.Add("AzimuthCenter", typeof(double));
                this.AzimuthCenterDeviationColumn = base.Columns.Add("AzimuthCenterDeviation", typeof(double));
                this.AzimuthRangeColumn = base.Columns.Add("AzimuthRange", typeof(double));
                this.ElevationCenterColumn = base.Columns.Add("ElevationCenter", typeof(double));
                this.ElevationCenterDeviationColumn = base.Columns.Add("ElevationCenterDeviation", typeof(double));
                this.ElevationRangeColumn = base.Columns.Add("ElevationRange", typeof(double));
                this.EstimatedDistanceColumn = base.Columns.Add("EstimatedDistance", typeof(double));
                this.IsTiltCompEnabledColumn = base.Columns.Add("IsTiltCompEnabled", typeof(bool));
                this.ModeIdColumn = base.Columns.Add("ModeId", typeof(int));
                this.NoOfLinesHorizontalColumn = base.Columns.Add("NoOfLinesHorizontal", typeof(int));
                this.NoOfLinesVerticalColumn = base.Columns.Add("NoOfLinesVertical", typeof(int));
                this.PictureExposureTimeColumn = base.Columns.Add("PictureExposureTime", typeof(double));
                this.PictureHeightColumn = base.Columns.Add("PictureHeight", typeof(int));
                this.PictureWidthColumn = base.Columns.Add("PictureWidth", typeof(int));
                this.PointIdColumn = base.Columns.Add("PointId", typeof(Guid));
                this.ResolutionDistanceColumn = base.Columns.Add("ResolutionDistance", typeof(double));
                this.ResolutionHorizontalColumn = base.Columns.Add("ResolutionHorizontal", typeof(double));
                this.ResolutionVerticalColumn = base.Columns.Add("ResolutionVertical", typeof(double));
                this.TargetDiameterColumn = base.Columns.Add("TargetDiameter", typeof(double));
                this.TargetFitTypeIdColumn = base.Columns.Add("TargetFitTypeId", typeof(int));
                this.TargetHeightColumn = base.Columns.Add("TargetHeight", typeof(double));
                this.TargetIdColumn = base.Columns.Add("TargetId", typeof(string));
                this.TargetOffsetColumn = base.Columns.Add("TargetOffset", typeof(double));
                this.TargetTypeNameColumn = base.Columns.Add("TargetTypeName", typeof(string));
                this.UserFieldOfViewTypeColumn = base.Columns.Add("UserFieldOfViewType", typeof(int));
                this.UserResolutionTypeColumn = base.Columns.Add("UserResolutionType", typeof(int));
                this.PictureWhiteBalanceColumn = base.Columns.Add("PictureWhiteBalance", typeof(int));
                this.EnvironmentalCorrectionIdColumn = base.Columns.Add("EnvironmentalCorrectionId", typeof(Guid));
                this.DoubleScanColumn = base.Columns.Add("DoubleScan", typeof(bool));
                this.ApplyRangeFilterColumn = base.Columns.Add("ApplyRangeFilter", typeof(bool));
                this.MinimumRangeColumn = base.Columns.Add("MinimumRange", typeof(double));
                this.MaximumRangeColumn = base.Columns.Add("MaximumRange", typeof(double));
                // Primary key on ActivityId, non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.ActivityIdColumn }, true));
                this.ActivityIdColumn.AllowDBNull = false;
            }

            /// <summary>
            /// Returns a detached row with every cell empty. Set ActivityId and any other fields,
            /// then pass it to AddActivityRow.
            /// </summary>
            public ActivityRow NewActivityRow() {
                return ((ActivityRow)(this.NewRow()));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ActivityRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ActivityRow);
            }
        }

        public partial class ActivityRow : DataRow {

            private ActivityDataTable tableActivity;

            internal ActivityRow(DataRowBuilder rb) : base(rb) {
                this.tableActivity = ((ActivityDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid ActivityId { get { return ((Guid)(this[this.tableActivity.ActivityIdColumn])); } set { this[this.tableActivity.ActivityIdColumn] = value; } }
            public int ActivityTypeId { get { return Field<int>(this, this.tableActivity.ActivityTypeIdColumn); } set { this[this.tableActivity.ActivityTypeIdColumn] = value; } }
            /// <summary>
            /// Most Activity values may be empty and are read through Field. Check the matching
            /// Is...Null method before reading one that may not have been set.
            /// </summary>
            public double AzimuthCenter { get { return Field<double>(this, this.tableActivity.AzimuthCenterColumn); } set { this[this.tableActivity.AzimuthCenterColumn] = value; } }
            public double AzimuthCenterDeviation { get { return Field<double>(this, this.tableActivity.AzimuthCenterDeviationColumn); } set { this[this.tableActivity.AzimuthCenterDeviationColumn] = value; } }
            public double AzimuthRange { get { return Field<double>(this, this.tableActivity.AzimuthRangeColumn); } set { this[this.tableActivity.AzimuthRangeColumn] = value; } }
            public double ElevationCenter { get { return Field<double>(this, this.tableActivity.ElevationCenterColumn); } set { this[this.tableActivity.ElevationCenterColumn] = value; } }
            public double ElevationCenterDeviation { get { return Field<double>(this, this.tableActivity.ElevationCenterDeviationColumn); } set { this[this.tableActivity.ElevationCenterDeviationColumn] = value; } }
            public double ElevationRange { get { return Field<double>(this, this.tableActivity.ElevationRangeColumn); } set { this[this.tableActivity.ElevationRangeColumn] = value; } }
            public double EstimatedDistance { get { return Field<double>(this, this.tableActivity.EstimatedDistanceColumn); } set { this[this.tableActivity.EstimatedDistanceColumn] = value; } }
            public bool IsTiltCompEnabled { get { return Field<bool>(this, this.tableActivity.IsTiltCompEnabledColumn); } set { this[this.tableActivity.IsTiltCompEnabledColumn] = value; } }
            public int ModeId { get { return Field<int>(this, this.tableActivity.ModeIdColumn); } set { this[this.tableActivity.ModeIdColumn] = value; } }
            public int NoOfLinesHorizontal { get { return Field<int>(this, this.tableActivity.NoOfLinesHorizontalColumn); } set { this[this.tableActivity.NoOfLinesHorizontalColumn] = value; } }
            public int NoOfLinesVertical { get { return Field<int>(this, this.tableActivity.NoOfLinesVerticalColumn); } set { this[this.tableActivity.NoOfLinesVerticalColumn] = value; } }
            public double PictureExposureTime { get { return Field<double>(this, this.tableActivity.PictureExposureTimeColumn); } set { this[this.tableActivity.PictureExposureTimeColumn] = value; } }
            public int PictureHeight { get { return Field<int>(this, this.tableActivity.PictureHeightColumn); } set { this[this.tableActivity.PictureHeightColumn] = value; } }
            public int PictureWidth { get { return Field<int>(this, this.tableActivity.PictureWidthColumn); } set { this[this.tableActivity.PictureWidthColumn] = value; } }
            /// <summary>
            /// PointId is read through Field; test IsPointIdNull first.
            /// </summary>
            public Guid PointId { get { return Field<Guid>(this, this.tableActivity.PointIdColumn); } set { this[this.tableActivity.PointIdColumn] = value; } }
            public double ResolutionDistance { get { return Field<double>(this, this.tableActivity.ResolutionDistanceColumn); } set { this[this.tableActivity.ResolutionDistanceColumn] = value; } }
            public double ResolutionHorizontal { get { return Field<double>(this, this.tableActivity.ResolutionHorizontalColumn); } set { this[this.tableActivity.ResolutionHorizontalColumn] = value; } }
            public double ResolutionVertical { get { return Field<double>(this, this.tableActivity.ResolutionVerticalColumn); } set { this[this.tableActivity.ResolutionVerticalColumn] = value; } }
            public double TargetDiameter { get { return Field<double>(this, this.tableActivity.TargetDiameterColumn); } set { this[this.tableActivity.TargetDiameterColumn] = value; } }
            public int TargetFitTypeId { get { return Field<int>(this, this.tableActivity.TargetFitTypeIdColumn); } set { this[this.tableActivity.TargetFitTypeIdColumn] = value; } }
            public double TargetHeight { get { return Field<double>(this, this.tableActivity.TargetHeightColumn); } set { this[this.tableActivity.TargetHeightColumn] = value; } }
            public string TargetId { get { return Field<string>(this, this.tableActivity.TargetIdColumn); } set { this[this.tableActivity.TargetIdColumn] = value; } }
            public double TargetOffset { get { return Field<double>(this, this.tableActivity.TargetOffsetColumn); } set { this[this.tableActivity.TargetOffsetColumn] = value; } }
            public string TargetTypeName { get { return Field<string>(this, this.tableActivity.TargetTypeNameColumn); } set { this[this.tableActivity.TargetTypeNameColumn] = value; } }
            public int UserFieldOfViewType { get { return Field<int>(this, this.tableActivity.UserFieldOfViewTypeColumn); } set { this[this.tableActivity.UserFieldOfViewTypeColumn] = value; } }
            public int UserResolutionType { get { return Field<int>(this, this.tableActivity.UserResolutionTypeColumn); } set { this[this.tableActivity.UserResolutionTypeColumn] = value; } }
            public int PictureWhiteBalance { get { return Field<int>(this, this.tableActivity.PictureWhiteBalanceColumn); } set { this[this.tableActivity.PictureWhiteBalanceColumn] = value; } }
            public Guid EnvironmentalCorrectionId { get { return Field<Guid>(this, this.tableActivity.EnvironmentalCorrectionIdColumn); } set { this[this.tableActivity.EnvironmentalCorrectionIdColumn] = value; } }
            public bool DoubleScan { get { return Field<bool>(this, this.tableActivity.DoubleScanColumn); } set { this[this.tableActivity.DoubleScanColumn] = value; } }
            public bool ApplyRangeFilter { get { return Field<bool>(this, this.tableActivity.ApplyRangeFilterColumn); } set { this[this.tableActivity.ApplyRangeFilterColumn] = value; } }
            public double MinimumRange { get { return Field<double>(this, this.tableActivity.MinimumRangeColumn); } set { this[this.tableActivity.MinimumRangeColumn] = value; } }
            public double MaximumRange { get { return Field<double>(this, this.tableActivity.MaximumRangeColumn); } set { this[this.tableActivity.MaximumRangeColumn] = value; } }

            /// <summary>
            /// Each Is...Null method below tests one cell for DBNull. Each Set...Null writes
            /// Convert.DBNull, after which that field's getter throws until a value is written
            /// again.
            /// </summary>
            public bool IsAzimuthCenterNull() { return this.IsNull(this.tableActivity.AzimuthCenterColumn); }
            /// <summary>
            /// Empties the AzimuthCenter cell.
            /// </summary>
            public void SetAzimuthCenterNull() { this[this.tableActivity.AzimuthCenterColumn] = Convert.DBNull; }
            public bool IsAzimuthCenterDeviationNull() { return this.IsNull(this.tableActivity.AzimuthCenterDeviationColumn); }
            public void SetAzimuthCenterDeviationNull() { this[this.tableActivity.AzimuthCenterDeviationColumn] = Convert.DBNull; }
            public bool IsAzimuthRangeNull() { return this.IsNull(this.tableActivity.AzimuthRangeColumn); }
            public void SetAzimuthRangeNull() { this[this.tableActivity.AzimuthRangeColumn] = Convert.DBNull; }
            public bool IsElevationCenterNull() { return this.IsNull(this.tableActivity.ElevationCenterColumn); }
            public void SetElevationCenterNull() { this[this.tableActivity.ElevationCenterColumn] = Convert.DBNull; }
            public bool IsElevationCenterDeviationNull() { return this.IsNull(this.tableActivity.ElevationCenterDeviationColumn); }
            public void SetElevationCenterDeviationNull() { this[this.tableActivity.ElevationCenterDeviationColumn] = Convert.DBNull; }
            public bool IsElevationRangeNull() { return this.IsNull(this.tableActivity.ElevationRangeColumn); }
            public void SetElevationRangeNull() { this[this.tableActivity.ElevationRangeColumn] = Convert.DBNull; }
            public bool IsEstimatedDistanceNull() { return this.IsNull(this.tableActivity.EstimatedDistanceColumn); }
            public void SetEstimatedDistanceNull() { this[this.tableActivity.EstimatedDistanceColumn] = Convert.DBNull; }
            /// <summary>
            /// Tests IsTiltCompEnabled for DBNull. This class offers no typed Set method for this
            /// column.
            /// </summary>
            public bool IsIsTiltCompEnabledNull() { return this.IsNull(this.tableActivity.IsTiltCompEnabledColumn); }
            public bool IsModeIdNull() { return this.IsNull(this.tableActivity.ModeIdColumn); }
            public void SetModeIdNull() { this[this.tableActivity.ModeIdColumn] = Convert.DBNull; }
            public bool IsNoOfLinesHorizontalNull() { return this.IsNull(this.tableActivity.NoOfLinesHorizontalColumn); }
            public void SetNoOfLinesHorizontalNull() { this[this.tableActivity.NoOfLinesHorizontalColumn] = Convert.DBNull; }
            public bool IsNoOfLinesVerticalNull() { return this.IsNull(this.tableActivity.NoOfLinesVerticalColumn); }
            public void SetNoOfLinesVerticalNull() { this[this.tableActivity.NoOfLinesVerticalColumn] = Convert.DBNull; }
            public bool IsPictureExposureTimeNull() { return this.IsNull(this.tableActivity.PictureExposureTimeColumn); }
            public void SetPictureExposureTimeNull() { this[this.tableActivity.PictureExposureTimeColumn] = Convert.DBNull; }
            public bool IsPictureHeightNull() { return this.IsNull(this.tableActivity.PictureHeightColumn); }
            public void SetPictureHeightNull() { this[this.tableActivity.PictureHeightColumn] = Convert.DBNull; }
            public bool IsPictureWidthNull() { return this.IsNull(this.tableActivity.PictureWidthColumn); }
            public void SetPictureWidthNull() { this[this.tableActivity.PictureWidthColumn] = Convert.DBNull; }
            /// <summary>
            /// True when PointId holds DBNull.
            /// </summary>
            public bool IsPointIdNull() { return this.IsNull(this.tableActivity.PointIdColumn); }
            /// <summary>
            /// Empties the PointId cell.
            /// </summary>
            public void SetPointIdNull() { this[this.tableActivity.PointIdColumn] = Convert.DBNull; }
            public bool IsResolutionDistanceNull() { return this.IsNull(this.tableActivity.ResolutionDistanceColumn); }
            public void SetResolutionDistanceNull() { this[this.tableActivity.ResolutionDistanceColumn] = Convert.DBNull; }
            public bool IsResolutionHorizontalNull() { return this.IsNull(this.tableActivity.ResolutionHorizontalColumn); }
            public void SetResolutionHorizontalNull() { this[this.tableActivity.ResolutionHorizontalColumn] = Convert.DBNull; }
            public bool IsResolutionVerticalNull() { return this.IsNull(this.tableActivity.ResolutionVerticalColumn); }
            public void SetResolutionVerticalNull() { this[this.tableActivity.ResolutionVerticalColumn] = Convert.DBNull; }
            public bool IsTargetDiameterNull() { return this.IsNull(this.tableActivity.TargetDiameterColumn); }
            public void SetTargetDiameterNull() { this[this.tableActivity.TargetDiameterColumn] = Convert.DBNull; }
            public bool IsTargetFitTypeIdNull() { return this.IsNull(this.tableActivity.TargetFitTypeIdColumn); }
            public void SetTargetFitTypeIdNull() { this[this.tableActivity.TargetFitTypeIdColumn] = Convert.DBNull; }
            public bool IsTargetHeightNull() { return this.IsNull(this.tableActivity.TargetHeightColumn); }
            public void SetTargetHeightNull() { this[this.tableActivity.TargetHeightColumn] = Convert.DBNull; }
            /// <summary>
            /// Tests TargetId for DBNull. The TargetId getter throws on an empty cell, so test it
            /// first.
            /// </summary>
            public bool IsTargetIdNull() { return this.IsNull(this.tableActivity.TargetIdColumn); }
            public bool IsTargetOffsetNull() { return this.IsNull(this.tableActivity.TargetOffsetColumn); }
            public void SetTargetOffsetNull() { this[this.tableActivity.TargetOffsetColumn] = Convert.DBNull; }
            /// <summary>
            /// Tests TargetTypeName for DBNull before reading it.
            /// </summary>
            public bool IsTargetTypeNameNull() { return this.IsNull(this.tableActivity.TargetTypeNameColumn); }
            public bool IsUserFieldOfViewTypeNull() { return this.IsNull(this.tableActivity.UserFieldOfViewTypeColumn); }
            public void SetUserFieldOfViewTypeNull() { this[this.tableActivity.UserFieldOfViewTypeColumn] = Convert.DBNull; }
            public bool IsUserResolutionTypeNull() { return this.IsNull(this.tableActivity.UserResolutionTypeColumn); }
            public void SetUserResolutionTypeNull() { this[this.tableActivity.UserResolutionTypeColumn] = Convert.DBNull; }
            public bool IsPictureWhiteBalanceNull() { return this.IsNull(this.tableActivity.PictureWhiteBalanceColumn); }
            public void SetPictureWhiteBalanceNull() { this[this.tableActivity.PictureWhiteBalanceColumn] = Convert.DBNull; }
            /// <summary>
            /// True when EnvironmentalCorrectionId holds DBNull.
            /// </summary>
            public bool IsEnvironmentalCorrectionIdNull() { return this.IsNull(this.tableActivity.EnvironmentalCorrectionIdColumn); }
            /// <summary>
            /// DoubleScan and ApplyRangeFilter are bools read through Field, so these tests come
            /// before reading them.
            /// </summary>
            public bool IsDoubleScanNull() { return this.IsNull(this.tableActivity.DoubleScanColumn); }
            public bool IsApplyRangeFilterNull() { return this.IsNull(this.tableActivity.ApplyRangeFilterColumn); }
            /// <summary>
            /// True when MinimumRange holds DBNull.
            /// </summary>
            public bool IsMinimumRangeNull() { return this.IsNull(this.tableActivity.MinimumRangeColumn); }
            public void SetMinimumRangeNull() { this[this.tableActivity.MinimumRangeColumn] = Convert.DBNull; }
            /// <summary>
            /// True when MaximumRange holds DBNull.
            /// </summary>
            public bool IsMaximumRangeNull() { return this.IsNull(this.tableActivity.MaximumRangeColumn); }
            public void SetMaximumRangeNull() { this[this.tableActivity.MaximumRangeColumn] = Convert.DBNull; }
        }

        public partial class LwpoDataDataTable : TypedTableBase<LwpoDataRow> {

            /// <summary>
            /// Builds the four LwpoData columns. No key or unique constraint is declared.
            /// </summary>
            public LwpoDataDataTable() {
                this.TableName = "LwpoData";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ResultId and BlobSliceId are filled from parent rows; LwpoTypeId and Crc32 are
            /// stored as given.
            /// </summary>
            public DataColumn ResultIdColumn { get; private set; }
            public DataColumn LwpoTypeIdColumn { get; private set; }
            public DataColumn BlobSliceIdColumn { get; private set; }
            public DataColumn Crc32Column { get; private set; }

            /// <summary>
            /// Positions: result 0, type 1, blob slice 2, checksum 3. Crc32 is a uint, matching the
            /// column type.
            /// </summary>
            public LwpoDataRow AddLwpoDataRow(ResultRow parentResultRowByFK_Result_LwpoData, int LwpoTypeId, BlobSliceRow parentBlobSliceRowByFK_BlobSlice_LwpoData, uint Crc32) {
                LwpoDataRow rowLwpoDataRow = ((LwpoDataRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { null, LwpoTypeId, null, Crc32 };
                if ((parentResultRowByFK_Result_LwpoData != null)) {
                    // Position 0 of a ResultRow is its ResultId.
                    columnValuesArray[0] = parentResultRowByFK_Result_LwpoData[0];
                }
                if ((parentBlobSliceRowByFK_BlobSlice_LwpoData != null)) {
                    // Position 0 of a BlobSliceRow is its BlobSliceId.
                    columnValuesArray[2] = parentBlobSliceRowByFK_BlobSlice_LwpoData[0];
                }
                rowLwpoDataRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowLwpoDataRow);
                return rowLwpoDataRow;
            }

            internal void InitVars() {
                this.ResultIdColumn = base.Columns["ResultId"];
                this.LwpoTypeIdColumn = base.Columns["LwpoTypeId"];
                this.BlobSliceIdColumn = base.Columns["BlobSliceId"];
                this.Crc32Column = base.Columns["Crc32"];
            }

            private void InitClass() {
                this.ResultIdColumn = base.Columns.Add("ResultId", typeof(Guid));
                this.LwpoTypeIdColumn = base.Columns.Add("LwpoTypeId", typeof(int));
                this.BlobSliceIdColumn = base.Columns.Add("BlobSliceId", typeof(Guid));
                // Crc32 is typeof(uint), so it is read with Field<uint>.
                this.Crc32Column = base.Columns.Add("Crc32", typeof(uint));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new LwpoDataRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(LwpoDataRow);
            }
        }

        public partial class LwpoDataRow : DataRow {

            private LwpoDataDataTable tableLwpoData;

            internal LwpoDataRow(DataRowBuilder rb) : base(rb) {
                this.tableLwpoData = ((LwpoDataDataTable)(this.Table));
            }

            public Guid ResultId { get { return Field<Guid>(this, this.tableLwpoData.ResultIdColumn); } set { this[this.tableLwpoData.ResultIdColumn] = value; } }
            public int LwpoTypeId { get { return Field<int>(this, this.tableLwpoData.LwpoTypeIdColumn); } set { this[this.tableLwpoData.LwpoTypeIdColumn] = value; } }
            public Guid BlobSliceId { get { return Field<Guid>(this, this.tableLwpoData.BlobSliceIdColumn); } set { this[this.tableLwpoData.BlobSliceIdColumn] = value; } }
            /// <summary>
            /// Unboxed as uint through Field; an empty cell throws StrongTypingException.
            /// </summary>
            public uint Crc32 { get { return Field<uint>(this, this.tableLwpoData.Crc32Column); } set { this[this.tableLwpoData.Crc32Column] = value; } }

            /// <summary>
            /// True when no blob slice was attached.
            /// </summary>
            public bool IsBlobSliceIdNull() { return this.IsNull(this.tableLwpoData.BlobSliceIdColumn); }

            /// <summary>
            /// Follows FK_BlobSlice_LwpoData to the BlobSlice row with the same id. Returns null
            /// when the cell is empty or nothing matches.
            /// </summary>
            public BlobSliceRow BlobSliceRow {
                get { return ((BlobSliceRow)(this.GetParentRow(this.Table.ParentRelations["FK_BlobSlice_LwpoData"]))); }
            }
        }

        public partial class TagDataTable : TypedTableBase<TagRow> {

            /// <summary>
            /// Builds the fifteen Tag columns with TagId as the primary key.
            /// </summary>
            public TagDataTable() {
                this.TableName = "Tag";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ProjectId, SetupId and BlobSliceId are filled from parent rows. TagId is the key.
            /// </summary>
            public DataColumn TagIdColumn { get; private set; }
            public DataColumn ProjectIdColumn { get; private set; }
            public DataColumn SetupIdColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn DescriptionColumn { get; private set; }
            public DataColumn CreatedColumn { get; private set; }
            public DataColumn ModificationIndexColumn { get; private set; }
            public DataColumn HasPositionColumn { get; private set; }
            public DataColumn PositionXColumn { get; private set; }
            public DataColumn PositionYColumn { get; private set; }
            public DataColumn PositionZColumn { get; private set; }
            public DataColumn ThumbnailIdColumn { get; private set; }
            public DataColumn MimeTypeColumn { get; private set; }
            public DataColumn FilenameColumn { get; private set; }
            public DataColumn BlobSliceIdColumn { get; private set; }

            /// <summary>
            /// Parents fill positions 1 (project), 2 (setup) and 14 (blob slice). ThumbnailId at 11
            /// is a raw Guid. A tag can be added without a setup or blob slice, leaving those cells
            /// empty.
            /// </summary>
            public TagRow AddTagRow(Guid TagId, ProjectRow parentProjectRowByFK_Project_Tag, SetupRow parentSetupRowByFK_Setup_Tag, string Name, string Description, DateTime Created, uint ModificationIndex, bool HasPosition, double PositionX, double PositionY, double PositionZ, Guid ThumbnailId, string MimeType, string Filename, BlobSliceRow parentBlobSliceRowByFK_BlobSlice_Tag) {
                TagRow rowTagRow = ((TagRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { TagId, null, null, Name, Description, Created, ModificationIndex, HasPosition, PositionX, PositionY, PositionZ, ThumbnailId, MimeType, Filename, null };
                if ((parentProjectRowByFK_Project_Tag != null)) {
                    // Position 0 of a ProjectRow is its ProjectId.
                    columnValuesArray[1] = parentProjectRowByFK_Project_Tag[0];
                }
                if ((parentSetupRowByFK_Setup_Tag != null)) {
                    // Position 0 of a SetupRow is its SetupId.
                    columnValuesArray[2] = parentSetupRowByFK_Setup_Tag[0];
                }
                if ((parentBlobSliceRowByFK_BlobSlice_Tag != null)) {
                    // Position 0 of a BlobSliceRow is its BlobSliceId, stored in the last column.
                    columnValuesArray[14] = parentBlobSliceRowByFK_BlobSlice_Tag[0];
                }
                rowTagRow.ItemArray = columnValuesArray;
                // A repeated TagId makes Rows.Add throw ConstraintException.
                this.Rows.Add(rowTagRow);
                return rowTagRow;
            }

            internal void InitVars() {
                this.TagIdColumn = base.Columns["TagId"];
                this.ProjectIdColumn = base.Columns["ProjectId"];
                this.SetupIdColumn = base.Columns["SetupId"];
                this.NameColumn = base.Columns["Name"];
                this.DescriptionColumn = base.Columns["Description"];
                this.CreatedColumn = base.Columns["Created"];
                this.ModificationIndexColumn = base.Columns["ModificationIndex"];
                this.HasPositionColumn = base.Columns["HasPosition"];
                this.PositionXColumn = base.Columns["PositionX"];
                this.PositionYColumn = base.Columns["PositionY"];
                this.PositionZColumn = base.Columns["PositionZ"];
                this.ThumbnailIdColumn = base.Columns["ThumbnailId"];
                this.MimeTypeColumn = base.Columns["MimeType"];
                this.FilenameColumn = base.Columns["Filename"];
                this.BlobSliceIdColumn = base.Columns["BlobSliceId"];
            }

            private void InitClass() {
                this.TagIdColumn = base.Columns.Add("TagId", typeof(Guid));
                this.ProjectIdColumn = base.Columns.Add("ProjectId", typeof(Guid));
                this.SetupIdColumn = base.Columns.Add("SetupId", typeof(Guid));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.DescriptionColumn = base.Columns.Add("Description", typeof(string));
                this.CreatedColumn = base.Columns.Add("Created", typeof(DateTime));
                this.ModificationIndexColumn = base.Columns.Add("ModificationIndex", typeof(uint));
                this.HasPositionColumn = base.Columns.Add("HasPosition", typeof(bool));
                this.PositionXColumn = base.Columns.Add("PositionX", typeof(double));
                this.PositionYColumn = base.Columns.Add("PositionY", typeof(double));
                this.PositionZColumn = base.Columns.Add("PositionZ", typeof(double));
                this.ThumbnailIdColumn = base.Columns.Add("ThumbnailId", typeof(Guid));
                this.MimeTypeColumn = base.Columns.Add("MimeType", typeof(string));
                this.FilenameColumn = base.Columns.Add("Filename", typeof(string));
                this.BlobSliceIdColumn = base.Columns.Add("BlobSliceId", typeof(Guid));
                // Primary key on TagId, non-null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.TagIdColumn }, true));
                this.TagIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new TagRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(TagRow);
            }
        }

        public partial class TagRow : DataRow {

            private TagDataTable tableTag;

            internal TagRow(DataRowBuilder rb) : base(rb) {
                this.tableTag = ((TagDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid TagId { get { return ((Guid)(this[this.tableTag.TagIdColumn])); } set { this[this.tableTag.TagIdColumn] = value; } }
            public Guid ProjectId { get { return Field<Guid>(this, this.tableTag.ProjectIdColumn); } set { this[this.tableTag.ProjectIdColumn] = value; } }
            public Guid SetupId { get { return Field<Guid>(this, this.tableTag.SetupIdColumn); } set { this[this.tableTag.SetupIdColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tableTag.NameColumn); } set { this[this.tableTag.NameColumn] = value; } }
            public string Description { get { return Field<string>(this, this.tableTag.DescriptionColumn); } set { this[this.tableTag.DescriptionColumn] = value; } }
            public DateTime Created { get { return Field<DateTime>(this, this.tableTag.CreatedColumn); } set { this[this.tableTag.CreatedColumn] = value; } }
            public uint ModificationIndex { get { return Field<uint>(this, this.tableTag.ModificationIndexColumn); } set { this[this.tableTag.ModificationIndexColumn] = value; } }
            /// <summary>
            /// HasPosition is stored independently of PositionX, PositionY and PositionZ. Nothing
            /// here ties the flag to those three values.
            /// </summary>
            public bool HasPosition { get { return Field<bool>(this, this.tableTag.HasPositionColumn); } set { this[this.tableTag.HasPositionColumn] = value; } }
            public double PositionX { get { return Field<double>(this, this.tableTag.PositionXColumn); } set { this[this.tableTag.PositionXColumn] = value; } }
            public double PositionY { get { return Field<double>(this, this.tableTag.PositionYColumn); } set { this[this.tableTag.PositionYColumn] = value; } }
            public double PositionZ { get { return Field<double>(this, this.tableTag.PositionZColumn); } set { this[this.tableTag.PositionZColumn] = value; } }
            public Guid ThumbnailId { get { return Field<Guid>(this, this.tableTag.ThumbnailIdColumn); } set { this[this.tableTag.ThumbnailIdColumn] = value; } }
            public string MimeType { get { return Field<string>(this, this.tableTag.MimeTypeColumn); } set { this[this.tableTag.MimeTypeColumn] = value; } }
            public string Filename { get { return Field<string>(this, this.tableTag.FilenameColumn); } set { this[this.tableTag.FilenameColumn] = value; } }
            public Guid BlobSliceId { get { return Field<Guid>(this, this.tableTag.BlobSliceIdColumn); } set { this[this.tableTag.BlobSliceIdColumn] = value; } }

            /// <summary>
            /// True when ThumbnailId holds DBNull.
            /// </summary>
            public bool IsThumbnailIdNull() { return this.IsNull(this.tableTag.ThumbnailIdColumn); }

            /// <summary>
            /// Follows FK_BlobSlice_Tag to the BlobSlice row with the same id. Returns null when
            /// the cell is empty or nothing matches.
            /// </summary>
            public BlobSliceRow BlobSliceRow {
                get { return ((BlobSliceRow)(this.GetParentRow(this.Table.ParentRelations["FK_BlobSlice_Tag"]))); }
            }

            /// <summary>
            /// Follows FK_Setup_Tag to the Setup row with the same SetupId. Returns null for a tag
            /// added without a setup.
            /// </summary>
            public SetupRow SetupRow {
                get { return ((SetupRow)(this.GetParentRow(this.Table.ParentRelations["FK_Setup_Tag"]))); }
            }
        }

        public partial class LinkDataTable : TypedTableBase<LinkRow> {

            /// <summary>
            /// Builds the six Link columns. No key or unique constraint is declared.
            /// </summary>
            public LinkDataTable() {
                this.TableName = "Link";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// FromSetupId and ToSetupId both hold Setup keys. BundleId holds a Bundle key.
            /// </summary>
            public DataColumn FromSetupIdColumn { get; private set; }
            public DataColumn ToSetupIdColumn { get; private set; }
            public DataColumn TypeColumn { get; private set; }
            public DataColumn CreatedColumn { get; private set; }
            public DataColumn ModificationIndexColumn { get; private set; }
            public DataColumn BundleIdColumn { get; private set; }

            /// <summary>
            /// Both setup parameters take position 0 of a SetupRow. The bundle takes position 1,
            /// because a Bundle row's key is its second column.
            /// </summary>
            public LinkRow AddLinkRow(SetupRow parentSetupRowByFK_Setup_LinkFrom, SetupRow parentSetupRowByFK_Setup_LinkTo, short Type, DateTime Created, uint ModificationIndex, BundleRow parentBundleRowByBundle_Link) {
                LinkRow rowLinkRow = ((LinkRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { null, null, Type, Created, ModificationIndex, null };
                if ((parentSetupRowByFK_Setup_LinkFrom != null)) {
                    // The from-setup's SetupId goes to position 0.
                    columnValuesArray[0] = parentSetupRowByFK_Setup_LinkFrom[0];
                }
                if ((parentSetupRowByFK_Setup_LinkTo != null)) {
                    // The to-setup's SetupId goes to position 1. The same setup may be passed for
                    // both.
                    columnValuesArray[1] = parentSetupRowByFK_Setup_LinkTo[0];
                }
                if ((parentBundleRowByBundle_Link != null)) {
                    // A Bundle row's column 0 is ProjectId and column 1 is BundleId, so [1] is
                    // used here. For a bundle with ProjectId A and BundleId B this stores B; [0]
                    // would have stored the project id A.
                    columnValuesArray[5] = parentBundleRowByBundle_Link[1];
                }
                rowLinkRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowLinkRow);
                return rowLinkRow;
            }

            internal void InitVars() {
                this.FromSetupIdColumn = base.Columns["FromSetupId"];
                this.ToSetupIdColumn = base.Columns["ToSetupId"];
                this.TypeColumn = base.Columns["Type"];
                this.CreatedColumn = base.Columns["Created"];
                this.ModificationIndexColumn = base.Columns["ModificationIndex"];
                this.BundleIdColumn = base.Columns["BundleId"];
            }

            private void InitClass() {
                this.FromSetupIdColumn = base.Columns.Add("FromSetupId", typeof(Guid));
                this.ToSetupIdColumn = base.Columns.Add("ToSetupId", typeof(Guid));
                // Type is typeof(short), so the getter reads it with Field<short>.
                this.TypeColumn = base.Columns.Add("Type", typeof(short));
                this.CreatedColumn = base.Columns.Add("Created", typeof(DateTime));
                this.ModificationIndexColumn = base.Columns.Add("ModificationIndex", typeof(uint));
                this.BundleIdColumn = base.Columns.Add("BundleId", typeof(Guid));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new LinkRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(LinkRow);
            }
        }

        public partial class LinkRow : DataRow {

            private LinkDataTable tableLink;

            internal LinkRow(DataRowBuilder rb) : base(rb) {
                this.tableLink = ((LinkDataTable)(this.Table));
            }

            public Guid FromSetupId { get { return Field<Guid>(this, this.tableLink.FromSetupIdColumn); } set { this[this.tableLink.FromSetupIdColumn] = value; } }
            public Guid ToSetupId { get { return Field<Guid>(this, this.tableLink.ToSetupIdColumn); } set { this[this.tableLink.ToSetupIdColumn] = value; } }
            public short Type { get { return Field<short>(this, this.tableLink.TypeColumn); } set { this[this.tableLink.TypeColumn] = value; } }
            public DateTime Created { get { return Field<DateTime>(this, this.tableLink.CreatedColumn); } set { this[this.tableLink.CreatedColumn] = value; } }
            public uint ModificationIndex { get { return Field<uint>(this, this.tableLink.ModificationIndexColumn); } set { this[this.tableLink.ModificationIndexColumn] = value; } }
            /// <summary>
            /// Read through Field, so a link added without a bundle throws StrongTypingException.
            /// </summary>
            public Guid BundleId { get { return Field<Guid>(this, this.tableLink.BundleIdColumn); } set { this[this.tableLink.BundleIdColumn] = value; } }


            /// <summary>
            /// Follows the Bundle_Link relation to the Bundle row whose BundleId matches. Returns
            /// null when the cell is empty or nothing matches.
            /// </summary>
            public BundleRow BundleRow {
                get { return ((BundleRow)(this.GetParentRow(this.Table.ParentRelations["Bundle_Link"]))); }
            }
        }

        public partial class BundleDataTable : TypedTableBase<BundleRow> {

            /// <summary>
            /// Builds the six Bundle columns. The key is BundleId at position 1, not the first
            /// column.
            /// </summary>
            public BundleDataTable() {
                this.TableName = "Bundle";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ProjectId comes first in column order but is not the key. Code reading a BundleRow
            /// by position must use index 1 for the key.
            /// </summary>
            public DataColumn ProjectIdColumn { get; private set; }
            public DataColumn BundleIdColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn CreatedColumn { get; private set; }
            public DataColumn ModificationIndexColumn { get; private set; }
            public DataColumn ThumbnailIdColumn { get; private set; }

            /// <summary>
            /// No parent rows: ProjectId and BundleId are both raw Guids stored at positions 0 and
            /// 1. A repeated BundleId makes Rows.Add throw ConstraintException.
            /// </summary>
            public BundleRow AddBundleRow(Guid ProjectId, Guid BundleId, string Name, DateTime Created, uint ModificationIndex, Guid ThumbnailId) {
                BundleRow rowBundleRow = ((BundleRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { ProjectId, BundleId, Name, Created, ModificationIndex, ThumbnailId };
                rowBundleRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowBundleRow);
                return rowBundleRow;
            }

            /// <summary>
            /// Rows.Find searches by the PrimaryKey set in InitClass, which is BundleId. It returns
            /// null when no row has that id.
            /// </summary>
            public BundleRow FindByBundleId(Guid BundleId) {
                return ((BundleRow)(this.Rows.Find(new object[] { BundleId })));
            }

            internal void InitVars() {
                this.ProjectIdColumn = base.Columns["ProjectId"];
                this.BundleIdColumn = base.Columns["BundleId"];
                this.NameColumn = base.Columns["Name"];
                this.CreatedColumn = base.Columns["Created"];
                this.ModificationIndexColumn = base.Columns["ModificationIndex"];
                this.ThumbnailIdColumn = base.Columns["ThumbnailId"];
            }

            private void InitClass() {
                this.ProjectIdColumn = base.Columns.Add("ProjectId", typeof(Guid));
                this.BundleIdColumn = base.Columns.Add("BundleId", typeof(Guid));
                this.NameColumn = base.Columns.Add("Name", typeof(string));
                this.CreatedColumn = base.Columns.Add("Created", typeof(DateTime));
                this.ModificationIndexColumn = base.Columns.Add("ModificationIndex", typeof(uint));
                this.ThumbnailIdColumn = base.Columns.Add("ThumbnailId", typeof(Guid));
                // Makes BundleId the primary key, which Rows.Find in FindByBundleId depends on.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.BundleIdColumn }, true));
                this.BundleIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new BundleRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(BundleRow);
            }
        }

        public partial class BundleRow : DataRow {

            private BundleDataTable tableBundle;

            internal BundleRow(DataRowBuilder rb) : base(rb) {
                this.tableBundle = ((BundleDataTable)(this.Table));
            }

            public Guid ProjectId { get { return Field<Guid>(this, this.tableBundle.ProjectIdColumn); } set { this[this.tableBundle.ProjectIdColumn] = value; } }
            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid BundleId { get { return ((Guid)(this[this.tableBundle.BundleIdColumn])); } set { this[this.tableBundle.BundleIdColumn] = value; } }
            public string Name { get { return Field<string>(this, this.tableBundle.NameColumn); } set { this[this.tableBundle.NameColumn] = value; } }
            public DateTime Created { get { return Field<DateTime>(this, this.tableBundle.CreatedColumn); } set { this[this.tableBundle.CreatedColumn] = value; } }
            public uint ModificationIndex { get { return Field<uint>(this, this.tableBundle.ModificationIndexColumn); } set { this[this.tableBundle.ModificationIndexColumn] = value; } }
            public Guid ThumbnailId { get { return Field<Guid>(this, this.tableBundle.ThumbnailIdColumn); } set { this[this.tableBundle.ThumbnailIdColumn] = value; } }

            /// <summary>
            /// True when ThumbnailId holds DBNull.
            /// </summary>
            public bool IsThumbnailIdNull() { return this.IsNull(this.tableBundle.ThumbnailIdColumn); }
        }

        public partial class SetupPoseDataTable : TypedTableBase<SetupPoseRow> {

            /// <summary>
            /// Builds the four SetupPose columns. No key or unique constraint is declared.
            /// </summary>
            public SetupPoseDataTable() {
                this.TableName = "SetupPose";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// SetupId is filled from a SetupRow. Several poses may exist for one setup.
            /// </summary>
            public DataColumn SetupIdColumn { get; private set; }
            public DataColumn CreatedColumn { get; private set; }
            public DataColumn ModificationIndexColumn { get; private set; }
            public DataColumn PoseColumn { get; private set; }

            /// <summary>
            /// Only the setup comes from a parent row, at position 0. Pose is stored as the string
            /// given.
            /// </summary>
            public SetupPoseRow AddSetupPoseRow(SetupRow parentSetupRowByFK_Setup_SetupPose, DateTime Created, uint ModificationIndex, string Pose) {
                SetupPoseRow rowSetupPoseRow = ((SetupPoseRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { null, Created, ModificationIndex, Pose };
                if ((parentSetupRowByFK_Setup_SetupPose != null)) {
                    // Position 0 of a SetupRow is its SetupId.
                    columnValuesArray[0] = parentSetupRowByFK_Setup_SetupPose[0];
                }
                rowSetupPoseRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowSetupPoseRow);
                return rowSetupPoseRow;
            }

            internal void InitVars() {
                this.SetupIdColumn = base.Columns["SetupId"];
                this.CreatedColumn = base.Columns["Created"];
                this.ModificationIndexColumn = base.Columns["ModificationIndex"];
                this.PoseColumn = base.Columns["Pose"];
            }

            private void InitClass() {
                this.SetupIdColumn = base.Columns.Add("SetupId", typeof(Guid));
                this.CreatedColumn = base.Columns.Add("Created", typeof(DateTime));
                this.ModificationIndexColumn = base.Columns.Add("ModificationIndex", typeof(uint));
                // Pose is a plain string column, read through Field.
                this.PoseColumn = base.Columns.Add("Pose", typeof(string));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new SetupPoseRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(SetupPoseRow);
            }
        }

        public partial class SetupPoseRow : DataRow {

            private SetupPoseDataTable tableSetupPose;

            internal SetupPoseRow(DataRowBuilder rb) : base(rb) {
                this.tableSetupPose = ((SetupPoseDataTable)(this.Table));
            }

            public Guid SetupId { get { return Field<Guid>(this, this.tableSetupPose.SetupIdColumn); } set { this[this.tableSetupPose.SetupIdColumn] = value; } }
            public DateTime Created { get { return Field<DateTime>(this, this.tableSetupPose.CreatedColumn); } set { this[this.tableSetupPose.CreatedColumn] = value; } }
            public uint ModificationIndex { get { return Field<uint>(this, this.tableSetupPose.ModificationIndexColumn); } set { this[this.tableSetupPose.ModificationIndexColumn] = value; } }
            /// <summary>
            /// An empty Pose throws StrongTypingException rather than returning null.
            /// </summary>
            public string Pose { get { return Field<string>(this, this.tableSetupPose.PoseColumn); } set { this[this.tableSetupPose.PoseColumn] = value; } }
        }

        public partial class ThumbnailDataTable : TypedTableBase<ThumbnailRow> {

            /// <summary>
            /// Builds the five Thumbnail columns with ThumbnailId as the primary key.
            /// </summary>
            public ThumbnailDataTable() {
                this.TableName = "Thumbnail";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ProjectId and BlobSliceId are filled from parent rows. ThumbnailType and CodecFormat
            /// are ints stored as given.
            /// </summary>
            public DataColumn ThumbnailIdColumn { get; private set; }
            public DataColumn ProjectIdColumn { get; private set; }
            public DataColumn ThumbnailTypeColumn { get; private set; }
            public DataColumn CodecFormatColumn { get; private set; }
            public DataColumn BlobSliceIdColumn { get; private set; }

            /// <summary>
            /// Parents fill positions 1 (project) and 4 (blob slice). A repeated ThumbnailId makes
            /// Rows.Add throw ConstraintException.
            /// </summary>
            public ThumbnailRow AddThumbnailRow(Guid ThumbnailId, ProjectRow parentProjectRowByFK_Project_Thumbnail, int ThumbnailType, int CodecFormat, BlobSliceRow parentBlobSliceRowByFK_BlobSlice_Thumbnail) {
                ThumbnailRow rowThumbnailRow = ((ThumbnailRow)(this.NewRow()));
                object[] columnValuesArray = new object[] { ThumbnailId, null, ThumbnailType, CodecFormat, null };
                if ((parentProjectRowByFK_Project_Thumbnail != null)) {
                    // Position 0 of a ProjectRow is its ProjectId.
                    columnValuesArray[1] = parentProjectRowByFK_Project_Thumbnail[0];
                }
                if ((parentBlobSliceRowByFK_BlobSlice_Thumbnail != null)) {
                    // Position 0 of a BlobSliceRow is its BlobSliceId.
                    columnValuesArray[4] = parentBlobSliceRowByFK_BlobSlice_Thumbnail[0];
                }
                rowThumbnailRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowThumbnailRow);
                return rowThumbnailRow;
            }

            /// <summary>
            /// Finds by the ThumbnailId primary key and returns null when no row matches.
            /// </summary>
            public ThumbnailRow FindByThumbnailId(Guid ThumbnailId) {
                return ((ThumbnailRow)(this.Rows.Find(new object[] { ThumbnailId })));
            }

            internal void InitVars() {
                this.ThumbnailIdColumn = base.Columns["ThumbnailId"];
                this.ProjectIdColumn = base.Columns["ProjectId"];
                this.ThumbnailTypeColumn = base.Columns["ThumbnailType"];
                this.CodecFormatColumn = base.Columns["CodecFormat"];
                this.BlobSliceIdColumn = base.Columns["BlobSliceId"];
            }

            private void InitClass() {
                this.ThumbnailIdColumn = base.Columns.Add("ThumbnailId", typeof(Guid));
                this.ProjectIdColumn = base.Columns.Add("ProjectId", typeof(Guid));
                this.ThumbnailTypeColumn = base.Columns.Add("ThumbnailType", typeof(int));
                this.CodecFormatColumn = base.Columns.Add("CodecFormat", typeof(int));
                this.BlobSliceIdColumn = base.Columns.Add("BlobSliceId", typeof(Guid));
                // Makes ThumbnailId the primary key that FindByThumbnailId searches.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.ThumbnailIdColumn }, true));
                this.ThumbnailIdColumn.AllowDBNull = false;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ThumbnailRow(builder);
            }

            protected override Type GetRowType() {
                return typeof(ThumbnailRow);
            }
        }

        public partial class ThumbnailRow : DataRow {

            private ThumbnailDataTable tableThumbnail;

            internal ThumbnailRow(DataRowBuilder rb) : base(rb) {
                this.tableThumbnail = ((ThumbnailDataTable)(this.Table));
            }

            /// <summary>
            /// Plain cast of the non-null key.
            /// </summary>
            public Guid ThumbnailId { get { return ((Guid)(this[this.tableThumbnail.ThumbnailIdColumn])); } set { this[this.tableThumbnail.ThumbnailIdColumn] = value; } }
            public Guid ProjectId { get { return Field<Guid>(this, this.tableThumbnail.ProjectIdColumn); } set { this[this.tableThumbnail.ProjectIdColumn] = value; } }
            public int ThumbnailType { get { return Field<int>(this, this.tableThumbnail.ThumbnailTypeColumn); } set { this[this.tableThumbnail.ThumbnailTypeColumn] = value; } }
            public int CodecFormat { get { return Field<int>(this, this.tableThumbnail.CodecFormatColumn); } set { this[this.tableThumbnail.CodecFormatColumn] = value; } }
            /// <summary>
            /// Read through Field, so a thumbnail added without a blob slice throws
            /// StrongTypingException here.
            /// </summary>
            public Guid BlobSliceId { get { return Field<Guid>(this, this.tableThumbnail.BlobSliceIdColumn); } set { this[this.tableThumbnail.BlobSliceIdColumn] = value; } }


            /// <summary>
            /// Follows FK_BlobSlice_Thumbnail to the BlobSlice row with the same id. Returns null
            /// when the cell is empty or nothing matches.
            /// </summary>
            public BlobSliceRow BlobSliceRow {
                get { return ((BlobSliceRow)(this.GetParentRow(this.Table.ParentRelations["FK_BlobSlice_Thumbnail"]))); }
            }
        }
    }
}
