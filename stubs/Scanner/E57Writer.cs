// Stand-in for E57Writer, the wrapper of the native E57 "Simple API" writer (libE57Format) that
// E57Exporter calls. No E57 library is served here, so this class writes what it is handed into
// a plain record file instead. THE FILE IS NOT AN ASTM E57 (E2807) FILE; no E57 reader opens it.
//
// Layout (little endian, as BinaryWriter writes it):
//   magic     the 24 ASCII bytes "ALRINOR E57 STAND-IN v1\n"
//   records   each: tag (4 ASCII bytes), int32 payload length, payload
//     "SCAN"  int32 scanIndex, then the header as UTF-8 text, one "Key=Value\n" per member
//     "LINE"  int32 scanIndex, int32 lineIndex, int32 numElevations, then numElevations times
//             (double x, double y, double z, double intensity), scanner frame, metres, 0..1
//     "SEND"  int32 scanIndex, int32 number of lines written to that scan (FinalizeScanLineData)
//     "IMGH"  int32 imageIndex, int32 projection (Image2DProjection), then the header as UTF-8
//             "Key=Value\n" text
//     "IMGD"  int32 imageIndex, int32 projection, int64 size, then the image bytes as handed over
// Scan and image indices count from 0 in the order the headers were written. Times
// (AcquisitionTime) are GPS seconds since 1980-01-06 00:00, the DateTime taken as UTC, no leap
// seconds added.
namespace Alrinor.Scanning.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public static class E57Writer
    {
        public enum Image2DProjection
        {
            SPHERICAL,
            FISHEYE
        }

        public struct RotationQuaternion
        {
            public double w, x, y, z;
        }

        public struct TranslationVector
        {
            public double x, y, z;
        }

        public class ScanMetaData
        {
            public string Name, Description, ScanGuid, SensorVendor, SensorSerialNr, SensorModel, FirmwareVersion, SoftwareVersion;
            public double AcquisitionTime;
            public RotationQuaternion Rotation;
            public TranslationVector Translation;
            public int NumAz, NumEl;
        }

        public class ImageMetaData
        {
            public string Name, ImageGuid, ScanGuid, SensorVendor, SensorSerialNr, SensorModel;
            public double AcquisitionTime;
            public RotationQuaternion Rotation;
            public TranslationVector Translation;
            public long ImageSize;
            public double FocalLength, PixelWidth, PixelHeight, PrincipalPointX, PrincipalPointY;
            public int Width, Height;
        }

        private class Writer
        {
            public BinaryWriter Output;
            public int ScanCount, ImageCount, CurrentScan = -1, LinesInScan;
        }

        private static readonly DateTime GpsEpoch = new DateTime(1980, 1, 6);
        private static readonly Dictionary<ulong, Writer> writers = new Dictionary<ulong, Writer>();
        private static ulong nextHandle = 1;

        public static ulong New(string path)
        {
            var writer = new Writer { Output = new BinaryWriter(File.Create(path)) };
            writer.Output.Write(Encoding.ASCII.GetBytes("ALRINOR E57 STAND-IN v1\n"));
            lock (writers)
            {
                writers.Add(nextHandle, writer);
                return nextHandle++;
            }
        }

        public static void Release(ulong handle)
        {
            Writer writer;
            lock (writers)
            {
                if (!writers.TryGetValue(handle, out writer)) return;
                writers.Remove(handle);
            }
            writer.Output.Dispose();
        }

        public static double GetSecondsSinceEpoch(DateTime time)
        {
            return (time - GpsEpoch).TotalSeconds;
        }

        public static long WriteScanHeader(ulong handle, ScanMetaData data)
        {
            var writer = Get(handle);
            var index = writer.ScanCount++;
            writer.CurrentScan = index;
            writer.LinesInScan = 0;
            var text = Text("Name", data.Name, "Description", data.Description, "ScanGuid", data.ScanGuid,
                "SensorVendor", data.SensorVendor, "SensorSerialNr", data.SensorSerialNr, "SensorModel", data.SensorModel,
                "FirmwareVersion", data.FirmwareVersion, "SoftwareVersion", data.SoftwareVersion, "AcquisitionTime", data.AcquisitionTime,
                "Rotation", Quat(data.Rotation), "Translation", Vec(data.Translation), "NumAz", data.NumAz, "NumEl", data.NumEl);
            WriteRecord(writer, "SCAN", w => { w.Write(index); w.Write(text); });
            return index;
        }

        public static void WriteScanLineData(ulong handle, int lineIndex, int numElevations, double[] x, double[] y, double[] z, double[] intensity)
        {
            var writer = Get(handle);
            if (writer.CurrentScan < 0)
            {
                throw new InvalidOperationException("WriteScanLineData: no open scan");
            }
            WriteRecord(writer, "LINE", w =>
            {
                w.Write(writer.CurrentScan);
                w.Write(lineIndex);
                w.Write(numElevations);
                for (var i = 0; i < numElevations; i++)
                {
                    w.Write(x[i]);
                    w.Write(y[i]);
                    w.Write(z[i]);
                    w.Write(intensity[i]);
                }
            });
            writer.LinesInScan++;
        }

        public static void FinalizeScanLineData(ulong handle, long scanIndex)
        {
            var writer = Get(handle);
            WriteRecord(writer, "SEND", w => { w.Write((int)scanIndex); w.Write(writer.LinesInScan); });
            writer.CurrentScan = -1;
        }

        public static long WriteImageHeader(ulong handle, Image2DProjection projection, ImageMetaData data)
        {
            var writer = Get(handle);
            var index = writer.ImageCount++;
            var text = Text("Name", data.Name, "ImageGuid", data.ImageGuid, "ScanGuid", data.ScanGuid,
                "SensorVendor", data.SensorVendor, "SensorSerialNr", data.SensorSerialNr, "SensorModel", data.SensorModel,
                "AcquisitionTime", data.AcquisitionTime, "Rotation", Quat(data.Rotation), "Translation", Vec(data.Translation),
                "ImageSize", data.ImageSize, "FocalLength", data.FocalLength, "Width", data.Width, "Height", data.Height,
                "PixelWidth", data.PixelWidth, "PixelHeight", data.PixelHeight,
                "PrincipalPointX", data.PrincipalPointX, "PrincipalPointY", data.PrincipalPointY);
            WriteRecord(writer, "IMGH", w => { w.Write(index); w.Write((int)projection); w.Write(text); });
            return index;
        }

        public static void WriteImageData(ulong handle, Image2DProjection projection, long index, long size, byte[] data)
        {
            WriteRecord(Get(handle), "IMGD", w => { w.Write((int)index); w.Write((int)projection); w.Write(size); w.Write(data, 0, (int)size); });
        }

        private static Writer Get(ulong handle)
        {
            lock (writers)
            {
                return writers[handle];
            }
        }

        private static void WriteRecord(Writer writer, string tag, Action<BinaryWriter> payload)
        {
            var buffer = new MemoryStream();
            using (var w = new BinaryWriter(buffer))
            {
                payload(w);
            }
            var bytes = buffer.ToArray();
            writer.Output.Write(Encoding.ASCII.GetBytes(tag));
            writer.Output.Write(bytes.Length);
            writer.Output.Write(bytes);
        }

        private static byte[] Text(params object[] pairs)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < pairs.Length; i += 2)
            {
                sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}={1}\n", pairs[i], pairs[i + 1]);
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        private static string Quat(RotationQuaternion q)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3}", q.w, q.x, q.y, q.z);
        }

        private static string Vec(TranslationVector v)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2}", v.x, v.y, v.z);
        }
    }
}
