using System;
using System.Diagnostics.Contracts;
using Alrinor.Scanning.Data;
using Alrinor.Scanning;
using Alrinor.Scanning.Mathematics;

namespace Alrinor.Scanning.Data
{
	/// <summary>
	/// A P20 image blob slice (a blob consists of a set of blob slices).
	/// Blob slices are saved consecutively in a scan and are committed together.
	/// </summary>
	public class P20ImageBlobSlice : FileBlobSlice, IImageBlobSlice
	{
		public System.Guid ResultId { get; private set; }

		public int DataIndex { get; private set; }

		public int Session { get; private set; }

        /// <summary>
        /// dataIndex is the line number and session the scan session of the image, kept to find the
        /// slice later.
        /// </summary>
        public P20ImageBlobSlice(string projectPath, string resultPathSubPath, string fileName, int dataIndex, int session, System.Guid resultId)
        {
            Session = session;
            DataIndex = dataIndex;
            ResultId = resultId;

            // False refuses to replace a file that already exists.
            var allowRecreate = false;

            CreateBlobSliceFile(projectPath, resultPathSubPath, fileName, allowRecreate);
        }
	}
}
