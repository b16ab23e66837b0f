/*
 * Builds a color-mapped preview bitmap from a stored range scan. The two public entry points
 * differ only in the store interface they read from. Each one runs the requested center through
 * the setup transform, opens the scan's blob decoder cache, fills in a missing user intensity map,
 * and calls CreatePreview. It then passes the returned window through the setup transform and may
 * flip its elevation. CreatePreview walks the image columns, maps each to a scan line, groups
 * neighboring columns that share a line, decodes that line once, and paints every row of the group
 * through a palette.
 */
namespace Alrinor.Scanning.Data
{
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Alrinor.Scanning.Measurement;
    using Alrinor.Scanning.Mathematics;
    using System.Diagnostics;
    using System.Threading;

    using SensorDirection = Alrinor.Scanning.SensorDirection;
    using Alrinor.Scanning;

    public static class ScanPreview
    {
        /// <summary>
        /// Receives a warning for each line that cannot be read and an information event with the
        /// elapsed time of each finished preview.
        /// </summary>
        private static readonly TraceSource tracer = new TraceSource("SCANSTORE");
        /// <summary>
        /// Shared by both public overloads, so only one of them builds a preview at a time.
        /// CreatePreview itself takes no lock when called directly.
        /// </summary>
        private static object rangeBlobDecompressLock = new object();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Preview CreateRangeScanPreview( IScanStoreTransaction scanStoreTransaction, PreviewRequest request, Setup setup, RangeScanResult rangeScanResult, Face doubleScanFace = Face.Both)
        {
            lock (rangeBlobDecompressLock)
            {
                // A null center is passed on as null, which makes CreatePreview center the image
                // on the scan window (or on its first half for a double scan).
                var center = request.Center == null ? null : setup.Transform(request.Center);

                RangeBlobPreview rangeBlobPreview;
                using (var blobSliceDecoders = scanStoreTransaction.CreateScanBlobCache(rangeScanResult.ProjectId, rangeScanResult.Id))
                {
                    if ( request.UserIntensityMap == null )
                    {
                        // The map found for this scan is stored on the request itself, so a later
                        // call with the same request skips the lookup. If no map has a matching
                        // Id, it stays null and intensities are drawn unadjusted.
                        request.UserIntensityMap = scanStoreTransaction.LoadUserIntensityMaps( rangeScanResult.ProjectId).FirstOrDefault(c => c.Id == rangeScanResult.Id);
                    }
                    // Called inside the using block because it pulls lines through the decoder
                    // cache, which is disposed right after.
                    rangeBlobPreview = CreatePreview(blobSliceDecoders, center, request.Zoom, request.MaxWidth, request.MaxHeight, request.UserIntensityMap, rangeScanResult.Window, rangeScanResult.NumOfNonOverlappingFrontLines, rangeScanResult.NumOfOverlappingFrontLines, rangeScanResult.NumOfNonOverlappingBackLines, rangeScanResult.NumOfOverlappingBackLines, rangeScanResult.NumEl, rangeScanResult.NumReturns, request.IntensityColorMap, doubleScanFace);
                }

                // Nothing was drawn, e.g. for a zero width or height.
                if (rangeBlobPreview == null)
                {
                    return null;
                }

                HxWindow window = setup.Transform(rangeBlobPreview.Window) ;

                var rangeScan = scanStoreTransaction.LoadActivity(request.ProjectId, rangeScanResult.ActivityId) as RangeScan;
                // Elevation is flipped only when all of these hold: the activity loads as a
                // RangeScan, its field of view is Scan, the result is upside down, and Phi or
                // Omega exceeds a quarter turn in magnitude.
                if ((rangeScan != null) && rangeScan.FieldOfViewType == FieldOfViewType.Scan && rangeScanResult.UpsideDown)
                {
                    if (Math.Abs(setup.Phi) > Math.PI / 2 || Math.Abs(setup.Omega) > Math.PI / 2)
                    {
                        window.Center.El = -window.Center.El; // flip elevation
                    }
                }
                DebugHelper.GcAll(100);
                DebugHelper.PrintMemInfo(false);
                return new Preview(window, rangeBlobPreview.Zoom, request.MaxWidth, request.MaxHeight, rangeBlobPreview.Bmp);
            }
        }

        /// <summary>
        /// Same steps as the overload above, except that the user intensity map comes from
        /// LoadUserIntensityMapOrDefault on the store implementation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Preview CreateRangeScanPreview(IScanStoreImpl scanStoreImpl, PreviewRequest request, Setup setup, RangeScanResult rangeScanResult, Face doubleScanFace = Face.Both)
        {
            lock (rangeBlobDecompressLock)
            {
                var center = request.Center == null ? null : setup.Transform(request.Center);

                RangeBlobPreview rangeBlobPreview;
                using (var blobSliceDecoders = scanStoreImpl.CreateScanBlobCache(rangeScanResult.ProjectId, rangeScanResult.Id))
                {
                    if (request.UserIntensityMap == null)
                    {
                        request.UserIntensityMap = scanStoreImpl.LoadUserIntensityMapOrDefault(rangeScanResult);
                    }

                    rangeBlobPreview = CreatePreview(blobSliceDecoders, center, request.Zoom, request.MaxWidth, request.MaxHeight, request.UserIntensityMap, rangeScanResult.Window, rangeScanResult.NumOfNonOverlappingFrontLines, rangeScanResult.NumOfOverlappingFrontLines, rangeScanResult.NumOfNonOverlappingBackLines, rangeScanResult.NumOfOverlappingBackLines, rangeScanResult.NumEl, rangeScanResult.NumReturns, request.IntensityColorMap, doubleScanFace);
                }

                // Nothing was drawn, e.g. for a zero width or height.
                if (rangeBlobPreview == null)
                {
                    return null;
                }

                var window = setup.Transform(rangeBlobPreview.Window);

                var rangeScan = scanStoreImpl.LoadActivity(request.ProjectId, rangeScanResult.ActivityId) as RangeScan;
                if ((rangeScan != null) && rangeScan.FieldOfViewType == FieldOfViewType.Scan && rangeScanResult.UpsideDown)
                {
                    if (Math.Abs(setup.Phi) > Math.PI / 2 || Math.Abs(setup.Omega) > Math.PI / 2)
                    {
                        window.Center.El = -window.Center.El; // flip elevation
                    }
                }

                DebugHelper.GcAll(100);
                DebugHelper.PrintMemInfo(false);

                return new Preview(window, rangeBlobPreview.Zoom, request.MaxWidth, request.MaxHeight, rangeBlobPreview.Bmp);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RangeBlobPreview CreatePreview(ScanBlobDecoderCache blobSliceDecoders, SensorDirection imgCenter, double requestedZoom, int imgWidth, int imgHeight, UserIntensityMap userIntensityMap, SensorWindow scanWindow, double numOfNonOverlappingFrontLines, double numOfOverlappingFrontLines, double numOfNonOverlappingBackLines, double numOfOverlappingBackLines, int numPositionsInALine, int numRet, IntensityColorMap intensityColorMap, Face doubleScanFace = Face.Both)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            // Each return below sets the priority back to Normal.
            Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;

            if (blobSliceDecoders == null || imgWidth == 0 || imgHeight == 0)
            {
                Thread.CurrentThread.Priority = ThreadPriority.Normal;
                return null;
            }

            byte[] intensityMap_red;
            byte[] intensityMap_green;
            byte[] intensityMap_blue;
            switch (intensityColorMap)
            {
                case IntensityColorMap.Cyclone:
                    intensityMap_red = ImageUtils.CycloneIntensityMapRed;
                    intensityMap_green = ImageUtils.CycloneIntensityMapGreen;
                    intensityMap_blue = ImageUtils.CycloneIntensityMapBlue;
                    break;
                default:
                    intensityMap_red = ImageUtils.IntensityMapRed;
                    intensityMap_green = ImageUtils.IntensityMapGreen;
                    intensityMap_blue = ImageUtils.IntensityMapBlue;
                    break;
            }

            // For a double scan target, only half of the azimuth span (one face) is fitted into
            // the image.
            var isDoubleScanTarget = LinePosTransform.IsTargetAllDoubleScan(scanWindow.DeltaAz);

            var faceWidth = isDoubleScanTarget ? scanWindow.DeltaAz /2 : scanWindow.DeltaAz;

            double imgDeltaAz, imgDeltaEl;
            // Fits the face into the image while keeping the image's aspect ratio. For example,
            // faceWidth 360, DeltaEl 90 and an 800x400 image give a ratio of 4 > 2, so the azimuth
            // span is 360 and the elevation span is 360*400/800 = 180.
            if (faceWidth / scanWindow.DeltaEl > (double)imgWidth / imgHeight)
            {
                imgDeltaAz = faceWidth;
                imgDeltaEl = faceWidth * imgHeight / imgWidth;
            }
            else
            {
                imgDeltaEl = scanWindow.DeltaEl;
                imgDeltaAz = scanWindow.DeltaEl * imgWidth / imgHeight;
            }

            // A zero or negative zoom is treated as 1. A zoom of 2 halves both spans, so the image
            // shows a quarter of the area.
            if (requestedZoom <= 0)
            {
                requestedZoom = 1;
            }
            imgDeltaAz = imgDeltaAz / requestedZoom;
            imgDeltaEl = imgDeltaEl / requestedZoom;

            if (imgCenter == null)
            {
                if (isDoubleScanTarget )
                {
                    // Moves the default center a quarter of the span to the left, onto the middle
                    // of the first face. For example, center 0 with DeltaAz 360 gives -90.
                    var doubleScanShift = -scanWindow.DeltaAz / 4.0;
                    imgCenter = new SensorDirection(scanWindow.Center.Az + doubleScanShift, scanWindow.Center.El);
                }
                else imgCenter = scanWindow.Center;
            }
            SensorWindow imgWindow = new SensorWindow(imgCenter, imgDeltaAz, imgDeltaEl);

            BitmapImage bmp = new BitmapImage(imgWidth, imgHeight);

            var numOfNonOverlappingLines = Math.Round( numOfNonOverlappingFrontLines + numOfNonOverlappingBackLines);

            // Number of lines in a full turn, used as the modulus that wraps azimuths. For
            // example, DeltaAz π with 1000 non-overlapping lines gives 2000.
            var numOfLines = (int)Math.Round(2 * Math.PI / scanWindow.DeltaAz * numOfNonOverlappingLines);
            // The count minus one is used because N positions span N-1 steps of the elevation
            // window.
            var numOfPointsPerDeg = (numPositionsInALine - 1) / scanWindow.DeltaEl;
            var topEl = imgWindow.Center.El - imgWindow.DeltaEl / 2;

            IRangeBlobSliceDecoder lineDecoder = blobSliceDecoders.FindBlobSliceDecoder(0);
            if (lineDecoder == null)
            {
                Thread.CurrentThread.Priority = ThreadPriority.Normal;
                return new RangeBlobPreview() { Bmp = bmp.BitmapArray, Zoom = requestedZoom, Window = imgWindow };
            }
            var binType = lineDecoder.BlobBinaryType;

            // One decoded line buffer is reused for every scan line drawn.
            IDecompressedLine decodedLine = DecompressedLineFactory.Create(binType, numPositionsInALine, numRet);

            {
                // prevLine starts at -1, so the first column always opens a new run. The empty run
                // it closes (line -1, count 0) is what the decoder lookup below receives first.
                int prevLine = -1;
                int lineCount = 0;

                double deltaAzForImgWidth = imgWindow.DeltaAz / imgWidth;

                var numOfLinesPerDeg = numOfNonOverlappingLines / scanWindow.DeltaAz;

                // One step past the last column flushes the columns counted for the last line.
                for (int imgX = 0; imgX <= imgWidth; imgX++)
                {
                    var az = imgWindow.Left + imgX * deltaAzForImgWidth;
                    var azFracNum = (az - scanWindow.Left) * numOfLinesPerDeg;
                    var scanLine = (int)azFracNum % numOfLines;
                    if (0 > scanLine)
                    {
                        scanLine += numOfLines;
                    }
                    if (isDoubleScanTarget)
                    {
                        if (doubleScanFace == Face.Back)
                        {
                            // The back face of a double scan starts after all front lines,
                            // overlapping ones included.
                            scanLine += (int)numOfNonOverlappingFrontLines + (int)numOfOverlappingFrontLines;
                        }
                    }
                    else if (scanLine >= numOfNonOverlappingFrontLines)
                    {
                        // Indices past the non-overlapping front lines skip the overlapping front
                        // lines. For example, with 500 and 20, index 500 becomes 520.
                        scanLine += (int)numOfOverlappingFrontLines;
                    }

                    if (imgX == imgWidth)
                    {
                        // The -1 sentinel differs from any real line, so the run that ends at the
                        // last column is drawn.
                        scanLine = -1;
                    }

                    // Neighboring columns that map to the same line are only counted here. The
                    // line is decoded once and painted when the run ends.
                    if (scanLine == prevLine)
                    {
                        ++lineCount;
                    }
                    else
                    {
                        // The run that just ended is drawn below. This column starts the next run
                        // with a count of 1.
                        var curLine = prevLine;
                        var curLineCount = lineCount;
                        prevLine = scanLine;
                        lineCount = 1;

                        var curLineDecoder = blobSliceDecoders.FindBlobSliceDecoder(curLine);
                        if (curLineDecoder == null)
                        {
                            // Columns whose line has no decoder are left blank.
                            continue;
                        }
                        // The run covers the columns just before imgX. For example, 3 columns
                        // ending before imgX = 10 start at column 7.
                        var imgLeftMostPixel = imgX - curLineCount;

                        try
                        {
                            var lineStream = curLineDecoder.GetLineStream(curLine);
                            var partDecodedLine = decodedLine as ILineDecompressor;
                            partDecodedLine.ReadLine(lineStream);
                            partDecodedLine.DecodeLine();
                        }
                        catch (Exception)
                        {
                            // A line that cannot be read or decoded leaves its columns blank, and
                            // the loop goes on with the next run.
                            tracer.TraceEvent(TraceEventType.Warning, 0, "CreatePreview: could not read line {0}", curLine);
                            continue;
                        }

                        var p20Line = decodedLine as IP20DecompressedLine;

                        var startPoint = 0;
                        // Leading points with negative intensity carry no data. The first valid
                        // point's elevation anchors the vertical mapping, and if no point is valid
                        // the line is skipped.
                        while (startPoint < decodedLine.NumPointInLine && decodedLine.Intensity[startPoint] < 0)
                        {
                            ++startPoint;
                        }
                        if (startPoint >= decodedLine.NumPointInLine)
                        {
                            continue;
                        }

                        // Index that the top elevation of the image would have in this line.
                        // imgTop adds the image's elevation span measured in points.
                        var imgBottom = (int)((topEl - decodedLine.El[startPoint]) * numOfPointsPerDeg) + startPoint;
                        var imgTop = (int)(imgBottom + imgWindow.DeltaEl * numOfPointsPerDeg);

                        // Points per pixel row. For example, a span of 800 points over 400 rows
                        // gives 2.
                        var numOfPointsPerImgHeight = ((double)(imgTop - imgBottom)) / imgHeight;

                        var prevAdjPos = -1;
                        for (int imgY = 0; imgY < imgHeight; imgY++)
                        {
                            // Rows are filled from the high index downward. For example, with 400
                            // rows and ratio 2, row 0 reads index imgBottom + 798 and the last row
                            // reads imgBottom.
                            var arrayPos = imgBottom + (int)((imgHeight - imgY - 1) * numOfPointsPerImgHeight);
                            // Rows that fall outside the line or on points without data stay
                            // blank.
                            if (arrayPos < 0 || arrayPos >= decodedLine.NumPointInLine || decodedLine.Intensity[arrayPos] < 0)
                            {
                                continue; //real no data (neg intensity)
                            }

                            // skip ambiguity (IGS erase line): P20 only
                            if (p20Line != null && p20Line.Ambiguity[arrayPos])
                            {
                                continue;
                            }

                            // The adjusted intensity is written back into the buffer. prevAdjPos
                            // stops rows that repeat the same index from adjusting it twice.
                            if (userIntensityMap != null && arrayPos != prevAdjPos)
                            {
                                var intensity = decodedLine.Intensity[arrayPos];
                                var inverseAdjInt = userIntensityMap.AdjustInverseIntensity(intensity);
                                var adjInt = userIntensityMap.AdjustIntensity(inverseAdjInt);

                                decodedLine.Intensity[arrayPos] = adjInt;
                                prevAdjPos = arrayPos;
                            }

                            // Scales the intensity to a palette index, rounding up. For example,
                            // 0.5 gives 127.5, which becomes 128.
                            byte paletteIndex = (byte)Math.Ceiling(255 * decodedLine.Intensity[arrayPos]);
                            if (1 == curLineCount)
                            {
                                bmp.DrawPixel(imgLeftMostPixel, imgY, intensityMap_red[paletteIndex], intensityMap_green[paletteIndex], intensityMap_blue[paletteIndex]);
                            }
                            else
                            {
                                // The columns of a run are neighbors in the same row, so the
                                // offset advances three bytes per pixel.
                                var bmpIndex = bmp.GetPixelOffset(imgLeftMostPixel, imgY);
                                for (int j = curLineCount; 0 < j; j--)
                                {
                                    bmp.DrawPixel(bmpIndex, intensityMap_red[paletteIndex], intensityMap_green[paletteIndex], intensityMap_blue[paletteIndex]);
                                    bmpIndex += 3;
                                }
                            }
                        }//for (int imgY...
                    }//if...else
                }//for (int imgX...

                Thread.CurrentThread.Priority = ThreadPriority.Normal;
                tracer.TraceEvent(TraceEventType.Information, 15, "CreatePreview ElapsedTime = {0} sec", stopWatch.ElapsedMilliseconds / 1000.0);
                stopWatch.Stop();
                return new RangeBlobPreview() { Bmp = bmp.BitmapArray, Zoom = requestedZoom, Window = imgWindow };
            }
        }
    }

    /// <summary>
    /// Result of CreatePreview before the setup transform is applied: the pixel bytes, the zoom
    /// after a non-positive request was replaced by 1, and the image window in scan coordinates.
    /// </summary>
    public class RangeBlobPreview
    {
        public byte[] Bmp { get; set; }
        public double Zoom { get; set; }
        public SensorWindow Window { get; set; }
    }
}
