using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Alrinor.Scanning.Measurement
{
    /// <summary>
    /// Reads one stored blob slice. The decoder owns the slice's stream and closes it on Dispose.
    /// </summary>
    public interface IBlobSliceDecoder : IDisposable
    {
    }

    public interface IRangeBlobSliceDecoder : IBlobSliceDecoder
    {
        BinaryType BlobBinaryType { get; }

        bool ContainsLine(int lineNumber);

        /// <summary>The stored record of one scan line, or null when the slice does not hold it.</summary>
        Stream GetLineStream(int lineNumber);
    }

    public interface IImageBlobSliceDecoder : IBlobSliceDecoder
    {
        /// <summary>The JPEG image held in the slice.</summary>
        Stream GetJPEGStream();

        /// <summary>The raw picture as a complete image file (BMP) of the given size.</summary>
        byte[] Decode(int width, int height);
    }

    public static class BlobSliceDecoderFactory
    {
        /// <summary>
        /// Creates the decoder for a slice of the given binary type. The stream passes to the
        /// decoder; for a type the requested decoder kind cannot read it is closed and
        /// NotSupportedException is thrown.
        /// </summary>
        public static T Create<T>(Stream blobSliceStream, BinaryType type) where T : IBlobSliceDecoder
        {
            IBlobSliceDecoder decoder = null;
            try
            {
                if (typeof(T) == typeof(IRangeBlobSliceDecoder) && IsRangeType(type))
                {
                    decoder = new RangeBlobSliceDecoder(blobSliceStream, type);
                }
                else if (typeof(T) == typeof(IImageBlobSliceDecoder) && type == BinaryType.PGD)
                {
                    decoder = new PgdImageBlobSliceDecoder(blobSliceStream);
                }
                else if (typeof(T) == typeof(IImageBlobSliceDecoder) && type == BinaryType.DP)
                {
                    decoder = new DpImageBlobSliceDecoder(blobSliceStream);
                }
            }
            catch
            {
                blobSliceStream?.Dispose();
                throw;
            }

            if (decoder == null)
            {
                blobSliceStream?.Dispose();
                throw new NotSupportedException(string.Format("No {0} for binary type {1}", typeof(T).Name, type));
            }

            return (T)decoder;
        }

        // Compared one by one, not in a switch, because BinaryType may hold aliases of equal value.
        private static bool IsRangeType(BinaryType type)
        {
            return type == BinaryType.RangePassTimestamp || type == BinaryType.RangePassRawXYZAmp
                || type == BinaryType.TargetScanTimestampXYZ || type == BinaryType.TargetScanRawXYZAmp;
        }
    }

    /// <summary>
    /// Reads the slice container written by P20RangeBlobSlice: int NumEl, int NumRet, int line
    /// count, then (int line number, long offset) per stored line inside a reserved index, then
    /// the line records back to back, then a 13-byte footer. A line runs from its offset to the
    /// next line's offset, the last one to the footer.
    /// </summary>
    internal sealed class RangeBlobSliceDecoder : IRangeBlobSliceDecoder
    {
        private const int FooterSize = sizeof(uint) + sizeof(int) + sizeof(byte) + sizeof(uint);

        private readonly Stream _stream;
        private readonly Dictionary<int, long> _lineOffsets = new Dictionary<int, long>();
        private readonly Dictionary<int, int> _lineLengths = new Dictionary<int, int>();

        public RangeBlobSliceDecoder(Stream stream, BinaryType type)
        {
            _stream = stream;
            BlobBinaryType = type;

            _stream.Seek(0, SeekOrigin.Begin);
            int count;
            using (var reader = new BinaryReader(_stream, Encoding.UTF8, true))
            {
                reader.ReadInt32(); // NumEl
                reader.ReadInt32(); // NumRet
                count = reader.ReadInt32();
                if (count < 0 || 12 + 12L * count > _stream.Length)
                {
                    throw new InvalidDataException("Range blob slice: invalid line index");
                }

                for (int i = 0; i < count; i++)
                {
                    _lineOffsets[reader.ReadInt32()] = reader.ReadInt64();
                }
            }

            var dataEnd = _stream.Length - FooterSize;
            var byOffset = _lineOffsets.OrderBy(p => p.Value).ToList();
            for (int i = 0; i < byOffset.Count; i++)
            {
                var end = i + 1 < byOffset.Count ? byOffset[i + 1].Value : dataEnd;
                if (byOffset[i].Value < 12 + 12L * count || end < byOffset[i].Value)
                {
                    throw new InvalidDataException("Range blob slice: line offset out of range");
                }

                _lineLengths[byOffset[i].Key] = (int)(end - byOffset[i].Value);
            }
        }

        public BinaryType BlobBinaryType { get; private set; }

        public bool ContainsLine(int lineNumber)
        {
            return _lineOffsets.ContainsKey(lineNumber);
        }

        public Stream GetLineStream(int lineNumber)
        {
            long offset;
            if (!_lineOffsets.TryGetValue(lineNumber, out offset))
            {
                return null;
            }

            var buffer = new byte[_lineLengths[lineNumber]];
            // One stream serves all callers of the cache, so seek and read go together.
            lock (_stream)
            {
                _stream.Seek(offset, SeekOrigin.Begin);
                var read = 0;
                while (read < buffer.Length)
                {
                    var n = _stream.Read(buffer, read, buffer.Length - read);
                    if (n <= 0)
                    {
                        throw new EndOfStreamException("Range blob slice: line " + lineNumber + " is cut off");
                    }

                    read += n;
                }
            }

            return new MemoryStream(buffer, false);
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}
