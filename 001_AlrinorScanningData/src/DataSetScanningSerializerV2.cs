/*
 * Reads and writes backsight records in a binary layout that has no target offset, overriding the
 * backsight pair of the V1 serializer this class derives from. Save writes an element-type byte
 * and then fixed fields. LoadBacksight begins at the setup Guid, reads the same fields in the same
 * order, and adds the row to the dataset's BackSight table. The field order in the two methods
 * must match exactly, because the stream is read one value after another with nothing to mark each
 * field.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
	public abstract class DataSetScanningSerializerV2 : DataSetScanningSerializerV1
	{
		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected DataSetScanningSerializerV2( DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter )
			: base( dataset, streamReader, streamWriter )
		{
		}

		#endregion

		#region Methods

		#region Backsight

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void LoadBacksight()
		{
			// Each Guid is read as Const.LengthGuid raw bytes, which is the counterpart of the
			// Guid.ToByteArray calls in Save.
			var setupRow = GetRow< DataSetScanning.SetupRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var dataIndex = StreamReader.ReadInt32();
			var orgCoordinateRow = GetRow< DataSetScanning.CoordinateRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var measuredCoordinateRow = GetRow< DataSetScanning.CoordinateRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var targetScanResultGuid = new Guid( StreamReader.ReadBytes( Const.LengthGuid ) );
			var usedForCalculation = StreamReader.ReadBoolean();
			var targetTypeName = StreamReader.ReadString();
			// The stored integer is the TargetFitTypeId that Save writes, and it is used here as a
			// key into TargetFitTypes.
			var targetTypeRow = TargetFitTypes[ StreamReader.ReadInt32() ];
			var targetHeight = StreamReader.ReadDouble();
			var targetDiameter = StreamReader.ReadDouble();
			var targetId = StreamReader.ReadString();
			var deltaAz = StreamReader.ReadDouble();
			// This layout stores no offset, so every backsight loaded through it gets 0.
			double targetOffset = 0;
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
			// A null coordinate ID is stored as Guid.Empty, so the slot is present in every
			// record.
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
		}
		#endregion

		#endregion
	}
}
