/*
 * Appends the id of a setup's result to each setup record. Save writes it as the guid's bytes
 * after the base fields, and GetLoadSetupResultGuid reads those bytes back from the stream when a
 * setup is loaded.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV17 : DataSetScanningSerializerV16
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV17(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset,
                   streamReader,
                   streamWriter)
        { }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.SetupRow row)
        {
            base.Save(row);
            StreamWriter.Write(row.ResultID.ToByteArray());  
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Guid GetLoadSetupResultGuid()
        {
        		return new Guid(StreamReader.ReadBytes(Const.LengthGuid));
        }
    }
}
