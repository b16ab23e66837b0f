/*
 * Stores the external camera serial number as a string instead of an Int32, and reuses the version
 * 17 handling for everything else. LoadExtCameraParams and Save both replace the version 15
 * methods. The rest of the record keeps its field order: project id, model, width, height,
 * timestamp, array length, the four PxLengh-double arrays and the user name.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV18 : DataSetScanningSerializerV17
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV18(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset,
                   streamReader,
                   streamWriter)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadExtCameraParams()
        {
            DataSetScanning.ProjectRow prjRow = GetRow<DataSetScanning.ProjectRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            // Read as text, so a serial such as "00123" loads unchanged, unlike in the numeric
            // version 15 layout.
            string serialNumber       = StreamReader.ReadString();
            string modelName          = StreamReader.ReadString();

            int width                 = StreamReader.ReadInt32();
            int height                = StreamReader.ReadInt32();

            DateTime timestamp        = DateTime.FromBinary(StreamReader.ReadInt64());

            // The array length that Save writes is read and dropped. Each array is always filled
            // with exactly PxLengh doubles.
            StreamReader.ReadInt32();

            double[] p0 = new double[DataSetScanningSerializerV15.PxLengh];
            double[] p1 = new double[DataSetScanningSerializerV15.PxLengh];
            double[] p2 = new double[DataSetScanningSerializerV15.PxLengh];
            double[] p3 = new double[DataSetScanningSerializerV15.PxLengh];

            for (int i = 0; i < DataSetScanningSerializerV15.PxLengh; i++)
            {
                p0[i] = StreamReader.ReadDouble();
            }

            for (int i = 0; i < DataSetScanningSerializerV15.PxLengh; i++)
            {
                p1[i] = StreamReader.ReadDouble();
            }

            for (int i = 0; i < DataSetScanningSerializerV15.PxLengh; i++)
            {
                p2[i] = StreamReader.ReadDouble();
            }

            for (int i = 0; i < DataSetScanningSerializerV15.PxLengh; i++)
            {
                p3[i] = StreamReader.ReadDouble();
            }

            string userName = StreamReader.ReadString();

            // The new row links to the project row resolved from the leading guid of the record.
            Dataset.ExtCameraParams.AddExtCameraParamsRow(prjRow, serialNumber, timestamp, modelName, width, height,
                                                          p0, p1, p2, p3, userName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.ExtCameraParamsRow row)
        {
            StreamWriter.Write((byte)ItemType.EXTCAMERAPARAMS);
            StreamWriter.Write(row.ProjectId.ToByteArray());
            // A null serial number is written as an empty string, so it loads back as "" rather
            // than null. The same holds for the model name and the user name.
            StreamWriter.Write(row.SerialNumber ?? "");
            StreamWriter.Write(row.ModelName ?? "");
            StreamWriter.Write(row.Width);
            StreamWriter.Write(row.Height);
            StreamWriter.Write(row.Timestamp.ToBinary());
            Console.WriteLine("Save {0}!!", row.Timestamp.ToString("hh:mm:ss.FFF"));
            StreamWriter.Write(DataSetScanningSerializerV15.PxLengh);

            // P0 to P3 each need at least PxLengh entries, or indexing throws.
            for (int i = 0; i < DataSetScanningSerializerV15.PxLengh; i++)
            {
                StreamWriter.Write(row.P0[i]);
            }

            for (int i = 0; i < DataSetScanningSerializerV15.PxLengh; i++)
            {
                StreamWriter.Write(row.P1[i]);
            }

            for (int i = 0; i < DataSetScanningSerializerV15.PxLengh; i++)
            {
                StreamWriter.Write(row.P2[i]);
            }

            for (int i = 0; i < DataSetScanningSerializerV15.PxLengh; i++)
            {
                StreamWriter.Write(row.P3[i]);
            }

            StreamWriter.Write(row.UserName ?? "");
        }
    }
}
