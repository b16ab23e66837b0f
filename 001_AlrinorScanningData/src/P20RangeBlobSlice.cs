/*
 * Writes one slice file of scan lines: a header holding the element and return counts, the raw
 * bytes of each line, and a footer. The constructor creates the file, writes the two counts and
 * seeks past a block reserved for a line index, so lines land after it. WriteBinaryData appends
 * lines and records where each one starts. Close writes the footer, goes back to fill the index,
 * and trims the file. The static estimators size a slice before one is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrinor.Scanning.Measurement;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class P20RangeBlobSlice : FileBlobSlice, IRangeBlobSlice
    {
        public Guid ResultId { get; private set; }

        public int DataIndex { get; private set; }

        public int Session { get; private set; }

        public short Pass { get; private set; }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public P20RangeBlobSlice(string projectPath, string resultPathSubPath, string fileName, int dataIndex, int session, short pass, Guid resultId, int maxNumberOfLinesInSlice, int numEl, int numReturns)
        {
            this.Session = session;
            this.DataIndex = dataIndex;
            this.ResultId = resultId;
            this.Pass = pass;

            this.MaxNumberOfLinesInSlice = maxNumberOfLinesInSlice;
            this.StoredNumberOfLinesInSlice = 0;
            this.NumEl = numEl;
            this.NumRet = numReturns;

            bool allowRecreate = false;
            base.CreateBlobSliceFile(projectPath, resultPathSubPath, fileName, allowRecreate);

            CreateHeader();
        }
        /// <summary>
        /// Maps each line number to the stream offset where that line's bytes begin. Writes stop
        /// once IsFull, so its count never exceeds MaxNumberOfLinesInSlice and the index always
        /// fits the reserved block.
        /// </summary>
        readonly Dictionary<int, long> _bufferLinePosition = new Dictionary<int, long>();
        private readonly TraceSource _traceSource = new TraceSource("SCANSTORE");


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int EstimateLineSize(int numEl, int numRet)
        {
            // Seven bytes per element-return pair plus 50 spare. With numEl 100 and numRet 2 this
            // gives 1450, and the 12-byte line header makes 1462.
            int dataSize = (numEl* numRet * 7) + 50 /*safe space to account for extra bytes*/;
            int lineSize = dataSize + 12/* line header = number, datasize, compression*/;
            return lineSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int EstimateNumLinesInBlobSize(long blobSliceSizeInBytes, int numEl, int numRet)
        {
            int lineSize = EstimateLineSize(numEl, numRet);
            // Integer division drops the remainder: a 1,000,000-byte slice with 1462-byte lines
            // holds 683 lines.
            return (int)blobSliceSizeInBytes / lineSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private long HeaderSize()
        {
            // The index is reserved for the maximum line count, not the stored one, so the data
            // offset is fixed at creation. With 1000 lines this is 4 + 1000 × 12 = 12004, and the
            // two counts bring the header to 12012 bytes.
            int availableLinesSize = (sizeof(int) /*availableLines count*/+
                                      (MaxNumberOfLinesInSlice * (sizeof(int) + sizeof(long))));
            return (sizeof(int) /*num el*/ + sizeof(int) /*num ret*/+ availableLinesSize);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateHeader()
        {
            Stream.Seek(0, SeekOrigin.Begin);
            BlobBinWriter.Write(NumEl);
            BlobBinWriter.Write(NumRet);
            // The index block stays unwritten for now, and the first line is written at
            // HeaderSize.
            Stream.Seek(HeaderSize(), SeekOrigin.Begin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteRealHeader()
        {
            // Skips the two counts to overwrite the reserved block with the entry count and one
            // line-number/offset pair per stored line.
            Stream.Seek(sizeof(int) /*num el*/ + sizeof(int) /*num ret*/, SeekOrigin.Begin);
            BlobBinWriter.Write(_bufferLinePosition.Count);
            foreach (var p in _bufferLinePosition)
            {
                BlobBinWriter.Write(p.Key);
                BlobBinWriter.Write(p.Value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteBinaryData(Alrinor.Scanning.BinaryData binaryData)
        {
            // A full slice throws rather than growing, because the header block has no room for
            // more entries.
            if (IsFull()) throw new Exception("Blob full");
            if (binaryData.Size != binaryData.Data.Length)
            {
                _traceSource.TraceEvent(TraceEventType.Warning, 0, "WriteBinaryData: line {0} - invalid data size", new object[]{binaryData.LineNumber});
                throw new Exception("Line invalid");
            }

            if (Stream == null)
            {
                _traceSource.TraceEvent(TraceEventType.Warning, 0, "WriteBinaryData: line {0} - stream closed", new object[]{binaryData.LineNumber});
                throw new Exception("Stream closed");
            }
            
            try {
                // The offset is taken before copying so it points at the line's first byte. Add
                // throws on a repeated line number, and that line is then skipped without being
                // written or counted.
                _bufferLinePosition.Add(binaryData.LineNumber, Stream.Position);
            } catch (ArgumentException) {
                _traceSource.TraceEvent(TraceEventType.Warning, 0, "WriteBinaryData: duplicated line {0} - ignore", new object[]{binaryData.LineNumber});
                return;
            }
            binaryData.Data.CopyTo(Stream);
            StoredNumberOfLinesInSlice++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteFooter()
        {
            BlobBinWriter.Write(0xFEDCBA98);
            BlobBinWriter.Write((int)0);
            BlobBinWriter.Write((byte)0);
            BlobBinWriter.Write((uint)0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsFull()
        {
            return (StoredNumberOfLinesInSlice >= MaxNumberOfLinesInSlice);
        }
        public int StoredNumberOfLinesInSlice { get; private set;}
        public int MaxNumberOfLinesInSlice { get; private set; }
        public int NumEl { get; private set; }
        public int NumRet { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Close()
        {
            // Without a stream and writer there is nothing to finish, so Close does nothing.
            if ((Stream!= null) && (BlobBinWriter != null))
            {
                WriteFooter();
                // The footer's end is saved before seeking back, because writing the index moves
                // the position to the front of the file.
                long pos = Stream.Position;
                WriteRealHeader();
                // The file then ends right after the footer, and any bytes past it are dropped.
                Stream.SetLength(pos);
                base.Close();
            }
        }
    }
}
