using System;
using System.Linq;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Stores a small intensity preview of a setup's first range scan as the setup's thumbnail.
    /// The caller commits afterwards.
    /// </summary>
    public static class SetupThumbnail
    {
        private const int Width = 160;
        private const int Height = 80;

        public static void CreateSetupThumbnail(IScanStoreImpl scanStoreImpl, Setup setup)
        {
            // A setup without a scanned range scan keeps the thumbnail it has.
            var rangeScanResult = scanStoreImpl.LoadResults(setup.ProjectId, setup.Id)
                .OfType<RangeScanResult>()
                .Where(r => r.NumScannedLines > 0)
                .OrderBy(r => r.Begin)
                .FirstOrDefault();
            if (rangeScanResult == null)
            {
                return;
            }

            var request = new PreviewRequest(rangeScanResult, null, Width, Height);
            var preview = ScanPreview.CreateRangeScanPreview(scanStoreImpl, request, setup, rangeScanResult);

            var thumbnail = new Thumbnail
            {
                Id = Guid.NewGuid(),
                ProjectId = setup.ProjectId,
                BlobData = new BlobSliceData
                {
                    BlobSliceId = Guid.NewGuid(),
                    BinaryType = BinaryType.ImageFileBitmap,
                    Length = preview.Data.Length
                }
            };
            // The store names the file (InsertThumbnailBlob fills BlobData.Path); then it is written.
            scanStoreImpl.InsertOrUpdate(thumbnail);
            scanStoreImpl.InsertThumbnailBlob(thumbnail);
            using (var stream = scanStoreImpl.GetBlobSliceStream(setup.ProjectId, thumbnail.BlobData.BlobSliceId, false))
            {
                stream.SetLength(0);
                stream.Write(preview.Data, 0, preview.Data.Length);
            }

            setup.ThumbnailId = thumbnail.Id;
            scanStoreImpl.InsertOrUpdate(setup);
        }
    }
}
