/*
 * Wraps one Result and exposes its name. The first time Activity is read, it fetches the activity
 * from the scan store and caches it. Preview is built lazily through the virtual UpdatePreview,
 * which does nothing here, so subclasses must fill _preview.
 */
using Alrinor.Scanning.Data;

namespace ScanStore.View
{
    public class ResultViewModel : BaseViewModel
    {
        private Activity _activity;
        protected Preview _preview; 
        public Result Result { get; private set; }

        #region CtorAndInit

        public ResultViewModel(Result result, IScanStore scanStore)
            : base(scanStore)
        {
            Result = result;
            if (this is ImagingViewModel)
                System.Console.WriteLine("New {0} {1}", ((ImagingViewModel)this).Name, IsSelected);
        }

        #endregion

        public string Name
        {
            get { return Result.Name; }
        }

        public Activity Activity
        {
            get
            {
                // Only a non-null activity is cached. A null result is fetched again on the next
                // access.
                return _activity ?? (_activity = this.ScanStore.GetActivity(Result.ProjectId, Result.ActivityId));
            }
        }

        public Preview Preview
        {
            get
            {
                // If UpdatePreview leaves _preview null, every get calls it again and returns
                // null.
                if (_preview == null) UpdatePreview();
                return _preview;
            }
        }

        protected virtual void UpdatePreview()
        {
            
        }
    }
}
