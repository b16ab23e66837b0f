/*
 * A file-backed slice for one result that holds a single binary payload and records the payload's
 * CRC-32. The constructor creates the slice file through the base class with recreation
 * disallowed, and fixes Session and DataIndex at 0. WriteBinaryData checks the declared size and
 * the stream before hashing and copying the data.
 */
using System.Diagnostics;
using Alrinor.Scanning.Mathematics;
using System.Collections.Generic;

namespace Alrinor.Scanning.Data
{
    public class LwpoBlobSlice : FileBlobSlice, ILwpoBlobSlice
    {
        private readonly TraceSource tracer = new TraceSource("SCANSTORE");
        public System.Guid ResultId { get; private set; }

        public int DataIndex { get; private set; }

        public int Session { get; private set; }

        public LwpoType LwpoTypeId { get; private set; }

        public uint Crc32 { get; private set; }


        public LwpoBlobSlice(string projectPath, string resultPathSubPath, string filename, LwpoType lwpoTypeId, System.Guid resultId)
        {
            ResultId = resultId;
            LwpoTypeId = lwpoTypeId;

            Session = 0;
            DataIndex = 0;

            // With false, the base class is asked not to replace a file that already exists at
            // this path.
            var allowRecreate = false;

            CreateBlobSliceFile(projectPath, resultPathSubPath, filename, allowRecreate);
        }

        public void WriteBinaryData(Alrinor.Scanning.BinaryData binaryData)
        {
            // The declared Size must equal the real data length, or the line is rejected before
            // anything is written.
            if (binaryData.Size != binaryData.Data.Length)
            {
                tracer.TraceEvent(TraceEventType.Warning, 0, "WriteBinaryData: line {0} - invalid data size", binaryData.LineNumber);
                throw new System.Exception("Line invalid");
            }

            if (Stream == null)
            {
                tracer.TraceEvent(TraceEventType.Warning, 0, "WriteBinaryData: line {0} - stream closed", binaryData.LineNumber);
                throw new System.Exception("Stream closed");
            }

            // The checksum is taken before the copy and replaced on each call, so after several
            // writes it covers only the last payload. The stream is neither flushed nor closed
            // here.
            Crc32 = CRCCalculator.Crc32(binaryData.Data);
            binaryData.Data.CopyTo(Stream);
        }
    }
}
