// Stand-in for the scanner firmware's compressed scan-line format and its decoder library
// (DecompressedLineFactory, IDecompressedLine, ILineDecompressor, IP20DecompressedLine). The real
// payload is undocumented, so this stand-in defines one plain line record, little-endian:
//
//   int32   line number
//   int32   data size: bytes that follow this 12-byte header
//   int32   compression: 0 (the only value this stand-in knows)
//   float32 azimuth of the line (rad)
//   float32 elevation of point 0 (rad)
//   float32 elevation step per point (rad)
//   then per return (numReturns), per point (numPointsInLine), 7 bytes:
//     float32 range (m, <= 0: no return)
//     uint16  intensity (0..65534 maps to 0..1; 65535: no data)
//     byte    flags (bit 0: ambiguous point, e.g. erased by the IGS)
//
// So data size = 12 + numReturns * numPointsInLine * 7. Decoding gives the first return.
using System;
using System.IO;
using System.Text;

namespace Alrinor.Scanning.Measurement
{
    public interface IDecompressedLine
    {
        int NumPointInLine { get; }

        double[] Az { get; }

        double[] El { get; }

        double[] Range { get; }

        /// <summary>0..1; negative marks a point without data.</summary>
        float[] Intensity { get; }
    }

    public interface ILineDecompressor
    {
        void ReadLine(Stream stream);

        /// <summary>previewOnly: the real decoder may skip work a preview does not need; this stand-in decodes everything.</summary>
        void DecodeLine(bool previewOnly = true);
    }

    public interface IP20DecompressedLine
    {
        bool[] Ambiguity { get; }
    }

    public static class DecompressedLineFactory
    {
        public static IDecompressedLine Create(BinaryType type, int numPointsInLine, int numReturns)
        {
            return new PlainDecompressedLine(numPointsInLine, numReturns);
        }
    }

    internal sealed class PlainDecompressedLine : IDecompressedLine, ILineDecompressor, IP20DecompressedLine, IDisposable
    {
        private const int LineValuesSize = 12;
        private const int PointSize = 7;
        private readonly int _numReturns;
        private byte[] _data = new byte[0];

        public PlainDecompressedLine(int numPointsInLine, int numReturns)
        {
            NumPointInLine = numPointsInLine;
            _numReturns = numReturns;
            Az = new double[numPointsInLine];
            El = new double[numPointsInLine];
            Range = new double[numPointsInLine];
            Intensity = new float[numPointsInLine];
            Ambiguity = new bool[numPointsInLine];
        }

        public int NumPointInLine { get; private set; }

        public double[] Az { get; private set; }

        public double[] El { get; private set; }

        public double[] Range { get; private set; }

        public float[] Intensity { get; private set; }

        public bool[] Ambiguity { get; private set; }

        public void ReadLine(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                reader.ReadInt32(); // line number
                var size = reader.ReadInt32();
                var compression = reader.ReadInt32();
                if (compression != 0 || size != LineValuesSize + _numReturns * NumPointInLine * PointSize)
                {
                    throw new InvalidDataException("Scan line: unknown compression or size");
                }

                _data = reader.ReadBytes(size);
                if (_data.Length != size)
                {
                    throw new EndOfStreamException("Scan line is cut off");
                }
            }
        }

        public void DecodeLine(bool previewOnly = true)
        {
            var az = BitConverter.ToSingle(_data, 0);
            var el0 = BitConverter.ToSingle(_data, 4);
            var elStep = BitConverter.ToSingle(_data, 8);
            for (int i = 0; i < NumPointInLine; i++)
            {
                var p = LineValuesSize + i * PointSize;
                var intensity = BitConverter.ToUInt16(_data, p + 4);
                Az[i] = az;
                El[i] = el0 + i * (double)elStep;
                Range[i] = BitConverter.ToSingle(_data, p);
                Intensity[i] = intensity == ushort.MaxValue ? -1f : intensity / 65534f;
                Ambiguity[i] = (_data[p + 6] & 1) != 0;
            }
        }

        public void Dispose()
        {
            _data = new byte[0];
        }
    }
}
