/*
 * Imaging view model for external-camera scans: it reads picture count, size, centre and
 * compensator state from the ImageScanExtCamResult and exposure from the ImageScanExtCam activity.
 * It asks the scan store for a 640 by 480 preview of the selected picture.
 */
using Alrinor.Scanning.Data;

namespace ScanStore.View
{
    public class ImagingExtCamViewModel : BaseImagingViewModel
    {
        public ImagingExtCamViewModel(ImageScanExtCamResult result, IScanStore scanStore)
            :
            base(result, scanStore)
        {
        }

        public override int NumOfPictures
        {
            get { return ImageScanExtCamResult.Pictures.Length; }
        }
        public override string Resolution
        {
            get { return string.Format("{0} x {1}", ImageScanExtCamResult.Pictures[SelectedPicture].Width, ImageScanExtCamResult.Pictures[SelectedPicture].Height); }
        }
        public override string WhiteBalance { get { return string.Empty; } }
        public override string ExposureTime
        {
            // Integration times within 0.001 ms of zero are shown as Auto, otherwise as the
            // millisecond value, such as 12.5 ms.
            get { return System.Math.Abs(ImageScanExtCamActivity.IntegrationTime.TotalMilliseconds) < 0.001 ? "Auto" : string.Format("{0} ms", ImageScanExtCamActivity.IntegrationTime.TotalMilliseconds); }
        }
        public override bool CompensatorState
        {
            get { return ImageScanExtCamResult.CompensatorState; }
        }
        public override string CenterDirection
        {
            get
            {
                // The result is read through an as cast, so a result of another type gives null
                // and the placeholder.
                if (null == ImageScanExtCamResult)
                    return "----";
                var photo = ImageScanExtCamResult.Pictures[SelectedPicture];
                return string.Format("{0}", photo.Center.ToString());
            }
        }

        protected override Preview GetImagePreview()
        {
            if (null == ImageScanExtCamResult)
                return null;
            var photo = ImageScanExtCamResult.Pictures[SelectedPicture];
            var previewRequest = new PreviewRequest(ImageScanExtCamResult, photo.Index,640,480);

            // Exposure and centre text depend on the selection, so they are refreshed each time a
            // preview is built for a newly selected picture.
            OnPropertyChanged("ExposureTime");
            OnPropertyChanged("CenterDirection");
            return ScanStore.GetPreview(previewRequest);
        }

        private ImageScanExtCamResult ImageScanExtCamResult
        {
            get { return (Result as ImageScanExtCamResult); }
        }
        private ImageScanExtCam ImageScanExtCamActivity
        {
            get { return ((ImageScanExtCam) Activity); }
        }


        public override bool IsExternalCamera { get { return true; } }
    }
}
