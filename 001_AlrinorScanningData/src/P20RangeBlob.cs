/*
 * Splits the range or target scan data of one scan result into file slices and checks the line
 * total at commit. WriteBinaryData routes each block by its binary type and result kind to one of
 * three writers; each writer starts a new slice on a session change, a pass change or a full
 * slice. The shared currentSlice is the only slice written to; a new slice is added to BlobSlices
 * before it is written. Commit checks the stored line count against the expected count and then
 * closes the slices. Rollback closes them and, for target scans only, deletes the files and
 * empties the list.
 */
namespace Alrinor.Scanning.Data
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Alrinor.Scanning;
    using Alrinor.Scanning.Setups;
    using Alrinor.Scanning.Tools;

    public class P20RangeBlob : Blob
    {
        private readonly TraceSource trace = new TraceSource("SCANCTRL");
        private readonly ScanResult scanResult;
        private readonly Setup setup;
        private P20RangeBlobSlice currentSlice;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public P20RangeBlob(BinaryType type, string projectPath, Setup setup, Result result)
            : base(result.Id, type, projectPath)
        {
            this.setup = setup;
            // Any ScanResult subtype is accepted; a null result fails earlier, at result.Id in the
            // base call.
            scanResult = result as ScanResult;
            if (scanResult == null)
            {
                throw new ArgumentException("Wrong result type");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private P20RangeBlobSlice CreateSlice(int session, int sliceIndex, short pass, int maxLines)
        {
            // The number of existing slices is the position the new slice will take, and callers
            // pass the same count as sliceIndex.
            int sliceCount = BlobSlices.Count();
            string extension;
            // The extension follows the blob's own Type, not the type of the data being written:
            // timestamp types get "bin" and raw XYZ/amplitude types get "raw".
            switch (Type)
            {
                case BinaryType.RangePassTimestamp:
                case BinaryType.TargetScanTimestampXYZ:
                    extension = "bin";
                    break;
                case BinaryType.RangePassRawXYZAmp:
                case BinaryType.TargetScanRawXYZAmp:
                    extension = "raw";
                    break;
                default:
                    throw new NotImplementedException("Invalid blob format");
            }

            string relativePath = GetResultRelativePath(setup, scanResult, Type);
            // For example, with result "R1", three existing slices, pass 1 and a raw blob, the
            // name is "R1_3_1.raw".
            string fileName = string.Format("{0}_{1}_{2}.{3}", scanResult.Name, sliceCount, pass, extension);
            if (scanResult is TargetScanResult)
            {
                // Target scans replace that name with a run-numbered one, so repeated scans into
                // the same folder do not reuse names.
                fileName = GetTargetScanFileName(relativePath, extension, sliceCount);
            }

            return new P20RangeBlobSlice(ProjectPath, relativePath, fileName, sliceIndex, session, pass, scanResult.Id, maxLines, scanResult.NumEl, scanResult.NumReturns);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTargetScanFileName(string relativePath, string extension, int sliceCount)
        {
            string directory = Path.Combine(ProjectPath, relativePath);
            if (!Directory.Exists(directory))
            {
                // With no folder yet, the first run number is 00, giving for example "T_00_0.bin".
                return string.Format("{0}_{1:00}_{2}.{3}", scanResult.Name, 0, sliceCount, extension);
            }

            string[] existingNames = Directory.GetFiles(directory, "*." + extension).Select(Path.GetFileNameWithoutExtension).ToArray();
            if (!existingNames.Any())
            {
                return string.Format("{0}_{1:00}_{2}.{3}", scanResult.Name, 0, sliceCount, extension);
            }

            int maxNumber = -1;
            foreach (string name in existingNames)
            {
                // Each existing name is read as result name, underscore, a two-digit run number,
                // and a final digit that is compared with the slice count.
                int lastDigit = int.Parse(name.Substring(name.Length - 1));
                string numberText = name.Substring(scanResult.Name.Length + 1, 2);
                int number;
#pragma warning disable SA1119 // StatementMustNotUseUnnecessaryParenthesis
                if (int.TryParse(numberText, out number))
#pragma warning restore SA1119 // StatementMustNotUseUnnecessaryParenthesis
                {
                    // When a later slice of the current run is being named, files whose last digit
                    // differs are counted one run lower. For example, with "T_00_0" and "T_01_0"
                    // present and sliceCount 1, the numbers become -1 and 0, so the slice becomes
                    // "T_01_1" and joins the run its slice 0 started.
                    if (sliceCount != 0 && sliceCount != lastDigit)
                    {
                        number--;
                    }

                    if (number > maxNumber)
                    {
                        maxNumber = number;
                    }
                }
            }

            // With sliceCount 0, the highest run found plus one starts a new run; for example,
            // after "T_00_0" the name is "T_01_0".
            return string.Format("{0}_{1:00}_{2}.{3}", scanResult.Name, maxNumber + 1, sliceCount, extension);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteBinaryData(BinaryData binaryData)
        {
            // Binary types not listed here are not written at all.
            switch (binaryData.BinaryType)
            {
                case BinaryType.TargetScanTimestampXYZ:
                    WriteBySession(binaryData);
                    break;
                case BinaryType.RangePassTimestamp:
                    // Timestamp data is split by pass for range scans and by session for target
                    // scans; for any other result kind it is dropped.
                    if (scanResult is RangeScanResult)
                    {
                        WriteByPass(binaryData);
                    }
                    else if (scanResult is TargetScanResult)
                    {
                        WriteTargetScanLines(binaryData);
                    }

                    break;
                case BinaryType.RangePassRawXYZAmp:
                case BinaryType.TargetScanRawXYZAmp:
                    WriteByPass(binaryData);
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteBySession(BinaryData data)
        {
            // A new slice starts when there is none yet, the current one is full, or the session
            // changes; pass is always 0 for these slices.
            if (currentSlice == null || currentSlice.IsFull() || currentSlice.Session != data.Session)
            {
                // The previous slice is closed before its replacement is created and added.
                currentSlice?.Close();

                // The line capacity is estimated from a 200 MiB budget (209,715,200 bytes)
                // together with the elevation count and returns per point.
                int maxLines = P20RangeBlobSlice.EstimateNumLinesInBlobSize(200L * 1024L * 1024L, scanResult.NumEl, scanResult.NumReturns);
                int sliceIndex = BlobSlices.Count();
                currentSlice = CreateSlice(data.Session, sliceIndex, 0, maxLines);
                BlobSlices.Add(currentSlice);
            }

            currentSlice.WriteBinaryData(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteByPass(BinaryData data)
        {
            // Here a change of pass, rather than session, forces a new slice, so the first and
            // second pass never share a file.
            if (currentSlice == null || currentSlice.IsFull() || currentSlice.Pass != data.Pass)
            {
                currentSlice?.Close();

                int maxLines = P20RangeBlobSlice.EstimateNumLinesInBlobSize(200L * 1024L * 1024L, scanResult.NumEl, scanResult.NumReturns);
                int sliceIndex = BlobSlices.Count();
                currentSlice = CreateSlice(data.Session, sliceIndex, data.Pass, maxLines);
                BlobSlices.Add(currentSlice);
            }

            currentSlice.WriteBinaryData(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteTargetScanLines(BinaryData data)
        {
            // Target scan timestamp lines split only on session change; IsFull is not checked, and
            // the capacity is one line per azimuth step.
            if (currentSlice == null || currentSlice.Session != data.Session)
            {
                currentSlice?.Close();

                int maxLines = scanResult.NumAz;
                int sliceIndex = BlobSlices.Count();
                currentSlice = CreateSlice(data.Session, sliceIndex, 0, maxLines);
                BlobSlices.Add(currentSlice);
            }

            currentSlice.WriteBinaryData(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Rollback()
        {
            this.CloseBlobSlices();
            // Only target scan files are deleted, and the list is cleared so later calls do not
            // see them. Range scan slices are closed and kept.
            if (scanResult is TargetScanResult)
            {
                foreach (FileBlobSlice slice in BlobSlices)
                {
                    slice.Delete();
                }

                BlobSlices.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Commit()
        {
            // The check runs while the slices are still open, before they are closed.
            this.CheckStoredLines();
            this.CloseBlobSlices();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetStoredLineCount()
        {
            // Only P20RangeBlobSlice entries count; other slice types are skipped.
            return BlobSlices.OfType<P20RangeBlobSlice>().Sum(slice => slice.StoredNumberOfLinesInSlice);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasSecondPass()
        {
            // Pass 1 marks a second pass, since passes are counted from 0.
            return BlobSlices.OfType<P20RangeBlobSlice>().Any(slice => slice.Pass == 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTwoFaceTargetScan()
        {
            TargetScanResult targetScanResult = scanResult as TargetScanResult;
            if (targetScanResult == null)
            {
                return false;
            }

            return targetScanResult.HasTwoFaces;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckStoredLines()
        {
            int storedLines = GetStoredLineCount();
            // The expected count doubles when a second pass exists or the target scan has two
            // faces; for example, with NumAz 1000 and a pass 1 slice, 2000 lines are expected.
            int expectedLines = HasSecondPass() || IsTwoFaceTargetScan() ? 2 * scanResult.NumAz : scanResult.NumAz;

            // A shortfall only logs and waits 300 ms once, without recounting; an excess only logs
            // a warning. Neither case throws, and Commit always goes on to close the slices.
            if (storedLines < expectedLines)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "CheckStoredLines: stored lines {0} < {1} - wait...", storedLines, expectedLines);
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(300));
            }
            else if (storedLines > expectedLines)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "CheckStoredLines: stored lines {0} > {1}", storedLines, expectedLines);
            }
        }
    }
}
