// The DataSet part of DataSetScanning: tables, relations and their initialisation. InitVars(bool)
// is in DataSetScanning.Designer.cs.
namespace Alrinor.Scanning.Data {
    using System.Data;


    public partial class DataSetScanning {

        /// <summary>
        /// One field per table, handed out by the read-only properties below. InitClass adds the
        /// tables through base.Tables.Add without assigning these fields, yet reads them when it
        /// builds the relations, so the InitVars call in between fills them.
        /// </summary>
        private VersionHistoryDataTable tableVersionHistory;
        private ActivityGroupDataTable tableActivityGroup;
        private ActivityGroupMemberDataTable tableActivityGroupMember;
        private ActivityTypeDataTable tableActivityType;
        private BackSightDataTable tableBackSight;
        private BinaryTypeDataTable tableBinaryType;
        private BlobSliceDataTable tableBlobSlice;
        private CoordinateDataTable tableCoordinate;
        private CoordinateTypeDataTable tableCoordinateType;
        private ExtCameraParamsDataTable tableExtCameraParams;
        private PointDataTable tablePoint;
        private PointCoordinateDataTable tablePointCoordinate;
        private ProjectDataTable tableProject;
        private RangeDataDataTable tableRangeData;
        private ResultStateDataTable tableResultState;
        private ScanModeTypeDataTable tableScanModeType;
        private SetupTypeDataTable tableSetupType;
        private TargetFitTypeDataTable tableTargetFitType;
        private TargetTypeDataTable tableTargetType;
        private PictureDataTable tablePicture;
        private ResultDataTable tableResult;
        private SetupDataTable tableSetup;
        private TargetScanDataTable tableTargetScan;
        private FishEyePictureDataTable tableFishEyePicture;
        private TraverseDataTable tableTraverse;
        private TraverseSetupDataTable tableTraverseSetup;
        private UserIntensityMapDataTable tableUserIntensityMap;
        private EnvironmentalCorrectionDataTable tableEnvironmentalCorrection;
        private ActivityDataTable tableActivity;
        private LwpoDataDataTable tableLwpoData;
        private TagDataTable tableTag;
        private LinkDataTable tableLink;
        private BundleDataTable tableBundle;
        private SetupPoseDataTable tableSetupPose;
        private ThumbnailDataTable tableThumbnail;

        /// <summary>
        /// One field per relation, each matching a name passed to AddRelation in InitClass.
        /// InitClass does not assign them either, and its second InitVars call comes only after all
        /// relations are in this.Relations.
        /// </summary>
        private DataRelation relationFK_Setup_LinkTo;
        private DataRelation relationFK_Setup_LinkFrom;
        private DataRelation relationFK_Setup_SetupPose;
        private DataRelation relationFK_ActivityGroupMember_ActivityGroup;
        private DataRelation relationFK_BackSight_MeasuredCenter;
        private DataRelation relationFK_BackSight_OrgCoordinate;
        private DataRelation relationFK_BackSight_Setup;
        private DataRelation relationFK_BackSight_TargetFitType;
        private DataRelation relationFK_Blob_BinaryType;
        private DataRelation relationFK_Coordinate_CoordinateType;
        private DataRelation relationFK_Picture_Blob;
        private DataRelation relationFK_Picture_Result;
        private DataRelation relationFK_PointCoordinate_Coordinate;
        private DataRelation relationFK_PointCoordinate_Point;
        private DataRelation relationFK_RangeData_Blob;
        private DataRelation relationFK_RangeData_Result;
        private DataRelation relationFK_ActivityResult_Setup;
        private DataRelation relationFK_Result_ActivityType;
        private DataRelation relationFK_Result_Coordinate;
        private DataRelation relationFK_ResultState;
        private DataRelation relationFK_Setup_Point;
        private DataRelation relationFK_Setup_SetupType;
        private DataRelation relationFK_TargetScan_Coordinate;
        private DataRelation relationFK_TargetScan_Result;
        private DataRelation relationFK_TargetScan_TargetFitType;
        private DataRelation relationFK_TargetType_TargetFitType;
        private DataRelation relationProject_ExtCameraParams;
        private DataRelation relationFK_Result_FishEyePicture;
        private DataRelation relationFK_BlobSlice_FishEyePicture;
        private DataRelation relationFK_Setup_Project;
        private DataRelation relationFK_Point_Project;
        private DataRelation relationFK_Project_Traverse;
        private DataRelation relationFK_Coordinate_TraverseSetup;
        private DataRelation relationFK_Traverse_TraverseSetup;
        private DataRelation relationFK_ActivityGroupMember_Activity;
        private DataRelation relationFK_Activity_TargetFitType;
        private DataRelation relationFK_Activity_Point;
        private DataRelation relationFK_Activity_ActivityType;
        private DataRelation relationEnvironmentalCorrection_Result;
        private DataRelation relationEnvironmentalCorrection_Activity;
        private DataRelation relationFK_Result_LwpoData;
        private DataRelation relationFK_BlobSlice_LwpoData;
        private DataRelation relationFK_Project_Tag;
        private DataRelation relationFK_Setup_Tag;
        private DataRelation relationFK_BlobSlice_Tag;
        private DataRelation relationBundle_Link;
        private DataRelation relationFK_Project_Thumbnail;
        private DataRelation relationFK_BlobSlice_Thumbnail;

        /// <summary>
        /// BeginInit and EndInit bracket InitClass, so the whole build of tables, constraints and
        /// relations is one initialisation that EndInit completes. A new set starts empty with
        /// EnforceConstraints on.
        /// </summary>
        public DataSetScanning() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Each getter returns the cached field rather than looking the table up in Tables by name,
        /// so it yields the same instance every time at no cost.
        /// </summary>
        public VersionHistoryDataTable VersionHistory { get { return this.tableVersionHistory; } }
        public ActivityGroupDataTable ActivityGroup { get { return this.tableActivityGroup; } }
        public ActivityGroupMemberDataTable ActivityGroupMember { get { return this.tableActivityGroupMember; } }
        public ActivityTypeDataTable ActivityType { get { return this.tableActivityType; } }
        public BackSightDataTable BackSight { get { return this.tableBackSight; } }
        public BinaryTypeDataTable BinaryType { get { return this.tableBinaryType; } }
        public BlobSliceDataTable BlobSlice { get { return this.tableBlobSlice; } }
        public CoordinateDataTable Coordinate { get { return this.tableCoordinate; } }
        public CoordinateTypeDataTable CoordinateType { get { return this.tableCoordinateType; } }
        public ExtCameraParamsDataTable ExtCameraParams { get { return this.tableExtCameraParams; } }
        public PointDataTable Point { get { return this.tablePoint; } }
        public PointCoordinateDataTable PointCoordinate { get { return this.tablePointCoordinate; } }
        public ProjectDataTable Project { get { return this.tableProject; } }
        public RangeDataDataTable RangeData { get { return this.tableRangeData; } }
        public ResultStateDataTable ResultState { get { return this.tableResultState; } }
        public ScanModeTypeDataTable ScanModeType { get { return this.tableScanModeType; } }
        public SetupTypeDataTable SetupType { get { return this.tableSetupType; } }
        public TargetFitTypeDataTable TargetFitType { get { return this.tableTargetFitType; } }
        public TargetTypeDataTable TargetType { get { return this.tableTargetType; } }
        public PictureDataTable Picture { get { return this.tablePicture; } }
        public ResultDataTable Result { get { return this.tableResult; } }
        public SetupDataTable Setup { get { return this.tableSetup; } }
        public TargetScanDataTable TargetScan { get { return this.tableTargetScan; } }
        public FishEyePictureDataTable FishEyePicture { get { return this.tableFishEyePicture; } }
        public TraverseDataTable Traverse { get { return this.tableTraverse; } }
        public TraverseSetupDataTable TraverseSetup { get { return this.tableTraverseSetup; } }
        public UserIntensityMapDataTable UserIntensityMap { get { return this.tableUserIntensityMap; } }
        public EnvironmentalCorrectionDataTable EnvironmentalCorrection { get { return this.tableEnvironmentalCorrection; } }
        public ActivityDataTable Activity { get { return this.tableActivity; } }
        public LwpoDataDataTable LwpoData { get { return this.tableLwpoData; } }
        public TagDataTable Tag { get { return this.tableTag; } }
        public LinkDataTable Link { get { return this.tableLink; } }
        public BundleDataTable Bundle { get { return this.tableBundle; } }
        public SetupPoseDataTable SetupPose { get { return this.tableSetupPose; } }
        public ThumbnailDataTable Thumbnail { get { return this.tableThumbnail; } }

        /// <summary>
        /// Builds the schema in a fixed order: name and XML namespace, every table, the cached
        /// table fields, all relations and foreign keys, then the cached relation fields. The
        /// relations read the table columns, so the tables and the first InitVars must come before
        /// them.
        /// </summary>
        private void InitClass() {
            this.DataSetName = "DataSetScanning";
            this.Prefix = "";
            // The namespace given to the set's elements when it is written as XML; changing it
            // changes that namespace in everything written afterwards.
            this.Namespace = "http://tempuri.org/DataSetScanning.xsd";
            // Unique and foreign-key constraints are checked on each change from the start. A
            // loader that switches this off to read data throws when switching it back on if any
            // row breaks them, which is why DataRecovery.SimpelDataRecovery drops or clears such
            // rows first.
            this.EnforceConstraints = true;
            // The order of these adds is the order of the Tables collection, which is also the
            // order DataRecovery walks when it removes rows with repeated keys.
            base.Tables.Add(new VersionHistoryDataTable());
            base.Tables.Add(new ActivityGroupDataTable());
            base.Tables.Add(new ActivityGroupMemberDataTable());
            base.Tables.Add(new ActivityTypeDataTable());
            base.Tables.Add(new BackSightDataTable());
            base.Tables.Add(new BinaryTypeDataTable());
            base.Tables.Add(new BlobSliceDataTable());
            base.Tables.Add(new CoordinateDataTable());
            base.Tables.Add(new CoordinateTypeDataTable());
            base.Tables.Add(new ExtCameraParamsDataTable());
            base.Tables.Add(new PointDataTable());
            base.Tables.Add(new PointCoordinateDataTable());
            base.Tables.Add(new ProjectDataTable());
            base.Tables.Add(new RangeDataDataTable());
            base.Tables.Add(new ResultStateDataTable());
            base.Tables.Add(new ScanModeTypeDataTable());
            base.Tables.Add(new SetupTypeDataTable());
            base.Tables.Add(new TargetFitTypeDataTable());
            base.Tables.Add(new TargetTypeDataTable());
            base.Tables.Add(new PictureDataTable());
            base.Tables.Add(new ResultDataTable());
            base.Tables.Add(new SetupDataTable());
            base.Tables.Add(new TargetScanDataTable());
            base.Tables.Add(new FishEyePictureDataTable());
            base.Tables.Add(new TraverseDataTable());
            base.Tables.Add(new TraverseSetupDataTable());
            base.Tables.Add(new UserIntensityMapDataTable());
            base.Tables.Add(new EnvironmentalCorrectionDataTable());
            base.Tables.Add(new ActivityDataTable());
            base.Tables.Add(new LwpoDataDataTable());
            base.Tables.Add(new TagDataTable());
            base.Tables.Add(new LinkDataTable());
            base.Tables.Add(new BundleDataTable());
            base.Tables.Add(new SetupPoseDataTable());
            base.Tables.Add(new ThumbnailDataTable());
            // The AddRelation calls below read the table fields and their columns, and InitClass
            // never assigns those fields itself, so this call must stay before the first relation.
            this.InitVars(false);
            // The EnvironmentalCorrection relations, Project_ExtCameraParams and Bundle_Link carry no
            // foreign-key constraint: loaders store Guid.Empty for "no environmental correction".
            this.AddRelation("FK_Setup_LinkTo", this.tableSetup.SetupIdColumn, this.tableLink.ToSetupIdColumn, true);
            // Link refers to Setup twice, through FromSetupId and ToSetupId, and both cascade:
            // deleting a setup deletes each link that starts or ends at it, and changing a SetupId
            // rewrites both ends.
            this.AddRelation("FK_Setup_LinkFrom", this.tableSetup.SetupIdColumn, this.tableLink.FromSetupIdColumn, true);
            this.AddRelation("FK_Setup_SetupPose", this.tableSetup.SetupIdColumn, this.tableSetupPose.SetupIdColumn, true);
            this.AddRelation("FK_ActivityGroupMember_ActivityGroup", this.tableActivityGroup.ActivityGroupIdColumn, this.tableActivityGroupMember.ActivityGroupIdColumn, true);
            // BackSight refers to two coordinates, the measured centre and the original one;
            // deleting either Coordinate row deletes the back sight with it.
            this.AddRelation("FK_BackSight_MeasuredCenter", this.tableCoordinate.CoordinateIdColumn, this.tableBackSight.MeasuredCoordinateIdColumn, true);
            this.AddRelation("FK_BackSight_OrgCoordinate", this.tableCoordinate.CoordinateIdColumn, this.tableBackSight.OrgCoordinateIdColumn, true);
            this.AddRelation("FK_BackSight_Setup", this.tableSetup.SetupIdColumn, this.tableBackSight.SetupIdColumn, true);
            this.AddRelation("FK_BackSight_TargetFitType", this.tableTargetFitType.TargetFitTypeIdColumn, this.tableBackSight.TargetFitTypeIdColumn, true);
            // With constraints on, a BlobSlice row's non-null BinaryTypeId must exist in the
            // BinaryType table, so that lookup table has to hold every type used before blob
            // slices are checked.
            this.AddRelation("FK_Blob_BinaryType", this.tableBinaryType.BinaryTypeIdColumn, this.tableBlobSlice.BinaryTypeIdColumn, true);
            this.AddRelation("FK_Coordinate_CoordinateType", this.tableCoordinateType.CoordinateTypeIdColumn, this.tableCoordinate.CoordinateTypeIdColumn, true);
            this.AddRelation("FK_Picture_Blob", this.tableBlobSlice.BlobSliceIdColumn, this.tablePicture.BlobSliceIdColumn, true);
            this.AddRelation("FK_Picture_Result", this.tableResult.ResultIdColumn, this.tablePicture.ResultIdColumn, true);
            this.AddRelation("FK_PointCoordinate_Coordinate", this.tableCoordinate.CoordinateIdColumn, this.tablePointCoordinate.CoordinateIdColumn, true);
            this.AddRelation("FK_PointCoordinate_Point", this.tablePoint.PointIdColumn, this.tablePointCoordinate.PointIdColumn, true);
            this.AddRelation("FK_RangeData_Blob", this.tableBlobSlice.BlobSliceIdColumn, this.tableRangeData.BlobSliceIdColumn, true);
            this.AddRelation("FK_RangeData_Result", this.tableResult.ResultIdColumn, this.tableRangeData.ResultIdColumn, true);
            // Result rows belong to a setup through SetupId. Worked cascade: deleting a Project
            // removes its Setup rows via FK_Setup_Project, each Setup removes its Result rows
            // here, and each Result removes its RangeData, Picture, TargetScan, FishEyePicture and
            // LwpoData rows, but not the BlobSlice rows those point to.
            this.AddRelation("FK_ActivityResult_Setup", this.tableSetup.SetupIdColumn, this.tableResult.SetupIdColumn, true);
            this.AddRelation("FK_Result_ActivityType", this.tableActivityType.ActivityTypeIdColumn, this.tableResult.ActivityTypeIdColumn, true);
            // The child column is CoordinateColumn rather than an ...IdColumn like the others, but
            // it holds a CoordinateId; deleting that Coordinate row deletes the result.
            this.AddRelation("FK_Result_Coordinate", this.tableCoordinate.CoordinateIdColumn, this.tableResult.CoordinateColumn, true);
            this.AddRelation("FK_ResultState", this.tableResultState.ResultStateIdColumn, this.tableResult.ResultStateIdColumn, true);
            // Setup.StationPoint refers to a Point, so deleting a Point deletes each setup
            // standing on it and, through the Setup relations, those setups' results, links,
            // poses, back sights and tags.
            this.AddRelation("FK_Setup_Point", this.tablePoint.PointIdColumn, this.tableSetup.StationPointColumn, true);
            this.AddRelation("FK_Setup_SetupType", this.tableSetupType.SetupTypeIdColumn, this.tableSetup.SetupTypeIdColumn, true);
            this.AddRelation("FK_TargetScan_Coordinate", this.tableCoordinate.CoordinateIdColumn, this.tableTargetScan.CenterCoordinateIdColumn, true);
            this.AddRelation("FK_TargetScan_Result", this.tableResult.ResultIdColumn, this.tableTargetScan.ResultIdColumn, true);
            this.AddRelation("FK_TargetScan_TargetFitType", this.tableTargetFitType.TargetFitTypeIdColumn, this.tableTargetScan.TargetFitTypeIdColumn, true);
            this.AddRelation("FK_TargetType_TargetFitType", this.tableTargetFitType.TargetFitTypeIdColumn, this.tableTargetType.TargetFitTypeIdColumn, true);
            // No constraint here: an ExtCameraParams row may name a ProjectId with no Project row,
            // and deleting a project leaves its camera parameters behind; GetChildRows still finds
            // them while the project exists.
            this.AddRelation("Project_ExtCameraParams", this.tableProject.ProjectIdColumn, this.tableExtCameraParams.ProjectIdColumn, false);
            this.AddRelation("FK_Result_FishEyePicture", this.tableResult.ResultIdColumn, this.tableFishEyePicture.ResultIdColumn, true);
            this.AddRelation("FK_BlobSlice_FishEyePicture", this.tableBlobSlice.BlobSliceIdColumn, this.tableFishEyePicture.BlobSliceIdColumn, true);
            // A setup is reached from its project both directly here and through FK_Point_Project
            // and then FK_Setup_Point, so deleting a project deletes its setups by either path.
            this.AddRelation("FK_Setup_Project", this.tableProject.ProjectIdColumn, this.tableSetup.ProjectIdColumn, true);
            this.AddRelation("FK_Point_Project", this.tableProject.ProjectIdColumn, this.tablePoint.ProjectIdColumn, true);
            this.AddRelation("FK_Project_Traverse", this.tableProject.ProjectIdColumn, this.tableTraverse.ProjectIdColumn, true);
            this.AddRelation("FK_Coordinate_TraverseSetup", this.tableCoordinate.CoordinateIdColumn, this.tableTraverseSetup.OrgCoordinateIdColumn, true);
            // Deleting a Traverse deletes its TraverseSetup rows; deleting a Coordinate also
            // deletes the TraverseSetup rows that use it as original coordinate
            // (FK_Coordinate_TraverseSetup above).
            this.AddRelation("FK_Traverse_TraverseSetup", this.tableTraverse.TraverseIdColumn, this.tableTraverseSetup.TraverseIdColumn, true);
            this.AddRelation("FK_ActivityGroupMember_Activity", this.tableActivity.ActivityIdColumn, this.tableActivityGroupMember.ActivityIdColumn, true);
            this.AddRelation("FK_Activity_TargetFitType", this.tableTargetFitType.TargetFitTypeIdColumn, this.tableActivity.TargetFitTypeIdColumn, true);
            this.AddRelation("FK_Activity_Point", this.tablePoint.PointIdColumn, this.tableActivity.PointIdColumn, true);
            this.AddRelation("FK_Activity_ActivityType", this.tableActivityType.ActivityTypeIdColumn, this.tableActivity.ActivityTypeIdColumn, true);
            // Neither EnvironmentalCorrection relation has a constraint, so a Result or Activity
            // may hold Guid.Empty or any Id with no correction row; GetParentRow then returns null
            // instead of throwing.
            this.AddRelation("EnvironmentalCorrection_Result", this.tableEnvironmentalCorrection.EnvironmentalCorrectionIdColumn, this.tableResult.EnvironmentalCorrectionIdColumn, false);
            this.AddRelation("EnvironmentalCorrection_Activity", this.tableEnvironmentalCorrection.EnvironmentalCorrectionIdColumn, this.tableActivity.EnvironmentalCorrectionIdColumn, false);
            this.AddRelation("FK_Result_LwpoData", this.tableResult.ResultIdColumn, this.tableLwpoData.ResultIdColumn, true);
            this.AddRelation("FK_BlobSlice_LwpoData", this.tableBlobSlice.BlobSliceIdColumn, this.tableLwpoData.BlobSliceIdColumn, true);
            this.AddRelation("FK_Project_Tag", this.tableProject.ProjectIdColumn, this.tableTag.ProjectIdColumn, true);
            this.AddRelation("FK_Setup_Tag", this.tableSetup.SetupIdColumn, this.tableTag.SetupIdColumn, true);
            // A Tag can hang off a project, a setup or a blob slice, and deleting any of the three
            // deletes the tags attached to it. A null in one of these columns is not checked, so a
            // tag only needs the parents it actually names.
            this.AddRelation("FK_BlobSlice_Tag", this.tableBlobSlice.BlobSliceIdColumn, this.tableTag.BlobSliceIdColumn, true);
            // Without a constraint, a Link may name a BundleId that has no Bundle row, and
            // deleting a bundle leaves its links in place.
            this.AddRelation("Bundle_Link", this.tableBundle.BundleIdColumn, this.tableLink.BundleIdColumn, false);
            this.AddRelation("FK_Project_Thumbnail", this.tableProject.ProjectIdColumn, this.tableThumbnail.ProjectIdColumn, true);
            this.AddRelation("FK_BlobSlice_Thumbnail", this.tableBlobSlice.BlobSliceIdColumn, this.tableThumbnail.BlobSliceIdColumn, true);
            // InitVars runs again now that every relation is in this.Relations. The relation
            // fields are assigned nowhere in InitClass, so new AddRelation calls belong above this
            // line.
            this.InitVars(false);
        }

        /// <summary>
        /// Registers one parent-child link under one name. With constraint true, a
        /// ForeignKeyConstraint is first added to the child table. The DataRelation is then created
        /// with createConstraints false, so it adds no second constraint of its own. With
        /// constraint false, only the navigable relation exists and nothing is checked. A repeated
        /// relation name makes the DataSet throw DuplicateNameException.
        /// </summary>
        private void AddRelation(string name, DataColumn parent, DataColumn child, bool constraint) {
            if (constraint) {
                ForeignKeyConstraint fkc = new ForeignKeyConstraint(name, parent, child);
                child.Table.Constraints.Add(fkc);
                // AcceptChanges or RejectChanges on a parent row is not passed down to its child
                // rows.
                fkc.AcceptRejectRule = AcceptRejectRule.None;
                // Deleting a parent row deletes its child rows, and they in turn delete their own
                // children. DataRecovery sets this to Rule.None while it removes duplicate rows,
                // then restores it.
                fkc.DeleteRule = Rule.Cascade;
                // Changing a parent key writes the new value into each child row that held the old
                // one; a new SetupId, for example, reaches the Result, Link, SetupPose, BackSight
                // and Tag rows.
                fkc.UpdateRule = Rule.Cascade;
            }
            this.Relations.Add(new DataRelation(name, new DataColumn[] { parent }, new DataColumn[] { child }, false));
        }
    }
}
