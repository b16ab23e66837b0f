namespace ScanStore.View
{
    using System.Runtime.CompilerServices;

    using Alrinor.Scanning.Data;

    /// <summary>
    /// View model for result from a imaging scanning.
    /// </summary>
    public class ImagingViewModel : BaseImagingViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagingViewModel"/> class.
        /// </summary>
        /// <param name="result"> the result of a imaging scan activity. </param>
        /// <param name="scanStore"> the scan store with load of image results or preview of image results. </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImagingViewModel(ImageScanResult result, IScanStore scanStore)
            : base(result, scanStore)
        {
        }

        /// <summary>
        /// Gets how many pictures are in the result.
        /// </summary>
        /// <value> Number of pictures in result. </value>
        public override int NumOfPictures
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This counts array slots, so null entries, which ExposureTime allows for, are
                // included.
                return this.ImageScanResult.Pictures.Length;
            }
        }

        /// <summary>
        /// Gets the resolution of the result.
        /// </summary>
        public override string Resolution
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Width and height come from the activity settings, not from each picture; for
                // example, 1920 and 1080 give "1920 x 1080".
                return string.Format("{0} x {1}", this.ImageScanActivity.PictureWidth, this.ImageScanActivity.PictureHeight);
            }
        }

        /// <summary>
        /// Gets a value for the center direction angle of selected picture.
        /// </summary>
        /// <value> Center direction angle. </value>
        public override string CenterDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // SelectedPicture is used as an array index, so it must be in the range 0 to
                // NumOfPictures - 1 or this throws.
                Picture picture = this.ImageScanResult.Pictures[this.SelectedPicture];
                var centerDirectionAngle = string.Format("{0}", picture.Center.ToString());
                return string.Format("{0}", centerDirectionAngle);
            }
        }

        /// <summary>
        /// Gets the mode of white balance, which is HW en SW.
        /// </summary>
        /// <value> The mode of white balance. </value>
        public override string WhiteBalance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ImageScanActivity.WhiteBalance.ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the camera type is external.
        /// </summary>
        /// <value> A value indicating whether the camera type is external. </value>
        public override bool IsExternalCamera
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets exposure time for the selected picture.
        /// </summary>
        /// <value> A exposure time in milliseconds. </value>
        public override string ExposureTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Picture picture = this.ImageScanResult.Pictures[this.SelectedPicture];

                string exposureTimeValue;
                if (this.ImageScanActivity.AutoExposure)
                {
                    picture = this.ImageScanResult.Pictures[this.SelectedPicture];
                    if (picture != null && picture.ExposureTime != 0)
                    {
                        // The picture value is divided by 1000 for display, so 12500 shows as
                        // "Auto / 12.5 ms". A zero value shows only "Auto".
                        exposureTimeValue = string.Format("Auto / {0} ms", picture.ExposureTime / 1000d);
                    }
                    else
                    {
                        exposureTimeValue = string.Format("Auto");
                    }
                }
                else
                {
                    // With manual exposure, the activity's fixed time applies to every picture, so
                    // the selected picture only affects the HDR suffix.
                    exposureTimeValue = string.Format("{0} ms", this.ImageScanActivity.ExposureTime.TotalMilliseconds);
                }

                // The HDR suffix is added in both modes, giving for example "Auto / 12.5 ms / HDR"
                // or "20 ms / HDR".
                if (picture != null && picture.IsHdr)
                {
                    return exposureTimeValue + " / HDR";
                }

                return exposureTimeValue;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the IS was on or off during scanning.
        /// </summary>
        /// <value>Compensator state, on or off. </value>
        public override bool CompensatorState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ImageScanResult.CompensatorState;
            }
        }

        /// <summary>
        /// Gets the preview image for image result.
        /// </summary>
        /// <returns> The preview image. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Preview GetImagePreview()
        {
            // ImageScanResult uses 'as', so a result of another type gives no preview instead of
            // an exception.
            if (this.ImageScanResult == null)
            {
                return null;
            }

            Picture picture = this.ImageScanResult.Pictures[this.SelectedPicture];
            // The preview is requested by the picture's own Index, not by its array position.
            PreviewRequest previewRequest = new PreviewRequest(this.ImageScanResult, picture.Index, 480, 480);

            // Update all exposure time, when change image in Imaging.
            this.OnPropertyChanged("ExposureTime");

            // Update the Center Direction
            this.OnPropertyChanged("CenterDirection");

            // Both notifications are raised before the preview is fetched, so the labels follow
            // the newly selected picture.
            return this.ScanStore.GetPreview(previewRequest);
        }

        /// <summary>
        /// Gets the image result.
        /// </summary>
        /// <value> Image result from the imaging scan. </value>
        private ImageScanResult ImageScanResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This yields null when the result is not an ImageScanResult.
                return this.Result as ImageScanResult;
            }
        }

        /// <summary>
        /// Gets the image scan activity for getting the data.
        /// </summary>
        /// <value> Image scan activity for imaging. </value>
        private ImageScan ImageScanActivity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This direct cast throws if the activity is not an ImageScan.
                return (ImageScan)this.Activity;
            }
        }
    }
}
