/*
 * Shared imaging result view model: subclasses describe the pictures through the abstract
 * properties and build a preview. This class keeps the selected picture index, wraps it around at
 * either end, and pushes property changes and a fresh preview whenever the index moves. The next
 * and previous commands step the index by one and do nothing with fewer than two pictures.
 */
using System.Windows;

using Alrinor.Scanning.Data;

namespace ScanStore.View
{
    public abstract class BaseImagingViewModel : ResultViewModel
    {
        private int _SelectedPicture;

        public abstract int NumOfPictures { get; }
        public abstract string Resolution { get; }
        public abstract string ExposureTime { get; }
        public abstract bool CompensatorState { get; }
        public abstract string CenterDirection { get; }
        public abstract string WhiteBalance { get; }
        public abstract bool IsExternalCamera { get; }
        protected abstract Preview GetImagePreview();

        protected BaseImagingViewModel(Result result, IScanStore scanStore) : base(result, scanStore)
        {
        }


        public int SelectedPicture
        {
            get { return _SelectedPicture; }
            set
            {
                // The wrap is applied after the equality test; with 3 pictures, setting -1 stores
                // 2 and setting 3 stores 0.
                if (_SelectedPicture != value)
                {
                    _SelectedPicture = value;
                    if (_SelectedPicture < 0)
                    {
                        _SelectedPicture = NumOfPictures - 1;
                    }
                    if (_SelectedPicture >= NumOfPictures)
                    {
                        _SelectedPicture = 0;
                    }
                    OnPropertyChanged("SelectedPicture");
                    OnPropertyChanged("ResultName");
                    UpdatePreview();
                }
            }
        }

        protected override void UpdatePreview()
        {
            try
            {
                var preview=GetImagePreview();
                // Change notification is raised only when the subclass returns a different object
                // from the current preview.
                if (!ReferenceEquals(preview,_preview))
                {
                    _preview = preview;
                    OnPropertyChanged("Preview");
                }
            }
            catch (System.Exception err)
            {
                // On any failure the preview is replaced with an empty one so the view does not
                // keep showing the earlier picture, and the message is shown to the user.
                _preview = new Preview();
                OnPropertyChanged("Preview");
                MessageBox.Show(err.Message, "Error");
            }
        }

        public void OnNextPicture()
        {
            if(!OnCanNextPicture())
                return;
            SelectedPicture += 1;
        }

        public bool OnCanNextPicture()
        {
            return NumOfPictures > 1;
        }

        public void OnPreviousPicture()
        {
            if (!OnCanPreviousPicture())
                return;
            SelectedPicture -= 1;
        }

        public bool OnCanPreviousPicture()
        {
            return NumOfPictures > 1;
        }
    }
}
