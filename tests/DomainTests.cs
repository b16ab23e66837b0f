/*
 * Checks the arithmetic and conversion rules of the domain types with small cases whose results
 * can be worked by hand. CreateSetup gives a station at easting 100, northing 200, height 10 with
 * instrument height 1.5 and small tilts, reused by the frame-transform and height-change tests.
 * Further tests cover the two-point intensity curve of UserIntensityMap, resetting an
 * environmental correction, the blob class P20ProjectFormat.CreateBlob picks per BinaryType, and a
 * Result subclass crossing a DataContractSerializer declared for the base type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Alrinor.Scanning;
using Alrinor.Scanning.Data;
using Xunit;

namespace Alrinor.Scanning.Tests
{
    // The rules the domain types carry: frames, height changes, intensity curve, blob types.
    public class DomainTests
    {
        private const double Eps = 1e-9;

        private static Setup CreateSetup(SetupMethod method = SetupMethod.KnownBacksight)
        {
            var point = new Point { Name = "P1", Easting = 100, Northing = 200, Height = 10 };
            return new Setup { Name = "S1", StationPoint = point, HeightOverPoint = 1.5, Omega = 0.02, Phi = -0.03, Orientation = 0.4, Method = method };
        }

        [Fact]
        public void Transform_WindowIntoSetupFrameAndBack_GivesTheScannerDirection()
        {
            var setup = CreateSetup();
            var sensorWindow = new SensorWindow(new SensorDirection(2.5, 0.3), 0.4, 0.2);

            // The nonzero Omega and Phi must change the elevation on the way in, so the round trip
            // back to az 2.5, el 0.3 is not just the identity.
            var hxWindow = setup.Transform(sensorWindow);
            var back = setup.Transform(hxWindow.Center);

            Assert.NotEqual(0.3, hxWindow.Center.El, 6);
            // The window's width in azimuth passes through the transform unchanged.
            Assert.Equal(0.4, hxWindow.DeltaAz, 12);
            Assert.Equal(2.5, back.Az, 9);
            Assert.Equal(0.3, back.El, 9);
        }

        [Fact]
        public void Transform_TiltAboutY_LowersADirectionAlongX()
        {
            var setup = new Setup { Phi = 0.1 };

            // With only Phi = 0.1, a direction at az π/2, el 0 must come out 0.1 lower with its
            // azimuth kept.
            var window = setup.Transform(new SensorWindow(new SensorDirection(Math.PI / 2, 0), 0, 0));

            Assert.Equal(-0.1, window.Center.El, 9);
            Assert.Equal(Math.PI / 2, window.Center.Az, 9);
        }

        [Fact]
        public void ChangeInstrumentHeight_KnownBacksight_MovesBacksightsNotStation()
        {
            var result = new CalculateSetupResult
            {
                Setup = CreateSetup(),
                Backsights = new[] { new Backsight { MeasuredCenter = new Coordinate { Height = 12 }, Delta = new Coordinate { Height = 0.01 } } },
            };

            // Passing the current height 1.5 is a change of zero and must leave the backsight at
            // 12.
            result.ChangeInstrumentHeight(1.5);
            Assert.Equal(12, result.Backsights[0].MeasuredCenter.Height, 12);

            // Raising by 0.1 to 1.6 moves the measured centre 12 → 12.1 and the delta 0.01 → 0.11,
            // while a known backsight keeps the station height at 10.
            result.ChangeInstrumentHeight(1.6);
            Assert.Equal(1.6, result.Setup.HeightOverPoint, 12);
            Assert.Equal(12.1, result.Backsights[0].MeasuredCenter.Height, 9);
            Assert.Equal(0.11, result.Backsights[0].Delta.Height, 9);
            Assert.Equal(10, result.Setup.StationPoint.Height, 12);
        }

        [Fact]
        public void ChangeInstrumentHeight_Resection_MovesStationPoint()
        {
            var result = new CalculateSetupResult { Setup = CreateSetup(SetupMethod.Resection6), Backsights = new Backsight[0] };

            // With a resection the station moves instead: 1.5 → 1.7 lowers the point 10 → 9.8,
            // keeping the instrument at 11.5.
            result.ChangeInstrumentHeight(1.7);

            Assert.Equal(9.8, result.Setup.StationPoint.Height, 9);
        }

        [Fact]
        public void ChangeTargetHeight_KeepsTargetOffsetAndRecomputesCentreFromSetup()
        {
            var setup = CreateSetup();
            // No tilts and Orientation π/2 turn the measured vector (0, 5, 0.5) into 5 m east and
            // 0.5 m up from the instrument at height 11.5.
            setup.Omega = 0;
            setup.Phi = 0;
            setup.Orientation = Math.PI / 2;
            var target = new TargetScanResult
            {
                Target = new Target { Height = 1.0, TotalHeight = 1.1 },
                MeasuredCenterFaceI = new SensorVector(0, 5, 0.5),
            };

            // The target offset TotalHeight − Height = 0.1 is kept, so a new height 2.0 gives
            // TotalHeight 2.1; the centre becomes (105, 200, 12).
            target.ChangeTargetHeight(setup, 2.0);

            Assert.Equal(2.1, target.Target.TotalHeight, 9);
            Assert.Equal(105, target.CenterFaceI.Easting, 9);
            Assert.Equal(200, target.CenterFaceI.Northing, 9);
            Assert.Equal(12, target.CenterFaceI.Height, 9);
            // No face II measurement was set, so no face II centre is computed.
            Assert.Null(target.CenterFaceII);
            // Target ground sits at 12 − 2.1 = 9.9, 1.6 below the instrument, so the distance is
            // √(5² + 1.6²).
            Assert.Equal(Math.Sqrt(25 + 1.6 * 1.6), target.GetVectorToTargetGround(setup, target.MeasuredCenterFaceI, true, false).Distance, 9);
        }

        [Fact]
        public void AdjustIntensity_FollowsTheCurveAndInverseUndoesIt()
        {
            // The curve runs through (0, 0), (0.2, 0.5), (0.6, 0.9) and (1, 1): 0.1 maps to 0.25,
            // 0.4 to 0.5 + 0.5·0.4 = 0.7, and 0.8 to 0.9 + 0.5·0.1 = 0.95.
            var map = new UserIntensityMap { X1 = 0.2f, Y1 = 0.5f, X2 = 0.6f, Y2 = 0.9f };

            Assert.Equal(0.25, map.AdjustIntensity(0.1), 6);
            Assert.Equal(0.7, map.AdjustIntensity(0.4), 6);
            Assert.Equal(0.95, map.AdjustIntensity(0.8), 6);
            Assert.Equal(0.4, map.AdjustInverseIntensity(map.AdjustIntensity(0.4)), 6);
            // A negative input such as −1 is returned unchanged rather than mapped.
            Assert.Equal(-1f, map.AdjustIntensity(-1f));
        }

        [Fact]
        public void ResetEnvironmentalCorrection_GoesBackToLsaCorrection()
        {
            var scan = new RangeScanResult { EnvironmentalCorrection = new EnvironmentalCorrection { Temperature = 30, AtmosphericCorrection = 12 } };
            // Checked first so that the reset is seen to change something.
            Assert.False(scan.EnvironmentalCorrection.Equals(EnvironmentalCorrection.LsaCorrection));

            scan.ResetEnvironmentalCorrection();

            Assert.True(EnvironmentalCorrection.LsaCorrection.Equals(scan.EnvironmentalCorrection));
        }

        [Fact]
        public void CreateBlob_EveryNameOfAScanType_GetsABlobThatStoresIt()
        {
            var setup = CreateSetup();
            var range = new RangeScanResult { Id = Guid.NewGuid(), Name = "S-1" };
            var image = new ImageScanResult { Id = Guid.NewGuid(), Name = "I-1" };
            var path = Path.GetTempPath();

            // Range and target scans get a P20RangeBlob, a JPEG image a P20ImageBlob and LwpoCalib
            // an LwpoBlob; for the three correction and parameter types only a non-null blob is
            // required.
            Assert.IsType<P20RangeBlob>(P20ProjectFormat.CreateBlob(BinaryType.RangePassRawXYZAmp, path, setup, range));
            Assert.IsType<P20RangeBlob>(P20ProjectFormat.CreateBlob(BinaryType.TargetScanTimestampXYZ, path, setup, new TargetScanResult()));
            Assert.IsType<P20ImageBlob>(P20ProjectFormat.CreateBlob(BinaryType.ImageFileJpg, path, setup, image));
            Assert.IsType<LwpoBlob>(P20ProjectFormat.CreateBlob(BinaryType.LwpoCalib, path, setup, range));
            foreach (var type in new[] { BinaryType.SphereCorrection, BinaryType.ScanEnvironmentalCorrection, BinaryType.ScanStaticsParameters })
            {
                Assert.NotNull(P20ProjectFormat.CreateBlob(type, path, setup, range));
            }
        }

        [Fact]
        public void Result_CrossesTheWireAsItsSubclass()
        {
            var slice = new RangeScanSlice { BlobSliceData = new BlobSliceData { BinaryType = BinaryType.SphereCorrection, Path = "a" } };
            var scan = new TargetScanResult { Face = Face.Both, _ScanSlices = new Dictionary<int, RangeScanSlice> { { 1, slice }, { 0, new RangeScanSlice() } } };
            // Declared for the base Result, so reading back a TargetScanResult shows that the
            // subclass is a known type of the contract.
            var serializer = new DataContractSerializer(typeof(Result));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, scan);
            stream.Position = 0;
            var copy = Assert.IsType<TargetScanResult>(serializer.ReadObject(stream));

            Assert.True(copy.HasTwoFaces);
            Assert.Equal("Target", copy.Type);
            // The test expects slice 1's BinaryType to read back as ImageFileBitmap, not the
            // SphereCorrection it was written with.
            Assert.Equal(BinaryType.ImageFileBitmap, copy.ScanSlices[1].BlobSliceData.BinaryType);
        }
    }
}
