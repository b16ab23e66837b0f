namespace Alrinor.Scanning.Data {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class DataSetScanning : global::System.Data.DataSet {

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        internal void InitVars(bool initTable) {
            this.tableVersionHistory = ((VersionHistoryDataTable)(base.Tables["VersionHistory"]));
            if ((initTable == true)) {
                if ((this.tableVersionHistory != null)) {
                    this.tableVersionHistory.InitVars();
                }
            }

            this.tableActivityGroup = ((ActivityGroupDataTable)(base.Tables["ActivityGroup"]));
            if ((initTable == true)) {
                if ((this.tableActivityGroup != null)) {
                    this.tableActivityGroup.InitVars();
                }
            }
            this.tableActivityGroupMember = ((ActivityGroupMemberDataTable)(base.Tables["ActivityGroupMember"]));
            if ((initTable == true)) {
                if ((this.tableActivityGroupMember != null)) {
                    this.tableActivityGroupMember.InitVars();
                }
            }
            this.tableActivityType = ((ActivityTypeDataTable)(base.Tables["ActivityType"]));
            if ((initTable == true)) {
                if ((this.tableActivityType != null)) {
                    this.tableActivityType.InitVars();
                }
            }
            this.tableBackSight = ((BackSightDataTable)(base.Tables["BackSight"]));
            if ((initTable == true)) {
                if ((this.tableBackSight != null)) {
                    this.tableBackSight.InitVars();
                }
            }
            this.tableBinaryType = ((BinaryTypeDataTable)(base.Tables["BinaryType"]));
            if ((initTable == true)) {
                if ((this.tableBinaryType != null)) {
                    this.tableBinaryType.InitVars();
                }
            }
            this.tableBlobSlice = ((BlobSliceDataTable)(base.Tables["BlobSlice"]));
            if ((initTable == true)) {
                if ((this.tableBlobSlice != null)) {
                    this.tableBlobSlice.InitVars();
                }
            }
            this.tableCoordinate = ((CoordinateDataTable)(base.Tables["Coordinate"]));
            if ((initTable == true)) {
                if ((this.tableCoordinate != null)) {
                    this.tableCoordinate.InitVars();
                }
            }
            this.tableCoordinateType = ((CoordinateTypeDataTable)(base.Tables["CoordinateType"]));
            if ((initTable == true)) {
                if ((this.tableCoordinateType != null)) {
                    this.tableCoordinateType.InitVars();
                }
            }
            this.tableExtCameraParams = ((ExtCameraParamsDataTable)(base.Tables["ExtCameraParams"]));
            if ((initTable == true)) {
                if ((this.tableExtCameraParams != null)) {
                    this.tableExtCameraParams.InitVars();
                }
            }
            this.tablePoint = ((PointDataTable)(base.Tables["Point"]));
            if ((initTable == true)) {
                if ((this.tablePoint != null)) {
                    this.tablePoint.InitVars();
                }
            }
            this.tablePointCoordinate = ((PointCoordinateDataTable)(base.Tables["PointCoordinate"]));
            if ((initTable == true)) {
                if ((this.tablePointCoordinate != null)) {
                    this.tablePointCoordinate.InitVars();
                }
            }
            this.tableProject = ((ProjectDataTable)(base.Tables["Project"]));
            if ((initTable == true)) {
                if ((this.tableProject != null)) {
                    this.tableProject.InitVars();
                }
            }
            this.tableRangeData = ((RangeDataDataTable)(base.Tables["RangeData"]));
            if ((initTable == true)) {
                if ((this.tableRangeData != null)) {
                    this.tableRangeData.InitVars();
                }
            }
            this.tableResultState = ((ResultStateDataTable)(base.Tables["ResultState"]));
            if ((initTable == true)) {
                if ((this.tableResultState != null)) {
                    this.tableResultState.InitVars();
                }
            }
            this.tableScanModeType = ((ScanModeTypeDataTable)(base.Tables["ScanModeType"]));
            if ((initTable == true)) {
                if ((this.tableScanModeType != null)) {
                    this.tableScanModeType.InitVars();
                }
            }
            this.tableSetupType = ((SetupTypeDataTable)(base.Tables["SetupType"]));
            if ((initTable == true)) {
                if ((this.tableSetupType != null)) {
                    this.tableSetupType.InitVars();
                }
            }
            this.tableTargetFitType = ((TargetFitTypeDataTable)(base.Tables["TargetFitType"]));
            if ((initTable == true)) {
                if ((this.tableTargetFitType != null)) {
                    this.tableTargetFitType.InitVars();
                }
            }
            this.tableTargetType = ((TargetTypeDataTable)(base.Tables["TargetType"]));
            if ((initTable == true)) {
                if ((this.tableTargetType != null)) {
                    this.tableTargetType.InitVars();
                }
            }
            this.tablePicture = ((PictureDataTable)(base.Tables["Picture"]));
            if ((initTable == true)) {
                if ((this.tablePicture != null)) {
                    this.tablePicture.InitVars();
                }
            }
            this.tableResult = ((ResultDataTable)(base.Tables["Result"]));
            if ((initTable == true)) {
                if ((this.tableResult != null)) {
                    this.tableResult.InitVars();
                }
            }
            this.tableSetup = ((SetupDataTable)(base.Tables["Setup"]));
            if ((initTable == true)) {
                if ((this.tableSetup != null)) {
                    this.tableSetup.InitVars();
                }
            }
            this.tableTargetScan = ((TargetScanDataTable)(base.Tables["TargetScan"]));
            if ((initTable == true)) {
                if ((this.tableTargetScan != null)) {
                    this.tableTargetScan.InitVars();
                }
            }
            this.tableFishEyePicture = ((FishEyePictureDataTable)(base.Tables["FishEyePicture"]));
            if ((initTable == true)) {
                if ((this.tableFishEyePicture != null)) {
                    this.tableFishEyePicture.InitVars();
                }
            }
            this.tableTraverse = ((TraverseDataTable)(base.Tables["Traverse"]));
            if ((initTable == true)) {
                if ((this.tableTraverse != null)) {
                    this.tableTraverse.InitVars();
                }
            }
            this.tableTraverseSetup = ((TraverseSetupDataTable)(base.Tables["TraverseSetup"]));
            if ((initTable == true)) {
                if ((this.tableTraverseSetup != null)) {
                    this.tableTraverseSetup.InitVars();
                }
            }
            this.tableUserIntensityMap = ((UserIntensityMapDataTable)(base.Tables["UserIntensityMap"]));
            if ((initTable == true)) {
                if ((this.tableUserIntensityMap != null)) {
                    this.tableUserIntensityMap.InitVars();
                }
            }
            this.tableEnvironmentalCorrection = ((EnvironmentalCorrectionDataTable)(base.Tables["EnvironmentalCorrection"]));
            if ((initTable == true)) {
                if ((this.tableEnvironmentalCorrection != null)) {
                    this.tableEnvironmentalCorrection.InitVars();
                }
            }
            this.tableActivity = ((ActivityDataTable)(base.Tables["Activity"]));
            if ((initTable == true)) {
                if ((this.tableActivity != null)) {
                    this.tableActivity.InitVars();
                }
            }
            this.tableLwpoData = ((LwpoDataDataTable)(base.Tables["LwpoData"]));
            if ((initTable == true)) {
                if ((this.tableLwpoData != null)) {
                    this.tableLwpoData.InitVars();
                }
            }
            this.tableTag = ((TagDataTable)(base.Tables["Tag"]));
            if ((initTable == true)) {
                if ((this.tableTag != null)) {
                    this.tableTag.InitVars();
                }
            }
            this.tableLink = ((LinkDataTable)(base.Tables["Link"]));
            if ((initTable == true)) {
                if ((this.tableLink != null)) {
                    this.tableLink.InitVars();
                }
            }
            this.tableBundle = ((BundleDataTable)(base.Tables["Bundle"]));
            if ((initTable == true)) {
                if ((this.tableBundle != null)) {
                    this.tableBundle.InitVars();
                }
            }
            this.tableSetupPose = ((SetupPoseDataTable)(base.Tables["SetupPose"]));
            if ((initTable == true)) {
                if ((this.tableSetupPose != null)) {
                    this.tableSetupPose.InitVars();
                }
            }
            this.tableThumbnail = ((ThumbnailDataTable)(base.Tables["Thumbnail"]));
            if ((initTable == true)) {
                if ((this.tableThumbnail != null)) {
                    this.tableThumbnail.InitVars();
                }
            }
            this.relationFK_Setup_LinkTo = this.Relations["FK_Setup_LinkTo"];
            this.relationFK_Setup_LinkFrom = this.Relations["FK_Setup_LinkFrom"];
            this.relationFK_Setup_SetupPose = this.Relations["FK_Setup_SetupPose"];
            this.relationFK_ActivityGroupMember_ActivityGroup = this.Relations["FK_ActivityGroupMember_ActivityGroup"];
            this.relationFK_BackSight_MeasuredCenter = this.Relations["FK_BackSight_MeasuredCenter"];
            this.relationFK_BackSight_OrgCoordinate = this.Relations["FK_BackSight_OrgCoordinate"];
            this.relationFK_BackSight_Setup = this.Relations["FK_BackSight_Setup"];
            this.relationFK_BackSight_TargetFitType = this.Relations["FK_BackSight_TargetFitType"];
            this.relationFK_Blob_BinaryType = this.Relations["FK_Blob_BinaryType"];
            this.relationFK_Coordinate_CoordinateType = this.Relations["FK_Coordinate_CoordinateType"];
            this.relationFK_Picture_Blob = this.Relations["FK_Picture_Blob"];
            this.relationFK_Picture_Result = this.Relations["FK_Picture_Result"];
            this.relationFK_PointCoordinate_Coordinate = this.Relations["FK_PointCoordinate_Coordinate"];
            this.relationFK_PointCoordinate_Point = this.Relations["FK_PointCoordinate_Point"];
            this.relationFK_RangeData_Blob = this.Relations["FK_RangeData_Blob"];
            this.relationFK_RangeData_Result = this.Relations["FK_RangeData_Result"];
            this.relationFK_ActivityResult_Setup = this.Relations["FK_ActivityResult_Setup"];
            this.relationFK_Result_ActivityType = this.Relations["FK_Result_ActivityType"];
            this.relationFK_Result_Coordinate = this.Relations["FK_Result_Coordinate"];
            this.relationFK_ResultState = this.Relations["FK_ResultState"];
            this.relationFK_Setup_Point = this.Relations["FK_Setup_Point"];
            this.relationFK_Setup_SetupType = this.Relations["FK_Setup_SetupType"];
            this.relationFK_TargetScan_Coordinate = this.Relations["FK_TargetScan_Coordinate"];
            this.relationFK_TargetScan_Result = this.Relations["FK_TargetScan_Result"];
            this.relationFK_TargetScan_TargetFitType = this.Relations["FK_TargetScan_TargetFitType"];
            this.relationFK_TargetType_TargetFitType = this.Relations["FK_TargetType_TargetFitType"];
            this.relationProject_ExtCameraParams = this.Relations["Project_ExtCameraParams"];
            this.relationFK_Result_FishEyePicture = this.Relations["FK_Result_FishEyePicture"];
            this.relationFK_BlobSlice_FishEyePicture = this.Relations["FK_BlobSlice_FishEyePicture"];
            this.relationFK_Setup_Project = this.Relations["FK_Setup_Project"];
            this.relationFK_Point_Project = this.Relations["FK_Point_Project"];
            this.relationFK_Project_Traverse = this.Relations["FK_Project_Traverse"];
            this.relationFK_Coordinate_TraverseSetup = this.Relations["FK_Coordinate_TraverseSetup"];
            this.relationFK_Traverse_TraverseSetup = this.Relations["FK_Traverse_TraverseSetup"];
            this.relationFK_ActivityGroupMember_Activity = this.Relations["FK_ActivityGroupMember_Activity"];
            this.relationFK_Activity_TargetFitType = this.Relations["FK_Activity_TargetFitType"];
            this.relationFK_Activity_Point = this.Relations["FK_Activity_Point"];
            this.relationFK_Activity_ActivityType = this.Relations["FK_Activity_ActivityType"];
            this.relationEnvironmentalCorrection_Result = this.Relations["EnvironmentalCorrection_Result"];
            this.relationEnvironmentalCorrection_Activity = this.Relations["EnvironmentalCorrection_Activity"];
            this.relationFK_Result_LwpoData = this.Relations["FK_Result_LwpoData"];
            this.relationFK_BlobSlice_LwpoData = this.Relations["FK_BlobSlice_LwpoData"];
            this.relationFK_Project_Tag = this.Relations["FK_Project_Tag"];
            this.relationFK_Setup_Tag = this.Relations["FK_Setup_Tag"];
            this.relationFK_BlobSlice_Tag = this.Relations["FK_BlobSlice_Tag"];
            this.relationBundle_Link = this.Relations["Bundle_Link"];
            this.relationFK_Project_Thumbnail = this.Relations["FK_Project_Thumbnail"];
            this.relationFK_BlobSlice_Thumbnail = this.Relations["FK_BlobSlice_Thumbnail"];
        }

    }
}

#pragma warning restore 1591
