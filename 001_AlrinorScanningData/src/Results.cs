using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alrinor.Scanning.Mathematics;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// The outcome of one activity of a setup. Type names the kind ("Scan", "Target", "Image",
    /// "ExtCamImage") for callers that filter on it. An empty Error means the result is fine.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CalculateSetupResult))]
    [KnownType(typeof(ScanResult))]
    [KnownType(typeof(RangeScanResult))]
    [KnownType(typeof(TargetScanResult))]
    [KnownType(typeof(ImageScanResult))]
    [KnownType(typeof(ImageScanExtCamResult))]
    public class Result
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ProjectId { get; set; }

        [DataMember]
        public Guid SetupId { get; set; }

        [DataMember]
        public Guid ActivityId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Error { get; set; }

        /// <summary>
        /// Bytes of the result's files.
        /// </summary>
        [DataMember]
        public long TotalSize { get; set; }

        [DataMember]
        public DateTime Begin { get; set; }

        [DataMember]
        public DateTime End { get; set; }

        [DataMember]
        public EnvironmentalCorrection EnvironmentalCorrection { get; set; }

        public virtual string Type
        {
            get { return string.Empty; }
        }
    }

    /// <summary>
    /// The calculated position of a setup and the backsights it used.
    /// </summary>
    [DataContract]
    public class CalculateSetupResult : Result
    {
        [DataMember]
        public Setup Setup { get; set; }

        [DataMember]
        public Backsight[] Backsights { get; set; }

        public override string Type
        {
            get { return "CalculateSetup"; }
        }

        /// <summary>
        /// Sets a new instrument height and moves what depends on it: a resection fixes the
        /// instrument centre, so the station point moves; otherwise the station point is fixed
        /// and the measured backsights (and their residuals) move. Passing the setup's own
        /// height changes nothing.
        /// </summary>
        public void ChangeInstrumentHeight(double newHeightOverPoint)
        {
            var delta = newHeightOverPoint - Setup.HeightOverPoint;
            Setup.HeightOverPoint = newHeightOverPoint;
            if (Setup.Method == SetupMethod.Resection4 || Setup.Method == SetupMethod.Resection6)
            {
                Setup.StationPoint.Height -= delta;
                return;
            }

            foreach (var backsight in Backsights ?? new Backsight[0])
            {
                if (backsight.MeasuredCenter != null)
                {
                    backsight.MeasuredCenter.Height += delta;
                }

                if (backsight.Delta != null)
                {
                    backsight.Delta.Height += delta;
                }
            }
        }
    }

    /// <summary>
    /// A range or target scan. Its slices are kept by data index in _ScanSlices; ScanSlices is
    /// the same data as a list in data index order.
    /// </summary>
    [DataContract]
    public class ScanResult : Result
    {
        [DataMember]
        public Dictionary<int, RangeScanSlice> _ScanSlices { get; set; } = new Dictionary<int, RangeScanSlice>();

        public IList<RangeScanSlice> ScanSlices
        {
            get { return _ScanSlices.OrderBy(x => x.Key).Select(x => x.Value).ToList(); }
        }

        /// <summary>
        /// Optional: null when the scan has no LWPO records.
        /// </summary>
        [DataMember]
        public Dictionary<LwpoType, Lwpo> Lwpos { get; set; }

        [DataMember]
        public int NumAz { get; set; }

        [DataMember]
        public int NumEl { get; set; }

        [DataMember]
        public int NumReturns { get; set; }

        [DataMember]
        public int NumScannedLines { get; set; }

        [DataMember]
        public SensorWindow Window { get; set; }

        /// <summary>
        /// Drops the user's environmental correction and goes back to the LSA correction the
        /// scan was taken with.
        /// </summary>
        public void ResetEnvironmentalCorrection()
        {
            var reset = EnvironmentalCorrection.LsaCorrection;
            if (EnvironmentalCorrection != null)
            {
                reset.Id = EnvironmentalCorrection.Id;
            }

            EnvironmentalCorrection = reset;
        }
    }

    [DataContract]
    public class RangeScanResult : ScanResult
    {
        [DataMember]
        public int NumOfNonOverlappingFrontLines { get; set; }

        [DataMember]
        public int NumOfOverlappingFrontLines { get; set; }

        [DataMember]
        public int NumOfNonOverlappingBackLines { get; set; }

        [DataMember]
        public int NumOfOverlappingBackLines { get; set; }

        [DataMember]
        public bool UpsideDown { get; set; }

        [DataMember]
        public int Quality { get; set; }

        public override string Type
        {
            get { return "Scan"; }
        }
    }

    /// <summary>
    /// A scan of one target, on one or both faces. Data index 0 is face I, 1 face II.
    /// Measured* and NormalVector* are in the scanner frame, Center* in world coordinates.
    /// </summary>
    [DataContract]
    public class TargetScanResult : ScanResult
    {
        [DataMember]
        public bool IsFlat { get; set; }

        [DataMember]
        public Face Face { get; set; }

        [DataMember]
        public Target Target { get; set; }

        [DataMember]
        public TargetScanResultState TargetScanResultState { get; set; }

        /// <summary>
        /// The measured centre of face I, or of face II when face I has none.
        /// </summary>
        public SensorVector MeasuredCenter
        {
            get { return MeasuredCenterFaceI ?? MeasuredCenterFaceII; }
        }

        [DataMember]
        public SensorVector MeasuredCenterFaceI { get; set; }

        [DataMember]
        public SensorVector MeasuredCenterFaceII { get; set; }

        [DataMember]
        public SensorVector NormalVectorFaceI { get; set; }

        [DataMember]
        public SensorVector NormalVectorFaceII { get; set; }

        [DataMember]
        public Coordinate CenterFaceI { get; set; }

        [DataMember]
        public Coordinate CenterFaceII { get; set; }

        public bool HasTwoFaces
        {
            get { return (Face & Face.Both) == Face.Both; }
        }

        public override string Type
        {
            get { return "Target"; }
        }

        /// <summary>
        /// Sets the target height (TotalHeight keeps the target's own offset) and recomputes the
        /// world centres from the measured ones with the given setup, e.g. after its instrument
        /// height changed.
        /// </summary>
        public void ChangeTargetHeight(Setup setup, double targetHeight)
        {
            if (Target != null)
            {
                Target.TotalHeight += targetHeight - Target.Height;
                Target.Height = targetHeight;
            }

            if (MeasuredCenterFaceI != null)
            {
                CenterFaceI = setup.ToWorld(MeasuredCenterFaceI);
            }

            if (MeasuredCenterFaceII != null)
            {
                CenterFaceII = setup.ToWorld(MeasuredCenterFaceII);
            }
        }

        /// <summary>
        /// The levelled vector from the instrument to the given target centre; lowered by the
        /// target's total height when reduceTargetHeight, and started at the station point
        /// instead of the instrument when fromStationGround.
        /// </summary>
        public GroundVector GetVectorToTargetGround(Setup setup, SensorVector center, bool reduceTargetHeight, bool fromStationGround)
        {
            var v = setup.Level(center);
            if (reduceTargetHeight && Target != null)
            {
                v[2] -= Target.TotalHeight;
            }

            if (fromStationGround)
            {
                v[2] += setup.HeightOverPoint;
            }

            return new GroundVector(v[0], v[1], v[2]);
        }
    }

    public interface IImagingResult
    {
        int NoOfFiles { get; }
    }

    [DataContract]
    public class ImageScanResult : Result, IImagingResult
    {
        [DataMember]
        public Picture[] Pictures { get; set; }

        [DataMember]
        public bool CompensatorState { get; set; }

        public int NoOfFiles
        {
            get { return Pictures != null ? Pictures.Length : 0; }
        }

        public override string Type
        {
            get { return "Image"; }
        }
    }

    [DataContract]
    public class ImageScanExtCamResult : Result, IImagingResult
    {
        [DataMember]
        public FishEyePicture[] Pictures { get; set; }

        [DataMember]
        public bool CompensatorState { get; set; }

        public int NoOfFiles
        {
            get { return Pictures != null ? Pictures.Length : 0; }
        }

        public override string Type
        {
            get { return "ExtCamImage"; }
        }
    }

    /// <summary>
    /// One stored slice of range lines of a scan.
    /// </summary>
    [DataContract]
    public class RangeScanSlice
    {
        [DataMember]
        public int DataIndex { get; set; }

        [DataMember]
        public short Pass { get; set; }

        [DataMember]
        public BlobSliceData BlobSliceData { get; set; }
    }

    [DataContract]
    public class Lwpo
    {
        [DataMember]
        public LwpoType LwpoType { get; set; }

        [DataMember]
        public BlobSliceData BlobSliceData { get; set; }
    }

    /// <summary>
    /// A spherical camera picture. Timestamp is in ticks, ExposureTime in microseconds
    /// (0 = unknown).
    /// </summary>
    [DataContract]
    public class Picture
    {
        [DataMember]
        public BlobSliceData Blob { get; set; }

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public long Timestamp { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public Direction Center { get; set; }

        [DataMember]
        public long ExposureTime { get; set; }

        [DataMember]
        public bool IsHdr { get; set; }

        [DataMember]
        public OuterOrientation Outer { get; set; }

        [DataMember]
        public InnerOrientation Inner { get; set; }
    }

    /// <summary>
    /// Camera pose: rotation as quaternion w, x, y, z and position (m).
    /// </summary>
    [DataContract]
    public class OuterOrientation
    {
        [DataMember]
        public double[] Quaternion { get; set; }

        [DataMember]
        public double LocationEasting { get; set; }

        [DataMember]
        public double LocationNorthing { get; set; }

        [DataMember]
        public double LocationHeight { get; set; }
    }

    [DataContract]
    public class InnerOrientation
    {
        [DataMember]
        public double FocalLength { get; set; }

        [DataMember]
        public double PixelSize { get; set; }

        [DataMember]
        public double PrincipalPointX { get; set; }

        [DataMember]
        public double PrincipalPointY { get; set; }
    }

    /// <summary>
    /// An external (fisheye) camera picture.
    /// </summary>
    [DataContract]
    public class FishEyePicture
    {
        [DataMember]
        public BlobSliceData Blob { get; set; }

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public long Timestamp { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public Direction Center { get; set; }

        [DataMember]
        public ExtCamFisheyeImageOrientation Model { get; set; }
    }

    /// <summary>
    /// Calibration of the external camera: the camera model parameters and the rotation from
    /// the camera mount into the scanner (RKin).
    /// </summary>
    [DataContract]
    public class ExtCamFisheyeImageOrientation
    {
        [DataMember]
        public VCamModel VCam { get; set; }

        [DataMember]
        public Matrix RKin { get; set; }
    }

    /// <summary>
    /// Camera model parameters: 3..5 negated position, 11 and 12 inverse focal length and pixel
    /// size, 19..22 quaternion vehicle to world.
    /// </summary>
    [DataContract]
    public class VCamModel
    {
        [DataMember]
        public float[] Params { get; set; }
    }

    /// <summary>
    /// One decoded scan line as IScanStore.GetLines returns it: per elevation the polar
    /// measurement (radians, metres) and the intensity (0..1).
    /// </summary>
    [DataContract]
    public class ScanLine
    {
        [DataMember]
        public int LineIndex { get; set; }

        public int NumElevations
        {
            get { return Az.Length; }
        }

        [DataMember]
        public double[] Az { get; set; }

        [DataMember]
        public double[] El { get; set; }

        [DataMember]
        public double[] Range { get; set; }

        [DataMember]
        public double[] Intensity { get; set; }

        public double[] X()
        {
            return Az.Select((az, i) => Range[i] * Math.Cos(El[i]) * Math.Sin(az)).ToArray();
        }

        public double[] Y()
        {
            return Az.Select((az, i) => Range[i] * Math.Cos(El[i]) * Math.Cos(az)).ToArray();
        }

        public double[] Z()
        {
            return El.Select((el, i) => Range[i] * Math.Sin(el)).ToArray();
        }
    }
}
