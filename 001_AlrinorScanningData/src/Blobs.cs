using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Alrinor.Scanning
{
    /// <summary>
    /// Kinds of binary data the scanner sends. The numbers go over the binary RPC wire and into
    /// the project file. Names of equal value stand for the same data: P20ProjectFormat.CreateBlob
    /// routes by the P20* names, the blob classes by the others.
    /// SphereCorrection, ScanEnvironmentalCorrection and ScanStaticsParameters, which
    /// PrepareTaskResult adds to every range scan, share values with image types, so CreateBlob
    /// gives them a P20ImageBlob that stores each write as a plain file in the scan's folder.
    /// </summary>
    public enum BinaryType
    {
        None = 0,

        // range data: P20RangeBlob
        RangePassTimestamp = 1,
        RangePassRawXYZAmp = 2,
        TargetScanTimestampXYZ = 3,
        TargetScanRawXYZAmp = 4,
        P20RangeMvm = RangePassTimestamp,
        P20RangePixiMvm = RangePassRawXYZAmp,
        P20RangePickPoint = TargetScanTimestampXYZ,
        P20RangePixiPickPoint = TargetScanRawXYZAmp,

        // images: P20ImageBlob
        ImageFileJpg = 10,
        ImageFileBitmap = 11,
        ExtCamImageBink = 12,
        ExtCamImageJpegXr = 13,
        ExtCamImageMt9 = 14,
        JPG = ImageFileJpg,
        P20ImageTiger = ImageFileJpg,
        P20IntensityMvm = ImageFileBitmap,
        P20RGBIntensityPickPoint = ExtCamImageBink,
        P20IntensityPickPoint = ExtCamImageJpegXr,
        P20MonoImagePickPoint = ExtCamImageMt9,
        SphereCorrection = ImageFileBitmap,
        ScanEnvironmentalCorrection = ExtCamImageJpegXr,
        ScanStaticsParameters = ExtCamImageMt9,

        // camera formats that are decoded on export
        PGD = 15,
        DP = 16,
        IMAGE_RGB = 17,

        // LWPO records: LwpoBlob
        LwpoCalib = 20,
        LwpoPretrack = 21,
        LwpoPosttrack = 22,
        P20LwpoMvm = LwpoCalib,
        P20LwpoPickPoint = LwpoPretrack,
        P20LwpoPixiPickPoint = LwpoPosttrack,
    }

    /// <summary>
    /// One piece of binary scan data (a line, an image, a record). Over WCF the fields are message
    /// headers and Data is the streamed body; the binary RPC reader fills the same fields.
    /// </summary>
    [MessageContract]
    public class BinaryData
    {
        [MessageHeader]
        public Guid ResultId { get; set; }

        [MessageHeader]
        public BinaryType BinaryType { get; set; }

        [MessageHeader]
        public int Session { get; set; }

        [MessageHeader]
        public int LineNumber { get; set; }

        [MessageHeader]
        public long TimeStampBegin { get; set; }

        [MessageHeader]
        public long TimeStampEnd { get; set; }

        [MessageHeader]
        public int Size { get; set; }

        /// <summary>
        /// Range pass; not on the binary RPC wire, so 0 there.
        /// </summary>
        [MessageHeader]
        public short Pass { get; set; }

        [MessageBodyMember]
        public Stream Data { get; set; }
    }
}

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// A stored binary file of a project. Path is relative to the project folder.
    /// </summary>
    [DataContract]
    public class BlobSliceData
    {
        [DataMember]
        public Guid BlobSliceId { get; set; }

        [DataMember]
        public BinaryType BinaryType { get; set; }

        [DataMember]
        public string Path { get; set; }

        /// <summary>
        /// Length of the file on disk (the external file length).
        /// </summary>
        [DataMember]
        public long Length { get; set; }

        /// <summary>
        /// Fills Length from the file, so the slice can be served as a virtual binary file.
        /// Throws when the file is missing.
        /// </summary>
        public void UpdateLength(string projectPath)
        {
            var relativePath = Path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            Length = new FileInfo(System.IO.Path.Combine(projectPath, relativePath)).Length;
        }
    }

    /// <summary>
    /// A chunk of a blob. The buffer may be longer than Length; only the first Length bytes count.
    /// </summary>
    [DataContract]
    public class BlobData
    {
        public BlobData(byte[] data, int length)
        {
            Data = data;
            Length = length;
        }

        [DataMember]
        public byte[] Data { get; set; }

        [DataMember]
        public int Length { get; set; }
    }
}
