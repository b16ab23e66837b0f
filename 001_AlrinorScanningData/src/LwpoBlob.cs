/*
 * Writes the LWPO calibration and tracking data of a range scan result to files, one slice per
 * write. Each WriteBinaryData call maps the data's binary type to an LWPO kind, builds a slice
 * named from the result and that kind, adds it to the blob's slice list and writes into it. Commit
 * and Rollback then close all collected slices together.
 */
namespace Alrinor.Scanning.Data
{
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using Alrinor.Scanning;
    using Alrinor.Scanning.Setups;

    public class LwpoBlob : Blob
    {
        private readonly TraceSource trace = new TraceSource("SCANCTRL");
        private readonly ScanResult scanResult;
        private readonly Setup setup;
        private LwpoBlobSlice currentSlice;
        private readonly bool deleteOnRollback;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LwpoBlob(BinaryType type, string projectPath, Setup setup, Result result)
            : base(result.Id, type, projectPath)
        {
            this.setup = setup;
            // Only a RangeScanResult is accepted; any other result, including a plain ScanResult,
            // leaves scanResult null and the constructor throws. A null result fails earlier, at
            // result.Id in the base call.
            scanResult = result as RangeScanResult;
            if (scanResult == null)
            {
                throw new ArgumentException("Wrong result type");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteBinaryData(BinaryData binaryData)
        {
            // Every call creates a fresh slice and replaces currentSlice. Earlier slices stay in
            // BlobSlices, so they are closed later by Commit or Rollback rather than here.
            currentSlice = CreateSlice(binaryData.BinaryType);

            BlobSlices.Add(currentSlice);
            currentSlice.WriteBinaryData(binaryData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LwpoBlobSlice CreateSlice(BinaryType binaryType)
        {
            LwpoType lwpoType;
            switch (binaryType)
            {
                case BinaryType.LwpoCalib:
                    lwpoType = LwpoType.Calib;
                    break;
                case BinaryType.LwpoPosttrack:
                    lwpoType = LwpoType.Posttrack;
                    break;
                case BinaryType.LwpoPretrack:
                    lwpoType = LwpoType.Pretrack;
                    break;
                default:
                    // A non-LWPO binary type throws before any path is built or any slice is
                    // added.
                    throw new NotImplementedException("Invalid lwpo blob format");
            }

            // The folder comes from the blob's own Type, while the kind comes from the written
            // data; for example, result "Scan7" with LwpoPosttrack data yields
            // "Scan7_Posttrack.lwpo".
            string relativePath = GetResultRelativePath(setup, scanResult, Type);
            string fileName = string.Format("{0}_{1}.lwpo", scanResult.Name, lwpoType);
            return new LwpoBlobSlice(ProjectPath, relativePath, fileName, lwpoType, ResultId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Commit()
        {
            this.CloseBlobSlices();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Rollback()
        {
            this.CloseBlobSlices();
            // Files are removed only when deleteOnRollback is set; otherwise the closed slices
            // remain on disk.
            if (deleteOnRollback)
            {
                this.DeleteBlobSlices();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void DeleteBlobSlices()
        {
            // The foreach casts each entry to FileBlobSlice, so a slice of any other type would
            // throw InvalidCastException here.
            foreach (FileBlobSlice slice in BlobSlices)
            {
                slice.Delete();
            }
        }
    }
}
