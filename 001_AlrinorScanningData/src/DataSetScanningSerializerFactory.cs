/*
 * Reads and writes the binary scanning dataset format, whose stream starts with four Int32 version
 * parts: major, minor, build and revision. Load and LoadProjectInfo read that header and ask Get
 * for the serializer that matches the version. Save writes a header for the current or a requested
 * version and lets the matching serializer write the body. Get logs the version, picks a
 * serializer by comparing against ascending upper bounds, and stamps the version into the
 * serializer's ProjectInfo. Load keeps constraints off until the serializer, data recovery and the
 * version update have all run.
 */
namespace Alrinor.Scanning.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;

    public class DataSetScanningSerializerFactory
    {
        /// <summary>
        /// One shared trace source for every call; Get reports the stream's version through it.
        /// </summary>
        protected static TraceSource Tracer = new TraceSource("DataSetScanningSerializer");

        public static DataSetScanning Load(Stream stream)
        {
            var dataset = new DataSetScanning();

            // Constraints stay off while rows are filled and repaired, and are turned back on only
            // as the last step before returning.
            dataset.EnforceConstraints = false;

            dataset.LoadEnumValues();

            // The reader is never disposed, so the caller's stream stays open after loading.
            var reader = new BinaryReader(stream, Encoding.UTF8);

            // The header is 16 bytes: four little-endian Int32 values read in this order, matching
            // the order Save writes them.
            var major = reader.ReadInt32();
            var minor = reader.ReadInt32();
            var build = reader.ReadInt32();
            var revision = reader.ReadInt32();

            var version = new Version(major, minor, build, revision);

            // Passing a null writer gives a serializer that can only read.
            var serializer = Get(version, dataset, reader, null);

            serializer.Load();

            // The dataset is taken back from the serializer rather than assuming it is still the
            // instance created above.
            dataset = serializer.GetDataSet();

            DataRecovery.SimpelDataRecovery(dataset);

            dataset.UpdateVersion();

            dataset.EnforceConstraints = true;

            return dataset;
        }

        /// <summary>
        /// Reads only the version header and returns the serializer's ProjectInfo without calling
        /// Load. The dataset is null, and DataSetVersion holds the header version set in Get.
        /// </summary>
        public static ProjectInfo LoadProjectInfo(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);

            var major = reader.ReadInt32();
            var minor = reader.ReadInt32();
            var build = reader.ReadInt32();
            var revision = reader.ReadInt32();

            var version = new Version(major, minor, build, revision);

            var serializer = Get(version, null, reader, null);

            return serializer.ProjectInfo;
        }

        private static IDataSetScanningSerializer Get(Version readerVersion, DataSetScanning dataset, BinaryReader reader, BinaryWriter writer)
        {
            // A newer version only logs a warning here; the branch chain below still decides
            // whether it can be handled.
            if (readerVersion > DataSetScanning.Version)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Dataset version {0} > {1}.", readerVersion, DataSetScanning.Version);
            }
            else
            {
                Tracer.TraceEvent(TraceEventType.Information, 0, "Dataset version {0}", readerVersion);
            }

            IDataSetScanningSerializer serializer;

            if (readerVersion <= new Version(3, 3, 0, 0))            // 3.0.216.0 - 3.3.0
            {
                serializer = new DataSetScanningSerializerV4(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 4, 0, 0))       // 3.4.*
            {
                serializer = new DataSetScanningSerializerV5(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 5, 0, 0))       // 3.5.*
            {
                serializer = new DataSetScanningSerializerV6(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 6, 0, 0))       // 3.6.*
            {
                serializer = new DataSetScanningSerializerV7(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 7, 0, 0))       // 3.7.*
            {
                serializer = new DataSetScanningSerializerV8(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 8, 0, 0))       // 3.8.*
            {
                serializer = new DataSetScanningSerializerV9(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 9, 0, 0))       // 3.9.*
            {
                serializer = new DataSetScanningSerializerV10(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 10, 0, 0))       // 3.10.*
            {
                serializer = new DataSetScanningSerializerV11(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 11, 0, 0))       // 3.11.*
            {
                serializer = new DataSetScanningSerializerV12(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 12, 0, 0))       // 3.12.*
            {
                serializer = new DataSetScanningSerializerV13(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 13, 0, 0))       // 3.13.*
            {
                serializer = new DataSetScanningSerializerV14(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 14, 0, 0))       // 3.14.*
            {
                serializer = new DataSetScanningSerializerV15(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 15, 0, 0))       // 3.15.*
            {
                serializer = new DataSetScanningSerializerV16(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 16, 0, 0))       // 3.16.*
            {
                serializer = new DataSetScanningSerializerV17(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 17, 0, 0))       // 3.17.*
            {
                serializer = new DataSetScanningSerializerV18(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 18, 0, 0))       // 3.18.*
            {
                serializer = new DataSetScanningSerializerV19(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 19, 0, 0))       // 3.19.*
            {
                serializer = new DataSetScanningSerializerV20(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 20, 0, 0))       // 3.20.*
            {
                serializer = new DataSetScanningSerializerV21(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 21, 0, 0))       // 3.21.*
            {
                serializer = new DataSetScanningSerializerV22(dataset, reader, writer);
            }
            else if (readerVersion <= new Version(3, 22, 0, 0))       // 3.22.*
            {
                serializer = new DataSetScanningSerializerV23(dataset, reader, writer);
            }
			else if (readerVersion <= new Version(3, 24, 0, 0))       // 3.23.* - 3.24.*
			{
				serializer = new DataSetScanningSerializerV24(dataset, reader, writer);
			}
            else if (readerVersion <= new Version(3, 25, 0, 0))       // 3.25.*
            {
                serializer = new DataSetScanningSerializerV25(dataset, reader, writer);
            }
			else if (readerVersion <= new Version(3, 26, 0, 0))       // 3.26.*
            {
                serializer = new DataSetScanningSerializerV26(dataset, reader, writer);
            }
			else if (readerVersion <= new Version(3, 27, 0, 0))       // 3.27.*
            {
                serializer = new DataSetScanningSerializerV27(dataset, reader, writer);
            }
			else if (readerVersion <= new Version(3, 28, 0, 0))       // 3.28.*
			{
				serializer = new DataSetScanningSerializerV28(dataset, reader, writer);
			}
			else if (readerVersion <= new Version(3, 29, 0, 0))       // 3.29.*
			{
				serializer = new DataSetScanningSerializerV29(dataset, reader, writer);
			}
			else if (readerVersion <= new Version(3, 30, 0, 0))       // 3.30.*
			{
				serializer = new DataSetScanningSerializerV30(dataset, reader, writer);
			}
			else if (readerVersion <= new Version(3, 31, 0, 0))       // 3.31.*
			{
				serializer = new DataSetScanningSerializerV31(dataset, reader, writer);
			}
			else if (readerVersion <= new Version(3, 32, 0, 0))       // 3.32.*
			{
				serializer = new DataSetScanningSerializerV32(dataset, reader, writer);
			}
			else if (readerVersion <= new Version(3, 33, 0, 0))       // 3.33.*
			{
				serializer = new DataSetScanningSerializerV33(dataset, reader, writer);
			}
			else if (readerVersion <= new Version(3, 34, 0, 0))       // 3.34.*
			{
				serializer = new DataSetScanningSerializerV34(dataset, reader, writer);
			}
			else if (readerVersion <= new Version(3, 35, 0, 0))       // 3.35.*
			{
				serializer = new DataSetScanningSerializerV35(dataset, reader, writer);
			}
			else
			{
				throw new NotImplementedException("Database version is too new.");
			}

            // Every path out of Get records the version from the header (or the save version) on
            // the serializer's ProjectInfo.
            serializer.ProjectInfo.DataSetVersion = readerVersion;

            return serializer;
        }

        public static void Save(Stream stream, DataSetScanning dataset, Version version = null)
        {
            // The thread culture is switched to invariant for the whole save, so culture-sensitive
            // formatting done while serializing does not depend on the user's locale. The finally
            // block restores the culture even when saving throws.
            var oldCulture = Thread.CurrentThread.CurrentCulture;

            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                // The whole output is built in memory first, so the target stream receives nothing
                // if the header or body write throws. Disposing the writer disposes only the
                // memory stream.
                using (var writer = new BinaryWriter(new MemoryStream(), Encoding.UTF8))
                {
                    // A null version means the dataset's current format version.
                    var versionToSave = version ?? DataSetScanning.Version;

                    writer.Write(versionToSave.Major);
                    writer.Write(versionToSave.Minor);
                    writer.Write(versionToSave.Build);
                    writer.Write(versionToSave.Revision);

                    IDataSetScanningSerializer serializer = Get(versionToSave, dataset, null, writer);
                    serializer.Save();

                    writer.Flush();

                    // The memory stream must be rewound after writing; otherwise CopyTo starts at
                    // its end and copies nothing.
                    writer.BaseStream.Position = 0;

                    // The copy starts at the target stream's current position.
                    writer.BaseStream.CopyTo(stream);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }
        }
    }
}
