/*
 * Builds a preview bitmap for one face of a target scan stored as blob slices. The public method
 * checks the data index, opens the slice stream and decoder, and builds a scan blob cache that
 * lasts only while the image is drawn. An estimated result is drawn here, with a crosshair, by
 * projecting the returns near the measured face center. Any other result state goes to the general
 * scan preview. The resulting window is mapped through the setup before it is wrapped in a
 * Preview.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alrinor.Scanning.Measurement;
using Measurement;
using Mathematics;

namespace Alrinor.Scanning.Data
{
  public static class TargetScanPreview
  {
    #region Functions

    /// <summary>
    /// Creates the scan preview.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="setup">The setup.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Preview CreateTargetScanPreview(IScanStoreImpl scanStoreImpl, PreviewRequest request, Setup setup, TargetScanResult targetScanResult)
    {
      // If the request's data index is higher than the number of blobs, abort
      if (targetScanResult.ScanSlices.Count() <= request.DataIndex)
        throw new ArgumentException(string.Format("No Blob slice associated with index {0}", request.DataIndex));

      // DataIndex is checked above, so the indexer stays in range. Index 0 picks face I's center
      // and normal, and any other index picks face II's.
      var blobSliceData = targetScanResult.ScanSlices[request.DataIndex].BlobSliceData;
      using (var blobSliceStream = scanStoreImpl.GetBlobSliceStream(setup.ProjectId, blobSliceData.BlobSliceId, true))
      using (BlobSliceDecoderFactory.Create<IRangeBlobSliceDecoder>(blobSliceStream, blobSliceData.BinaryType))
      {
        var center = (request.DataIndex == 0) ? targetScanResult.MeasuredCenterFaceI : targetScanResult.MeasuredCenterFaceII;
        var normal = (request.DataIndex == 0) ? targetScanResult.NormalVectorFaceI : targetScanResult.NormalVectorFaceII;
        RangeBlobPreview rangeBlobPreview;
        // The cache is disposed in the finally block, so it is released even when drawing throws.
        var decoderCache = scanStoreImpl.CreateScanBlobCache(targetScanResult.ProjectId, targetScanResult.Id, request.DataIndex, 0);
        try
        {
          if (targetScanResult.TargetScanResultState == TargetScanResultState.Estimated)
          {
            rangeBlobPreview = CreateTargetPreview(decoderCache, targetScanResult, request.MaxWidth, request.MaxHeight,
            center, normal, request.Angle, request.Zoom);
          }
          else
          {
            rangeBlobPreview = ScanPreview.CreatePreview(decoderCache, null, request.Zoom, request.MaxWidth, request.MaxHeight, null, targetScanResult.Window,
              targetScanResult.NumAz, 0, 0, 0, targetScanResult.NumEl, targetScanResult.NumReturns, request.IntensityColorMap);
          }
        }
        finally
        {
          decoderCache.Dispose();
        }

        // Nothing was drawn, e.g. for a zero width or height.
        if (rangeBlobPreview == null)
        {
          return null;
        }

        // The preview window is mapped through the setup's transform before the Preview is built
        // from it.
        var transformedWindow = setup.Transform(rangeBlobPreview.Window);
        return new Preview(transformedWindow, rangeBlobPreview.Zoom, request.MaxWidth, request.MaxHeight, rangeBlobPreview.Bmp);
      }
    }

    /// <summary>
    /// Decodes every azimuth line and keeps the returns inside a small sphere around the face
    /// center. Each kept return is projected onto a plane that is rotated by the angle and centered
    /// on the bitmap. It is drawn as an r by r square colored by its intensity, and a crosshair is
    /// added at the end.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static RangeBlobPreview CreateTargetPreview(ScanBlobDecoderCache decoderCache, TargetScanResult targetScanResult,
      int requestMaxWidth, int requestMaxHeight, SensorVector center, SensorVector normalVector, double angle, double zoom)
    {
      var bw = requestMaxWidth;
      var bh = requestMaxHeight;
      var isConvex = targetScanResult.Target.FitType == TargetFitType.Convex;
      var radius = targetScanResult.Target.Diameter / 2;
      var numAz = targetScanResult.NumAz;
      var numEl = targetScanResult.NumEl;
      var numReturns = targetScanResult.NumReturns;

      var cx = (float)center.X;
      var cy = (float)center.Y;
      var cz = (float)center.Z;

      var ax = 0f;
      var ay = 0f;
      var az = 0f;
      if (normalVector != null)
      {
        ax = (float)normalVector.X;
        ay = (float)normalVector.Y;
        az = (float)normalVector.Z;
      }
      else
      {
        // With no normal, the axis points from the center back toward the sensor origin. For
        // example, a center of (3,4,0) gives (-0.6,-0.8,0).
        var l = (float)Math.Sqrt(cx * cx + cy * cy + cz * cz);
        ax = -cx / l;
        ay = -cy / l;
        az = -cz / l;
      }
      var sin = Math.Sin(angle);
      var cos = Math.Cos(angle);

      // This is the sphere radius for keeping returns. A zero diameter uses 0.1, and a non-convex
      // target keeps 80%, so a radius of 0.1 gives r2 = 0.0064.
      var trg = radius;
      if (trg == 0)
      {
        trg = 0.1;
      }
      if (!isConvex)
      {
        trg *= 0.8;
      }
      var r2 = trg * trg;

      var intImg = new BitmapImage(bw, bh).BitmapArray;
      // BMP rows are padded to a multiple of 4 bytes. For example, a width of 401 gives 1203
      // bytes, which is padded to 1204.
      var stride = bw * 3;
      while (stride % 4 != 0)
      {
        stride++;
      }
      // Pixels per unit: at zoom 1 the target diameter spans the smaller bitmap side, e.g. a 0.2
      // diameter on a 400x300 bitmap gives 1500 px per unit. A zero diameter takes the 0.2 that
      // the sphere test uses.
      var k = zoom * Math.Min(bw, bh) / (radius == 0 ? 0.2 : targetScanResult.Target.Diameter);
      // Sets the side of each dot so that the lines roughly fill the width. At zoom 1 with 400 px
      // and 200 lines, each dot is 2x2.
      var r = (int)Math.Ceiling(zoom * bw / numAz);
      var anz = Math.Sqrt(ay * ay + az * az);
      IDecompressedLine line = null;
      // One decompressed line object is reused for every azimuth. It is created from the first
      // decoder found and disposed after the loop.
      for (var yb = 0; yb < numAz; yb++)
      {
        var lb = decoderCache.FindBlobSliceDecoder(yb);
        if (lb != null)
        {
          var stream = lb.GetLineStream(yb);
          if (line == null)
          {
            line = DecompressedLineFactory.Create(lb.BlobBinaryType, numEl, numReturns);
          }
          var decompressor = (ILineDecompressor)line;
          decompressor.ReadLine(stream);
          decompressor.DecodeLine(false);
          var azimuths = line.Az; // Az array for a certain line  
          var elevations = line.El;
          var ranges = line.Range; // Range array for a certian line

          var intensities = line.Intensity;

          // The samples of one line are projected in parallel, and all of them write into the same
          // bitmap array.
          Parallel.For(0, elevations.Length, idx =>
          {
            if (ranges[idx] <= 0)
              return;

            // These steps convert spherical coordinates (azimuth, elevation, range) to sensor
            // Cartesian coordinates.
            var slantedRange = Math.Cos(elevations[idx]) * ranges[idx];
            var x0 = Math.Sin(azimuths[idx]) * slantedRange;
            var y0 = Math.Cos(azimuths[idx]) * slantedRange;
            var z0 = Math.Sin(elevations[idx]) * ranges[idx];

            var intensity = intensities[idx];

            var x = x0 - cx;
            var y = y0 - cy;
            var z = z0 - cz;
            double tx, ty, tz;
            if ((ax != 0) || (ay != 0) || (az != 0))
            {
              // tx, ty and tz are the offset expressed in an orthonormal frame whose z axis is the
              // unit normal (ax, ay, az). The x and y axes lie in the target plane.
              tx = ((ay * ay + az * az) * x - ax * ay * y - ax * az * z) / anz;
              ty = (az * y - ay * z) / anz;
              if (isConvex)
              {
                tz = ax * x + ay * y + az * z;
              }
              else
              {
                // Scaling the depth by 1/5 lets returns lying further along the normal still pass
                // the sphere test for non-convex targets.
                tz = (ax * x + ay * y + az * z) / 5.0;
              }
            }
            else
            {
              tx = x;
              ty = y;
              tz = z;
            }
            if (tx * tx + ty * ty + tz * tz > r2)
              return;

            // The plane is rotated about its y axis by the angle, and the remaining depth is
            // dropped.
            var u = tx * cos - tz * sin;
            var v = ty;

            // k turns units into pixels, so u = 0 lands on the bitmap's middle column.
            var cbx = (int)Math.Round(k * u + bw * 0.5f);
            var cby = (int)Math.Round(k * v + bh * 0.5f);

            // An intensity of 0.5 gives palette index 127.
            var paletteIndex = (byte)(255 * intensity);
            for (var bx = 0; bx < r; bx++)
            {
              for (var by = 0; by < r; by++)
              {
                var mx = cbx - r / 2 + bx;
                var my = cby - r / 2 + by;
                if ((mx >= 0) & (my >= 0) & (mx < bw) & (my < bh))
                {
                  // The first 54 bytes are the BMP file and info headers, and each pixel is stored
                  // as blue, green, red.
                  var pp = ((my * stride) + (mx * 3)) + 54;
                  intImg[pp++] = ImageUtils.IntensityMapBlue[paletteIndex];
                  intImg[pp++] = ImageUtils.IntensityMapGreen[paletteIndex];
                  intImg[pp] = ImageUtils.IntensityMapRed[paletteIndex];
                }
              }
            }
          });
        }
      }
      if (line != null)
      {
        ((IDisposable)line).Dispose();
      }
      // The crosshair is half the bitmap height long and sits at the center. Its white lines are
      // flanked by gray lines one pixel either side that stop short of the middle. For example, on
      // 400x300 the horizontal line runs from x 125 to 275 at y 150.
      var crossSize = bh / 2;
      var midX = bw / 2;
      var midY = bh / 2;
      var fx1 = midX - (crossSize / 2);
      var fx2 = midX + (crossSize / 2);
      var fy1 = midY - (crossSize / 2);
      var fy2 = midY + (crossSize / 2);
      DrawLine(fx1, midY, fx2, midY, stride, intImg, 255, 255, 255);
      DrawLine(midX, fy1, midX, fy2, stride, intImg, 255, 255, 255);
      DrawLine(fx1, midY - 1, midX - 1, midY - 1, stride, intImg, 127, 127, 127);
      DrawLine(midX + 1, midY - 1, fx2, midY - 1, stride, intImg, 127, 127, 127);
      DrawLine(fx1, midY + 1, midX - 1, midY + 1, stride, intImg, 127, 127, 127);
      DrawLine(midX + 1, midY + 1, fx2, midY + 1, stride, intImg, 127, 127, 127);
      DrawLine(midX - 1, fy1, midX - 1, midY - 1, stride, intImg, 127, 127, 127);
      DrawLine(midX - 1, midY + 1, midX - 1, fy2, stride, intImg, 127, 127, 127);
      DrawLine(midX + 1, fy1, midX + 1, midY - 1, stride, intImg, 127, 127, 127);
      DrawLine(midX + 1, midY + 1, midX + 1, fy2, stride, intImg, 127, 127, 127);
      var rangeBlobPreview = new RangeBlobPreview();
      rangeBlobPreview.Bmp = intImg;
      rangeBlobPreview.Zoom = zoom;
      // The window records only the center's direction, with zero extents.
      rangeBlobPreview.Window = new SensorWindow(center.Direction, 0, 0);
      return rangeBlobPreview;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void DrawLine(int sx1, int sy1, int sx2, int sy2, int stride, byte[] img, byte b = 255, byte g = 255, byte r = 255)
    {
      // The step count is the Manhattan length, so a horizontal or vertical line sets every pixel
      // from start to end inclusive. A zero-length line draws nothing. Pixels are written without
      // bounds checks, so callers must pass coordinates inside the bitmap.
      var pixelCount = Math.Abs(sx1 - sx2) + Math.Abs(sy1 - sy2);
      if (pixelCount == 0)
        return;

      var lx = sx2 - sx1;
      var ly = sy2 - sy1;
      for (var i = 0; i <= pixelCount; i++)
      {
        // Integer division rounds toward zero, so x advances only as far as lx/pixelCount allows
        // at each step.
        var x = sx1 + ((lx * i) / pixelCount);
        var y = sy1 + ((ly * i) / pixelCount);

        var p = (y * stride) + (x * 3) + 54;
        img[p++] = b;
        img[p++] = g;
        img[p] = r;
      }
    }

    #endregion
  }
}
