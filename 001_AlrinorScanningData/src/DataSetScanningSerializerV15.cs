/*
 * Adds external camera parameter records on top of the version 14 format. Save writes everything
 * the base writes, then one EXTCAMERAPARAMS record per ExtCameraParams row, each followed by
 * SeparatorMagic. On load, LoadTable lets the base handle the item type first and then hands
 * EXTCAMERAPARAMS to LoadExtCameraParams. A record carries the project id, a numeric serial
 * number, model name, width, height, a timestamp, an array length, four arrays of PxLengh doubles
 * and a user name. Writer and reader keep that field order.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV15 : DataSetScanningSerializerV14
    {
        /// <summary>
        /// Number of doubles in each of the four parameter arrays. Save writes it into the stream,
        /// and the loaders size and fill their arrays with it.
        /// </summary>
        protected const Int32 PxLengh = 7;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV15(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset,
                   streamReader,
                   streamWriter)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadTable(ItemType itemType)
        {
            base.LoadTable(itemType);

            switch (itemType)
            {
                case ItemType.EXTCAMERAPARAMS:
                    LoadExtCameraParams();
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save()
        {
            base.Save();

            foreach (DataSetScanning.ExtCameraParamsRow row in Dataset.ExtCameraParams)
            {
                Save(row);
                StreamWriter.Write(SeparatorMagic);
            }
        }

        #region [Load/Save ExtCameraParams Rows]

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadExtCameraParams()
        {
            DataSetScanning.ProjectRow project   = GetRow<DataSetScanning.ProjectRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            // The serial number is stored as an Int32 and turned back into text, so leading zeros
            // are lost: a serial of "00123" is saved as 123 and loads as "123".
            string serialNumber                 = StreamReader.ReadInt32().ToString();
            string modelName                    = StreamReader.ReadString();

            int width                           = StreamReader.ReadInt32();
            int height                          = StreamReader.ReadInt32();

            // FromBinary reverses the ToBinary call in Save, so the timestamp keeps its
            // DateTimeKind through the round trip.
            DateTime timestamp                  = DateTime.FromBinary(StreamReader.ReadInt64());
            
            Console.WriteLine("LoadExtCameraParams {0}!!", timestamp.ToString("hh:mm:ss.FFF"));

            // Skips the array length that Save writes. The arrays below are always read as PxLengh
            // values each, whatever this number holds.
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

            Dataset.ExtCameraParams.AddExtCameraParamsRow(project, serialNumber, timestamp, modelName, width, height,
                                                          p0, p1, p2, p3, userName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.ExtCameraParamsRow row)
        {
            StreamWriter.Write((byte)ItemType.EXTCAMERAPARAMS);
            StreamWriter.Write(row.ProjectId.ToByteArray());
            // Convert.ToInt32 turns a null serial number into 0 and throws FormatException for
            // text that is not an integer, so the row must hold a numeric serial here.
            StreamWriter.Write(Convert.ToInt32(row.SerialNumber));
            StreamWriter.Write(row.ModelName ?? "");
            StreamWriter.Write(row.Width);
            StreamWriter.Write(row.Height);
            StreamWriter.Write(row.Timestamp.ToBinary());
            Console.WriteLine("Save {0}!!", row.Timestamp.ToString("hh:mm:ss.FFF"));
            StreamWriter.Write(DataSetScanningSerializerV15.PxLengh);

            // Each of P0 to P3 must hold at least PxLengh entries, or indexing throws. Entries
            // beyond PxLengh are not written.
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
        #endregion
    }
}
