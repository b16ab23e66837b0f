using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Point = System.Windows.Point;
using PdfSharp.Pdf;
using DataCopy;
using Alrinor.Scanning;
using Alrinor.Scanning.Data;
using View.Infrastructure.Wpf;

namespace ScanStore.View
{
    public class TargetScanViewModel : ScanViewModel, IPdfReportable
    {
        double rotation = 0.0;
        bool showFaceI;
        /// <summary>
        /// Loaded once in the constructor and used by every distance property.
        /// </summary>
        readonly Setup setup;
        string report;
        int zoomFactor = 1;

        public TargetScanViewModel(TargetScanResult result, IScanStore scanStore) : base(result, scanStore)
        {
            showFaceI = (result.Face & Face.Face1) != 0;
            setup = scanStore.GetSetup(TargetScanResult.ProjectId, TargetScanResult.SetupId);
        }

        public TargetScanResult TargetScanResult
        {
            get { return Result as TargetScanResult; }
        }

        public IGeometricCorrection GeometricCorrection
        {
            get { return ScanResult.EnvironmentalCorrection; }
        }

        public TargetScan TargetScanActivity
        {
            get { return (TargetScan)Activity; }
        }

        protected override void UpdatePreview()
        {
            try
            {
                var result = Result as TargetScanResult;

                // The preview is limited to 640x480, and the current face, rotation and zoom all
                // go into the request.
                var request = new PreviewRequest(result, ShowFaceI ? Face.Face1 : Face.Face2, rotation)
                {
                    MaxWidth = 640,
                    MaxHeight = 480,
                    Zoom = zoomFactor
                };

                var preview = this.ScanStore.GetPreview(request);

                // "Preview" is raised only when the store returns a different instance, so getting
                // the same cached object back causes no rebinding.
                if (!ReferenceEquals(preview, this._preview))
                {
                    this._preview = preview;
                    OnPropertyChanged("Preview");
                }
            }
            catch (Exception e)
            {
                // The field is replaced with an empty Preview and "Preview" is raised, so bindings
                // drop the last image they received.
                this._preview = new Preview();
                OnPropertyChanged("Preview");
                MessageBox.Show(e.Message, "Error");
            }
        }

        public void OnTurnPerspective()
        {
            // Each turn adds π/6 (30°). The angle is never wrapped, so twelve turns give 2π, and
            // only a face change resets it to 0.
            rotation += Math.PI / 6;
            UpdatePreview();
        }

        public int ZoomFactor
        {
            get { return zoomFactor; }
            set
            {
                // Setting the same value returns early, so no notification is raised and no
                // preview is requested.
                if (zoomFactor == value)
                    return;

                zoomFactor = value;
                OnPropertyChanged("ZoomFactor");
                UpdatePreview();
            }
        }

        public string ResultName
        {
            get
            {
                var result = Result as TargetScanResult;
                if (result == null)
                    return "";

                return string.Format("{0} - {1}", result.Name, showFaceI ? "Face I" : "Face II");
            }
        }

        public void OnViewDoubleClick(Point info)
        {
            OnZoomAll();
        }

        public void OnZoomAll()
        {
            if (!OnCanZoomAll())
                return;

            // This assignment goes through the setter, so it raises "ZoomFactor" and refreshes the
            // preview.
            ZoomFactor = 1;
        }

        public bool OnCanZoomAll()
        {
            return Preview != null && ZoomFactor != 1;
        }

        public void OnZoomIn()
        {
            if (!OnCanZoomIn())
                return;
            ZoomFactor *= 2;
        }

        public bool OnCanZoomIn()
        {
            // Zoom steps run 1→2→4→8. At 8 the check 8 <= 4 fails, so 8 is the largest factor.
            return Preview != null && ZoomFactor <= 4;
        }

        public void OnZoomOut()
        {
            if (!OnCanZoomOut())
                return;
            // Integer halving walks back 8→4→2→1, and OnCanZoomOut stops it at 1.
            ZoomFactor /= 2;
        }

        public bool OnCanZoomOut()
        {
            return Preview != null && ZoomFactor > 1;
        }

        public bool ShowFaceI
        {
            get { return showFaceI; }
            set
            {
                if (showFaceI == value)
                    return;

                // A switch to a face the result lacks is ignored silently: nothing changes and no
                // property change is raised.
                bool faceIAvailable = (TargetScanResult.Face & Face.Face1) != 0;
                bool faceIIAvailable = (TargetScanResult.Face & Face.Face2) != 0;

                bool targetFaceI = value;
                bool targetFaceII = !targetFaceI;

                if (targetFaceI && !faceIAvailable)
                    return;

                if (targetFaceII && !faceIIAvailable)
                    return;

                showFaceI = value;

                // The fields are reset directly, not through ZoomFactor, so one preview request is
                // made below instead of two. The notifications follow once the new preview is in
                // place.
                rotation = 0.0;
                zoomFactor = 1;

                UpdatePreview();

                OnPropertyChanged("ZoomFactor");
                OnPropertyChanged("ShowFaceI");
                OnPropertyChanged("ResultName");
            }
        }

        public double Distance
        {
            get
            {
                // A missing center gives 0.0, which looks the same as a real zero distance.
                if (TargetScanResult.MeasuredCenter == null)
                    return 0.0;

                return TargetScanResult.GetVectorToTargetGround(this.setup, TargetScanResult.MeasuredCenter, true, false).Distance;
            }
        }

        public double DistanceFaceI
        {
            get
            {
                if (TargetScanResult.MeasuredCenterFaceI == null)
                    return 0.0;

                return TargetScanResult.GetVectorToTargetGround(this.setup, TargetScanResult.MeasuredCenterFaceI, true, false).Distance;
            }
        }

        public double DistanceFaceII
        {
            get
            {
                if (TargetScanResult.MeasuredCenterFaceII == null)
                    return 0.0;

                return TargetScanResult.GetVectorToTargetGround(setup, TargetScanResult.MeasuredCenterFaceII, true, false).Distance;
            }
        }

        public double DeltaNorthing
        {
            get
            {
                if (TargetScanResult.CenterFaceI == null || TargetScanResult.CenterFaceII == null)
                    return 0.0;

                return (TargetScanResult.CenterFaceI - TargetScanResult.CenterFaceII).Northing;
            }
        }

        public double DeltaEasting
        {
            get
            {
                if (TargetScanResult.CenterFaceI == null || TargetScanResult.CenterFaceII == null)
                    return 0.0;

                return (TargetScanResult.CenterFaceI - TargetScanResult.CenterFaceII).Easting;
            }
        }

        public double DeltaHeight
        {
            get
            {
                if (TargetScanResult.CenterFaceI == null || TargetScanResult.CenterFaceII == null)
                    return 0.0;

                return (TargetScanResult.CenterFaceI - TargetScanResult.CenterFaceII).Height;
            }
        }

        public double DeltaDistance
        {
            // A missing face counts as 0, so with no Face II center this simply equals
            // DistanceFaceI.
            get { return DistanceFaceI - DistanceFaceII; }
        }

        public string Report
        {
            get
            {
                // The first result is cached, even when it is an error message, so a failed fetch
                // is not retried for this view model.
                if (report == null)
                {
                    try
                    {
                        report = ScanStore.GetResultReport(Result.ProjectId, Result.SetupId, Result.Id);
                    }
                    catch (Exception e)
                    {
                        report = e.Message;
                    }
                }
                return report;
            }
        }

        string IPdfReportable.Filename(ResultType? resultType)
        {
            // Null counts as Target, and any other result type throws.
            switch (resultType)
            {
                case null:
                case ResultType.Target:
                    return TargetScanResult.Name;
                default:
                    throw new InvalidEnumArgumentException("resultType", (int)resultType, typeof(ResultType));
            }
        }

        public PdfDocument GeneratePdfReport(ResultType? resultType = null)
        {
            string documentHeader;
            switch (resultType)
            {
                case null:
                case ResultType.Target:
                    documentHeader = string.Format("{0}: Target Report", this.Result.Name);
                    // Margins and line spacing are set on PdfReportGenerator right before
                    // generating, so they apply to this document.
                    PdfReportGenerator.SetPageMarginsInCm(3.0, 2.0, 2.0, 3.0);
                    PdfReportGenerator.LineSpacing = 1.5;
                    // Reading Report may fetch it now, and if the fetch failed, the PDF body is
                    // the error message.
                    return PdfReportGenerator.GeneratePdfDocument(documentHeader, this.Report, null);
                default:
                    throw new InvalidEnumArgumentException("resultType", (int) resultType, typeof (ResultType));
            }
        }
    }
}
