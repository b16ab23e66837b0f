/*
 * Drives the display of one range scan result through two previews. The 2D preview is fetched from
 * the scan store for a center direction and zoom. The 3D bubble preview is also fetched from the
 * store; once it is set, a background dispatcher action merges it into a full panoramic canvas,
 * exposed as raw bytes through Data. The pan, fence and move-center flags are three views of the
 * single ViewerMode value. The persisted Preview3D setting decides whether zoom commands act on
 * Zoom2D with a fresh 2D fetch or on Zoom3D alone. Range, resolution and quality labels come from
 * the scan activity and from a feature table chosen by the setup's instrument type.
 */
namespace ScanStore.View
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using Point = System.Windows.Point;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using Alrinor.Scanning;
    using Alrinor.Scanning.Data;
    using Alrinor.Scanning.Measurement;

    /// <summary>
    /// The casting properties below treat Result as a RangeScanResult and Activity as a RangeScan.
    /// </summary>
    public class RangeScanViewModel : ScanViewModel
    {
        #region Fields
        /// <summary>
        /// Holds the last 3D preview returned by the store; it stays null until UpdatePreview3D
        /// runs.
        /// </summary>
        private Preview bubblePreview;

        /// <summary>
        /// Starts at (0, 0) and is replaced with the bubble window's center each time Data is
        /// rebuilt.
        /// </summary>
        private Direction center = new Direction(0, 0);

        /// <summary>
        /// Holds the merged canvas bytes; null means not built yet, and reading Data while it is
        /// null starts a 3D fetch.
        /// </summary>
        private byte[] data;

        private ViewerMode viewerMode;

        private Direction viewDirection;

        /// <summary>
        /// The setup and the feature table are cached by the FeatureTable getter, so each is
        /// fetched at most once per instance.
        /// </summary>
        private Setup setup;

        private IFeatureTable featureTable;

        #endregion Fields

        #region Constructors

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RangeScanViewModel(RangeScanResult result, IScanStore scanStore)
            : base(result, scanStore)
        {
            // Pan is the starting mode; this runs before the handler below is attached.
            PanMode = true;
            // The class listens to its own notifications: this is how assigning BubblePreview
            // leads to Data and Center being rebuilt.
            this.PropertyChanged += RangeScanViewModel_PropertyChanged;
        }

        #endregion Constructors

        #region Properties

        public IFeatureTable FeatureTable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The setup is loaded first because the scanner type comes from its instrument
                // type.
                if (this.setup == null)
                {
                    this.setup = this.ScanStore.GetSetup(this.RangeScanResult.ProjectId, this.RangeScanResult.SetupId);
                }

                if (this.featureTable == null)
                {
                    var type = FeatureTableHelper.GetScannerType(this.setup.InstrumentType);
                    this.featureTable = FeatureTableHelper.Get(type);
                }
                return this.featureTable;
            }
        }

        public bool HasRangeMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // False only when the scanner's maximum range mode is Range120Meter.
                return this.FeatureTable.MaxRangeMode != RangeScanMode.Range120Meter;
            }
        }


        public string MaximumRange
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Any mode without a case here throws ArgumentOutOfRangeException, so a new
                // RangeScanMode value needs its own label.
                switch (RangeScanActivity.RangeScanMode)
                {
                    case RangeScanMode.Range120Meter:
                        return "120 m";
                    case RangeScanMode.Range270Meter:
                        return "270 m";
                    case RangeScanMode.Range570Meter:
                        return "570 m";
                    case RangeScanMode.Range1000Meter:
                        return "> 1 km";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public RangeScanResult RangeScanResult
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // A direct cast, so it throws InvalidCastException instead of returning null if
                // the base holds another result type.
                return (RangeScanResult)this.Result;
            }
        }

        public global::Alrinor.Scanning.Data.RangeScan RangeScanActivity
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (global::Alrinor.Scanning.Data.RangeScan)this.Activity;
            }
        }

        public string ResolutionInfo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Resolutions are in meters and shown in millimeters; if they agree within 0.0001,
                // one figure is shown, e.g. AzResolution 0.0063 at Distance 10 gives "6.3mm@10m".
                if (Math.Abs(RangeScanActivity.AzResolution - RangeScanActivity.ElResolution) < 0.0001)
                {
                    return string.Format("{0:F1}mm@{1:0.#}m", RangeScanActivity.AzResolution * 1000, RangeScanActivity.Distance);
                }

                // Format index 2 reuses the single scan distance for both the horizontal and the
                // vertical figure.
                return string.Format("Horizontal {0:F1}mm@{2:0.#}m / Vertical {1:F1}mm@{2:0.#}m", RangeScanActivity.AzResolution * 1000, RangeScanActivity.ElResolution * 1000, RangeScanActivity.Distance);
            }
        }

        public string QualityInfo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var quality = this.RangeScanResult.Quality;
                // Only the horizontal resolution feeds the quality index; it is reprojected to 10
                // m so the step is judged at one common distance.
                var res = new AngularResolution(Distance.FromMeters(RangeScanActivity.AzResolution), Distance.FromMeters(RangeScanActivity.Distance));
                var res10m = res.ReprojectDistance(Distance.FromMeters(10));

                var qualityCalcs = QualityCalulationsFactory.Create(FeatureTable.ScannerType);
                var qualityLevel = qualityCalcs.GetQualityIndex(quality, res10m.DistanceStep.Meters, RangeScanActivity.RangeScanMode);

                // With sensitivity, index 0 reads "Normal", 1 reads "High", and any other index is
                // shown one-based, e.g. 2 gives "3".
                if (FeatureTable.HasSensitivity)
                {
                    switch (qualityLevel)
                    {
                        case 0:
                            return "Normal";
                        case 1:
                            return "High";

                        default:
                            return string.Format("{0}", qualityLevel + 1);
                    }
                }
                else
                {
                    // Without sensitivity every index is shown one-based, so index 0 reads "1".
                    return string.Format("{0}", qualityLevel + 1);
                }
            }
        }

        #endregion Properties

        #region Methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void UpdatePreview()
        {
            // Asks for no center and zoom 0, the same arguments OnZoomAll and RefreshPreview use
            // for the default view.
            this.UpdatePreview2D(null, 0);
        }

        public Preview BubblePreview
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.bubblePreview;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Assigning the same instance again raises nothing, so the handler does not
                // rebuild Data.
                if (this.bubblePreview == value)
                {
                    return;
                }

                this.bubblePreview = value;
                OnPropertyChanged("BubblePreview");
            }
        }

        public Direction Center
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return center;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (this.center != value)
                {
                    this.center = value;
                    OnPropertyChanged("Center");
                }
            }
        }

        public byte[] Data
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Reading Data while it is null calls UpdatePreview3D, which sets BubblePreview;
                // the handler then queues the build, so this read still returns null and bindings
                // receive the bytes through the later Data notification.
                if (data == null)
                {
                    UpdatePreview3D(null);
                }

                return data;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (data != value)
                {
                    data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        public bool PanMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Each setter here selects its mode on true. False sets default(ViewerMode), not
                // the previous mode, so clearing FenceMode while in Pan still switches the mode.
                return this.ViewerMode == global::ScanStore.View.ViewerMode.Pan;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.ViewerMode = value ? global::ScanStore.View.ViewerMode.Pan : default(ViewerMode);
            }
        }

        public bool FenceMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.ViewerMode == global::ScanStore.View.ViewerMode.Fence;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.ViewerMode = value ? global::ScanStore.View.ViewerMode.Fence : default(ViewerMode);
            }
        }

        public bool MoveCenterMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.ViewerMode == global::ScanStore.View.ViewerMode.MoveCenter;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.ViewerMode = value ? global::ScanStore.View.ViewerMode.MoveCenter : default(ViewerMode);
            }
        }

        public ViewerMode ViewerMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return viewerMode;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (this.viewerMode == value)
                {
                    return;
                }

                viewerMode = value;
                // All four names are raised so that the enum binding and the three flag bindings
                // stay in step.
                OnPropertyChanged("ViewerMode");
                OnPropertyChanged("MoveCenterMode");
                OnPropertyChanged("FenceMode");
                OnPropertyChanged("PanMode");
            }
        }

        public bool IsMonochrome
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Kept in Conf rather than per view model, and saved on every change.
                return Conf.MonochromePreview;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (Conf.MonochromePreview == value)
                {
                    return;
                }

                Conf.MonochromePreview = value;
                Conf.Save();

                OnPropertyChanged("IsMonochrome");
            }
        }

        public Direction ViewDirection
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return viewDirection;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (this.viewDirection == value)
                {
                    return;
                }

                viewDirection = value;
                OnPropertyChanged("ViewDirection");
            }
        }

        #endregion Methods

        #region XYZ

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void OnViewClick(Point info)
        {
            if (!this.OnCanViewClick())
                return;

            if (this.ViewerMode != global::ScanStore.View.ViewerMode.Pan)
                return;

            if (Preview == null)
                return;

            // Maps a pixel in the 2D preview to angles. Pixel Y grows downward, so it is
            // subtracted from Top. E.g. Left 1.0, DeltaAz 0.01, X 50 gives az 1.5; Top 0.5,
            // DeltaEl 0.01, Y 20 gives el 0.3.
            double az = Preview.Window.Left + info.X * Preview.Window.DeltaAz;
            double el = Preview.Window.Top - info.Y * Preview.Window.DeltaEl;

            // Recenters on the clicked point and keeps the current preview zoom; this only happens
            // in Pan mode.
            UpdatePreview2D(new Direction(az, el), Preview.Zoom);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool OnCanViewClick()
        {
            return Preview != null && Preview.Window != null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnMouseWheel(Point info)
        {
            if (!this.OnCanMouseWheel())
                return;

            if (Preview == null)
                return;

            double az = Preview.Window.Left + info.X * Preview.Window.DeltaAz;
            double el = Preview.Window.Top - info.Y * Preview.Window.DeltaEl;
            // An elevation beyond ±π/2 has passed over the pole, so the azimuth is turned by π,
            // e.g. az 2.0 with el 1.8 becomes about -1.14; the elevation itself is left as it is.
            if (Math.Abs(el) > Math.PI / 2)
            {
                az -= Math.PI;
            }

            // The wheel recenters on the pointer and reuses Zoom2D; it does not change the zoom
            // itself.
            UpdatePreview2D(new Direction(az, el), Zoom2D);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool OnCanMouseWheel()
        {
            return Preview != null && Preview.Window != null;
        }

        public bool Preview3D
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Conf.Preview3D;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (Conf.Preview3D == value)
                {
                    return;
                }

                // The setting is saved right away; RefreshPreview then fetches the preview for the
                // chosen mode only if it is missing.
                Conf.Preview3D = value;
                Conf.Save();

                RefreshPreview();
                OnPropertyChanged("Preview3D");
            }
        }

        private double zoom2D = 1.0;

        public double Zoom2D
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return zoom2D;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Changes under 0.1 are ignored. So halving 0.125 to 0.0625 is dropped, and
                // repeated zoom-out leaves Zoom2D at 0.125.
                if (Math.Abs(zoom2D - value) < 0.1)
                {
                    return;
                }

                zoom2D = value;
                OnPropertyChanged("Zoom2D");
            }
        }

        private double zoom3D = 1.0;

        public double Zoom3D
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return zoom3D;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Same 0.1 threshold as Zoom2D; OnCanZoomIn and OnCanZoomOut keep this value
                // between 0.5 and 16.
                if (Math.Abs(zoom3D - value) < 0.1)
                {
                    return;
                }

                zoom3D = value;
                OnPropertyChanged("Zoom3D");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnZoomAll()
        {
            if (!this.OnCanZoomAll())
                return;

            // In 3D only the zoom is reset; in 2D the zoom is reset and the whole default view is
            // fetched again.
            if (Preview3D)
            {
            Zoom3D = 1.0;
            }
            else
            {

            Zoom2D = 1.0;
            UpdatePreview2D(null, 0);
        }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool OnCanZoomAll()
        {
            // Each mode needs its own preview to be loaded before Zoom All is offered.
            if (!Preview3D && Preview == null)
                return false;

            if (Preview3D && BubblePreview == null)
                return false;

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnZoomIn()
        {
            if (!this.OnCanZoomIn())
                return;

            if (!Preview3D)
            {
                // The setter runs first, so the doubled value is what the fetch around the current
                // window center receives.
                Zoom2D *= 2;
                UpdatePreview2D(Preview.Window.Center, Zoom2D);
            }
            else
            Zoom3D *= 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool OnCanZoomIn()
        {
            if (Result == null)
                return false;

            if (!Preview3D && (Preview == null || Preview.Window == null))
                return false;

            if (Preview3D)
            {
                // Starting from 1, four doublings (2, 4, 8, 16) reach the cap, and then zoom-in is
                // disabled.
                if (BubblePreview == null || Zoom3D >= 16)
                    return false;
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnZoomOut()
        {
            if (!this.OnCanZoomOut())
                return;

            if (!Preview3D)
            {
                Zoom2D /= 2;
                UpdatePreview2D(Preview.Window.Center, Zoom2D);
            }
            else
            Zoom3D /= 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool OnCanZoomOut()
        {
            if (Result == null)
                return false;

            if (!Preview3D && (Preview == null || Preview.Window == null))
                return false;

            if (Preview3D)
            {
                // Starting from 1, one halving reaches the 0.5 floor.
                if (BubblePreview == null || Zoom3D <= 0.5)
                    return false;
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshPreview()
        {
            // Fetches only when the preview for the current mode has not been loaded; an existing
            // preview is kept as it is.
            if (Preview3D)
            {
                if (BubblePreview == null)
                    UpdatePreview3D(null);
        }
            else
            {
                if (Preview == null)
            UpdatePreview2D(null, 0);
        }
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RangeScanViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only BubblePreview changes are handled; a null preview leaves Data and Center
            // untouched.
            if (e.PropertyName == "BubblePreview")
            {
                if (BubblePreview == null)
                    return;

                ViewDirection = null;
                // The action reads the bubble preview when it runs on the dispatcher, not when it
                // is queued.
                var dispPreview = new System.Action(() =>
                {
                    Data = CreateBubblePreview();
                    Center = bubblePreview != null ? bubblePreview.Window.Center : new Direction(0, 0);
        });

                // Queued on the current thread's dispatcher at Background priority, so the canvas
                // is built after pending higher-priority work.
                Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, dispPreview);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private byte[] CreateBubblePreview()
        {
            // The canvas is round(2π·Width/DeltaAz) wide, e.g. Width 400 with DeltaAz π gives 800.
            // If Width is not positive, a fixed 2580 is used, and likewise 1030 for the height.
            var canvasWidth = BubblePreview.Width > 0 ? (int)Math.Round(2 * Math.PI * BubblePreview.Width / BubblePreview.Window.DeltaAz) : 2580;
            var canvasHeight = BubblePreview.Height > 0 ? (int)Math.Round(Math.PI * BubblePreview.Height / BubblePreview.Window.DeltaEl) : 1030;

            // The margin is the share of 10° in 180° of the canvas height, e.g. 1030 gives
            // round(57.2) = 57; the same value is passed for both margin arguments.
            var marginLeft = (int)Math.Round(canvasHeight * ((10 * Math.PI / 180.0) / (Math.PI)));
            // Centers the image horizontally with integer division, e.g. (2580 - 400) / 2 = 1090.
            int x = (canvasWidth - BubblePreview.Width) / 2;
            var yCenter = BubblePreview.Window.Center.El / BubblePreview.Window.DeltaEl + 0.5;
            // yCenter is El/DeltaEl + 0.5, so El 0 gives 0.5, and y becomes half the canvas height
            // minus half the image height, which centers the image vertically.
            int y = (int)Math.Round(canvasHeight * 0.5 - BubblePreview.Height * yCenter);

            return ImageUtils.MergeImageInCanvas(BubblePreview.Data, x, y, canvasWidth, canvasHeight, true, marginLeft, marginLeft);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdatePreview2D(Direction center, double zoom2D)
        {
            try
            {
            var res = Result as RangeScanResult;
                // Always requests a fixed 768×576 image, whatever the on-screen size.
                var request = new PreviewRequest(res, center, 768, 576) { Zoom = zoom2D };
            var preview = ScanStore.GetPreview(request);
                // Notifies only when the store returns a different instance.
                if (preview != this._preview)
            {
                        _preview = preview;
                    OnPropertyChanged("Preview");
            }
            }
            catch (Exception ex)
            {
                // On failure the field is replaced with an empty Preview (no window, no image), so
                // bindings drop the old image and Preview is not fetched again on every read.
                this._preview = new Preview();
                OnPropertyChanged("Preview");
                // The message box appears after the empty preview has been published.
                MessageBox.Show(ex.Message, "Error");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdatePreview3D(Direction center)
        {
            if (RangeScanResult == null)
                return;

            // Both sizes scale the result window's angular spans by the same constant, with 20
            // extra on the width; no zoom is set on this request.
            var width = (int)Math.Round(407.4366543152521 * RangeScanResult.Window.DeltaAz) + 20;
            var height = (int)Math.Round(407.4366543152521 * RangeScanResult.Window.DeltaEl);
            var request = new PreviewRequest(RangeScanResult, center, width, height);
            // Assigning here raises BubblePreview, which starts the handler that builds Data and
            // Center.
            BubblePreview = ScanStore.GetPreview(request);
        }
    }
}
