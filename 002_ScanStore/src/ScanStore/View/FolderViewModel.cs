using System.Collections.Generic;
using Alrinor.Scanning.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ScanStore.View
{
    /// <summary>
    /// Wraps one folder's results and turns each into the view model for its result type.
    /// </summary>
    public class FolderViewModel : BaseViewModel
    {
        internal Result[] Results { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public string FolderName { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; } = "Unknown";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FolderViewModel(string folderName, Result[] results, IScanStore scanStore):base(scanStore)
        {
            FolderName = folderName;
            Results = results;
            // ToArray runs the iterator once here, so items reflect Results as passed to the
            // constructor; later changes to Results are not picked up.
            _items = CreateItems().ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<BaseViewModel> CreateItems()
        {
            // Type checks run in this order and the first match wins, so a result deriving from
            // two listed types gets the earlier view model.
            foreach (var result in Results)
            {
                if (result is TargetScanResult)
                {
                    var targetresult = new TargetScanViewModel((TargetScanResult)result, ScanStore);
                    yield return targetresult;
                }
                else if (result is RangeScanResult)
                {
                    var rangeResult = new RangeScanViewModel((RangeScanResult)result, ScanStore);
                    yield return rangeResult;
                }
                else if (result is ImageScanResult)
                {
                    var imageResult = new ImagingViewModel((ImageScanResult)result, ScanStore);
                    yield return imageResult;
                }
                else if (result is ImageScanExtCamResult)
                {
                    var imageResult = new ImagingExtCamViewModel((ImageScanExtCamResult)result, ScanStore);
                    yield return imageResult;
                }
                else
                {
                    // Any result type not listed falls back to the generic view model, so every
                    // result yields exactly one item.
                    var resultViewModel = new ResultViewModel(result, ScanStore);
                    yield return resultViewModel;
                }
            }
        }
    }
}
