/*
 * Extends target-scan records with a plane distance and a target angle, and keeps the version 15
 * handling of every other record type. Save writes the base fields and appends the two doubles.
 * LoadTargetScan reads the whole record and ends with those two values, so its reads must follow
 * the order the base Save writes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV16 : DataSetScanningSerializerV15
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV16(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset,
                   streamReader,
                   streamWriter)
        { }

        #region [Load/Save TargetScan Rows]

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadTargetScan()
        {
            // The row is built detached with NewTargetScanRow so its nullable columns can be set
            // or marked null before AddTargetScanRow puts it into the table.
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

            Guid centerCoordinateId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));

            // An empty guid in the stream stands for a missing center coordinate and becomes a
            // null column.
            if (centerCoordinateId.Equals(Guid.Empty))
                row.SetCenterCoordinateIdNull();
            else
                row.CenterCoordinateId = centerCoordinateId;
            row.TargetOffset = StreamReader.ReadDouble();

            double planeDistance = StreamReader.ReadDouble();
            // NaN marks a null value in both double fields, so a stored value that really is NaN
            // also loads back as null.
            if (double.IsNaN(planeDistance))
                row.SetPlaneDistanceNull();
            else
                row.PlaneDistance = planeDistance;
            double angle = StreamReader.ReadDouble();
            if (double.IsNaN(angle))
                row.SetTargetAngleNull();
            else
                row.TargetAngle = angle;

            Dataset.TargetScan.AddTargetScanRow(row);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.TargetScanRow row)
        {
            base.Save(row);
            // These two doubles go after everything base.Save wrote, matching the last two reads
            // in LoadTargetScan.
            StreamWriter.Write(row.IsPlaneDistanceNull() ? Double.NaN : row.PlaneDistance);
            StreamWriter.Write(row.IsTargetAngleNull() ? Double.NaN : row.TargetAngle);
        }

        #endregion
    }
}
