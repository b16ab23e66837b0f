using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Alrinor.Scanning
{
    /// <summary>
    /// A direction in the scanner's own (instrument) frame, in radians. Azimuth is counted from
    /// the y axis towards x, elevation from the horizontal plane upwards.
    /// </summary>
    [DataContract]
    public class SensorDirection
    {
        public SensorDirection(double az, double el)
        {
            Az = az;
            El = el;
        }

        [DataMember]
        public double Az { get; set; }

        [DataMember]
        public double El { get; set; }
    }
}

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// A direction in the setup's levelled frame, in radians.
    /// </summary>
    [DataContract]
    public class Direction
    {
        public Direction(double az, double el)
        {
            Az = az;
            El = el;
        }

        [DataMember]
        public double Az { get; set; }

        [DataMember]
        public double El { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Az {0:F4}° El {1:F4}°", Az * 180 / Math.PI, El * 180 / Math.PI);
        }
    }

    /// <summary>
    /// A window in the scanner frame: centre plus angular width and height (radians).
    /// </summary>
    [DataContract]
    public class SensorWindow
    {
        public SensorWindow(SensorDirection center, double deltaAz, double deltaEl)
        {
            Center = center;
            DeltaAz = deltaAz;
            DeltaEl = deltaEl;
        }

        [DataMember]
        public SensorDirection Center { get; set; }

        [DataMember]
        public double DeltaAz { get; set; }

        [DataMember]
        public double DeltaEl { get; set; }

        public double Left
        {
            get { return Center.Az - DeltaAz / 2; }
        }
    }

    /// <summary>
    /// A window in the setup's levelled frame. Left and Top follow the centre, so flipping
    /// Center.El moves them too.
    /// </summary>
    [DataContract]
    public class HxWindow
    {
        public HxWindow(Direction center, double deltaAz, double deltaEl)
        {
            Center = center;
            DeltaAz = deltaAz;
            DeltaEl = deltaEl;
        }

        [DataMember]
        public Direction Center { get; set; }

        [DataMember]
        public double DeltaAz { get; set; }

        [DataMember]
        public double DeltaEl { get; set; }

        public double Left
        {
            get { return Center.Az - DeltaAz / 2; }
        }

        public double Top
        {
            get { return Center.El + DeltaEl / 2; }
        }
    }

    /// <summary>
    /// A point in the scanner frame (metres): x = r·cos(el)·sin(az), y = r·cos(el)·cos(az),
    /// z = r·sin(el).
    /// </summary>
    [DataContract]
    public class SensorVector
    {
        public SensorVector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        [DataMember]
        public double X { get; set; }

        [DataMember]
        public double Y { get; set; }

        [DataMember]
        public double Z { get; set; }

        public SensorDirection Direction
        {
            get { return new SensorDirection(Math.Atan2(X, Y), Math.Atan2(Z, Math.Sqrt(X * X + Y * Y))); }
        }
    }

    /// <summary>
    /// A vector in the setup frame (metres) and its length.
    /// </summary>
    [DataContract]
    public class GroundVector
    {
        public GroundVector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        [DataMember]
        public double X { get; set; }

        [DataMember]
        public double Y { get; set; }

        [DataMember]
        public double Z { get; set; }

        public double Distance
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }
    }

    /// <summary>
    /// A preview image: a 24-bit BMP file (Data) of Width x Height pixels showing Window.
    /// </summary>
    [DataContract]
    public class Preview
    {
        public Preview()
        {
        }

        public Preview(HxWindow window, double zoom, int maxWidth, int maxHeight, byte[] bmp)
        {
            Window = window;
            Zoom = zoom;
            Width = maxWidth;
            Height = maxHeight;
            Data = bmp;
        }

        [DataMember]
        public HxWindow Window { get; set; }

        [DataMember]
        public double Zoom { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// What IScanStore.GetPreview is asked for. Result names the result (and so project, setup
    /// and kind); DataIndex is the face (0 = face I) of a target or the picture index of an image.
    /// </summary>
    [DataContract]
    public class PreviewRequest
    {
        public PreviewRequest(RangeScanResult result, Direction center, int maxWidth, int maxHeight)
            : this(result, maxWidth, maxHeight)
        {
            Center = center;
        }

        public PreviewRequest(TargetScanResult result, Face face, double rotation)
            : this((Result)result, 0, 0)
        {
            DataIndex = face == Face.Face1 ? 0 : 1;
            Angle = rotation;
        }

        public PreviewRequest(ImageScanResult result, int pictureIndex, int maxWidth, int maxHeight)
            : this(result, maxWidth, maxHeight)
        {
            DataIndex = pictureIndex;
        }

        public PreviewRequest(ImageScanExtCamResult result, int pictureIndex, int maxWidth, int maxHeight)
            : this(result, maxWidth, maxHeight)
        {
            DataIndex = pictureIndex;
        }

        private PreviewRequest(Result result, int maxWidth, int maxHeight)
        {
            Result = result;
            MaxWidth = maxWidth;
            MaxHeight = maxHeight;
            Zoom = 1;
        }

        [DataMember]
        public Result Result { get; set; }

        public Guid ProjectId
        {
            get { return Result.ProjectId; }
        }

        /// <summary>
        /// Centre of the wanted view in the setup frame; null for the whole scan.
        /// </summary>
        [DataMember]
        public Direction Center { get; set; }

        [DataMember]
        public double Zoom { get; set; }

        [DataMember]
        public int MaxWidth { get; set; }

        [DataMember]
        public int MaxHeight { get; set; }

        [DataMember]
        public IntensityColorMap IntensityColorMap { get; set; }

        [DataMember]
        public UserIntensityMap UserIntensityMap { get; set; }

        [DataMember]
        public int DataIndex { get; set; }

        /// <summary>
        /// Rotation of a target close-up, radians.
        /// </summary>
        [DataMember]
        public double Angle { get; set; }
    }
}
