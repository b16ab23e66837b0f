/*
 * First concrete serializer in the chain. It changes the target-scan layout, appends a target
 * offset to each backsight record, and reports an empty setup-result Guid. Target scans are loaded
 * field by field into a row from NewTargetScanRow, which is then added to the table. Backsights
 * are built from the values read and passed to AddBackSightRow, as in V2. For each element the
 * Save and Load methods must list the same fields in the same order. The derived V5 to V8
 * serializers shown do not override these methods.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
	public class DataSetScanningSerializerV4 : DataSetScanningSerializerV3
	{
		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataSetScanningSerializerV4( DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter )
			: base( dataset, streamReader, streamWriter )
		{
		}

		#endregion

		#region Methods

		#region TargetScan

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void LoadTargetScan()
		{
			// Every field is set before AddTargetScanRow, so the row enters the table already
			// complete.
			var scanRow = Dataset.TargetScan.NewTargetScanRow();
			scanRow.ResultId = new Guid( StreamReader.ReadBytes( Const.LengthGuid ) );
			scanRow.DataIndex = StreamReader.ReadInt32();
			scanRow.TargetCenterX = StreamReader.ReadDouble();
			scanRow.TargetCenterY = StreamReader.ReadDouble();
			scanRow.TargetCenterZ = StreamReader.ReadDouble();
			scanRow.NormalVectorX = StreamReader.ReadDouble();
			scanRow.NormalVectorY = StreamReader.ReadDouble();
			scanRow.NormalVectorZ = StreamReader.ReadDouble();
			scanRow.TargetId = StreamReader.ReadString();
			scanRow.TargetTypeName = StreamReader.ReadString();
			scanRow.TargetFitTypeId = StreamReader.ReadInt32();
			scanRow.TargetHeight = StreamReader.ReadDouble();
			scanRow.TargetDiameter = StreamReader.ReadDouble();
			// Guid.Empty in the stream marks a missing center coordinate. It is the value Save
			// writes when CenterCoordinateId is null, and here it is turned back into a null.
			var centerCoordinateId = new Guid( StreamReader.ReadBytes( Const.LengthGuid ) );
			if( centerCoordinateId.Equals( Guid.Empty ) )
			{
				scanRow.SetCenterCoordinateIdNull();
			}
			else
			{
				scanRow.CenterCoordinateId = centerCoordinateId;
			}
			// The target offset is the last field of the record, after the center coordinate Guid,
			// matching Save.
			scanRow.TargetOffset = StreamReader.ReadDouble();
			// Plane distance and target angle are not stored in this layout, so they are set to
			// null explicitly.
			scanRow.SetPlaneDistanceNull();
			scanRow.SetTargetAngleNull();
			Dataset.TargetScan.AddTargetScanRow( scanRow );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Save(DataSetScanning.TargetScanRow row)
		{
			StreamWriter.Write( (byte)DataSetScanning.ElementTypes.TargetScan );
			StreamWriter.Write( row.ResultId.ToByteArray() );
			StreamWriter.Write( row.DataIndex );
			StreamWriter.Write( row.TargetCenterX );
			StreamWriter.Write( row.TargetCenterY );
			StreamWriter.Write( row.TargetCenterZ );
			StreamWriter.Write( row.NormalVectorX );
			StreamWriter.Write( row.NormalVectorY );
			StreamWriter.Write( row.NormalVectorZ );
			StreamWriter.Write( row.TargetId );
			StreamWriter.Write( row.TargetTypeName );
			StreamWriter.Write( row.TargetFitTypeId );
			StreamWriter.Write( row.TargetHeight );
			StreamWriter.Write( row.TargetDiameter );
			StreamWriter.Write( row.IsCenterCoordinateIdNull() ? Guid.Empty.ToByteArray() : row.CenterCoordinateId.ToByteArray() );
			StreamWriter.Write( row.TargetOffset );
		}
		#endregion

		#region Backsight

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void LoadBacksight()
		{
			var setupRow = GetRow< DataSetScanning.SetupRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var dataIndex = StreamReader.ReadInt32();
			var orgCoordinateRow = GetRow< DataSetScanning.CoordinateRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var measuredCoordinateRow = GetRow< DataSetScanning.CoordinateRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var targetScanResultGuid = new Guid( StreamReader.ReadBytes( Const.LengthGuid ) );
			var usedForCalculation = StreamReader.ReadBoolean();
			var targetTypeName = StreamReader.ReadString();
			var targetTypeRow = TargetFitTypes[ StreamReader.ReadInt32() ];
			var targetHeight = StreamReader.ReadDouble();
			var targetDiameter = StreamReader.ReadDouble();
			var targetId = StreamReader.ReadString();
			var deltaAz = StreamReader.ReadDouble();
			// Unlike V2, this layout stores the target offset as the final field, so it is read
			// here instead of being fixed at 0.
			var targetOffset = StreamReader.ReadDouble();
			Dataset.BackSight.AddBackSightRow( setupRow, dataIndex, orgCoordinateRow, measuredCoordinateRow,
				targetScanResultGuid, usedForCalculation, targetId, targetTypeName,
				targetTypeRow, targetHeight, targetOffset, targetDiameter, deltaAz );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Save(DataSetScanning.BackSightRow row)
		{
			StreamWriter.Write( (byte)DataSetScanning.ElementTypes.BackSight );
			StreamWriter.Write( row.SetupId.ToByteArray() );
			StreamWriter.Write( row.DataIndex );
			StreamWriter.Write( row.IsOrgCoordinateIdNull() ? Guid.Empty.ToByteArray() : row.OrgCoordinateId.ToByteArray() );
			StreamWriter.Write( row.IsMeasuredCoordinateIdNull() ? Guid.Empty.ToByteArray() : row.MeasuredCoordinateId.ToByteArray() );
			StreamWriter.Write( row.TargetScanResultId.ToByteArray() );
			StreamWriter.Write( row.UsedForCalculation );
			StreamWriter.Write( row.TargetTypeName );
			StreamWriter.Write( row.TargetFitTypeId );
			StreamWriter.Write( row.TargetHeight );
			StreamWriter.Write( row.TargetDiameter );
			StreamWriter.Write( row.TargetId );
			StreamWriter.Write( row.DeltaAz );
			// Appended after DeltaAz, which makes a backsight record here eight bytes longer than
			// in the V2 layout while all earlier fields keep their positions.
			StreamWriter.Write( row.TargetOffset );
		}
		#endregion


		/// <summary>
		/// Returns Guid.Empty for this layout and for each derived serializer shown, since none of
		/// them override it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Guid GetLoadSetupResultGuid()
		{
			return Guid.Empty;
		}

		#endregion
	}
}
