/*
 * Wraps the results of one folder and builds one child view model per result, choosing the view
 * model class by the result's runtime type; any result that matches none of the checks gets a
 * generic ResultViewModel.
 */
using System.Collections.Generic;
using Alrinor.Scanning.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ScanStore.View
{
    public class FolderViewModel : BaseViewModel
    {
        internal Result[] Results { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// The constructor always replaces this initial value with its folderName argument.
        /// </summary>
        public string FolderName { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; } = "Unknown";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FolderViewModel(string folderName, Result[] results, IScanStore scanStore):base(scanStore)
        {
            FolderName = folderName;
            Results = results;
            // ToArray runs the lazy iterator once here, so Results must already be set and the
            // children are built exactly once; a null results array throws during construction.
            _items = CreateItems().ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<BaseViewModel> CreateItems()
        {
            foreach (var result in Results)
            {
                // The checks run in this order, and the first matching type wins.
                if (result is TargetScanResult)
                {
                    yield return new TargetScanViewModel((TargetScanResult)result, ScanStore);
                }
                else if (result is RangeScanResult)
                {
                    yield return new RangeScanViewModel((RangeScanResult)result, ScanStore);
                }
                else if (result is ImageScanResult)
                {
                    yield return new ImagingViewModel((ImageScanResult)result, ScanStore);
                }
                else if (result is ImageScanExtCamResult)
                {
                    yield return new ImagingExtCamViewModel((ImageScanExtCamResult)result, ScanStore);
                }
                else
                {
                    yield return new ResultViewModel(result, ScanStore);
                }
            }
        }
    }
}
