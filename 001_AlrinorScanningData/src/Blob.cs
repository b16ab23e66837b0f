/*
 * Abstract base for a binary blob tied to one scan result, holding its result id, binary type and
 * project path. Subclasses supply writing, commit and rollback, and fill the slice list. Disposal,
 * explicit or by finalizer, closes and then disposes each slice. A static helper builds a result's
 * relative folder path from its setup and result kind.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Alrinor.Scanning;

namespace Alrinor.Scanning.Data
{
    public abstract class Blob : IBlob
    {
        public List<IBlobSlice> BlobSlices { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public BinaryType Type { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public Guid ResultId { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public string ProjectPath { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Blob(Guid resultId, BinaryType type, string projectPath)
        {
            // The slice list starts empty and is never replaced, since its setter is private.
            BlobSlices = new List<IBlobSlice>();
            ResultId = resultId;
            Type = type;
            ProjectPath = projectPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CloseBlobSlices()
        {
            // Each slice is closed before it is disposed. An exception from one slice leaves the
            // loop, so later slices are not reached.
            foreach (var blobSlice in BlobSlices)
            {
                blobSlice.Close();
                blobSlice.Dispose();
            }
        }

        public abstract void WriteBinaryData(BinaryData binaryData);

        public abstract void Commit();

        public abstract void Rollback();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is ignored, so the finalizer path also closes the slices.
            CloseBlobSlices();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~Blob()
        {
            // Exceptions are swallowed so that a failure while closing slices cannot escape the
            // finalizer.
            try
            {
                Dispose(false);
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetResultRelativePath(Setup setup, Result result, BinaryType type)
        {
            string folderName;
            // Target results are tested first, both image result kinds map to "Image", and any
            // other result maps to "Scan".
            if(result is TargetScanResult)
            {
                folderName = "Target";
            }
            else if (result is ImageScanResult || result is ImageScanExtCamResult)
            {
                folderName = "Image";
            }
            else
            {
                folderName = "Scan";
            }

            switch (type)
            {
                // RGB images add the result id to the path. For station "S1", setup "A" and image
                // result "R", this gives "S1_A" + separator + "Image_R_" followed by the id. Other
                // types give the same path without "_" and the id.
                case (BinaryType.IMAGE_RGB):
                    return string.Format(@"{0}_{1}{5}{2}_{3}_{4}", setup.StationPoint.Name, setup.Name, folderName, result.Name, result.Id, System.IO.Path.DirectorySeparatorChar);                
                default:
                    return string.Format(@"{0}_{1}{4}{2}_{3}", setup.StationPoint.Name, setup.Name, folderName, result.Name, System.IO.Path.DirectorySeparatorChar);
            }
        }
    }
}
