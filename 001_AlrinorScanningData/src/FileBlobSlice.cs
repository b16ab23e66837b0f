using System;
using System.IO;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// A binary data file of a project, stored at Root/ProjectRelativeBlobPath/FileName. It is
    /// written through one exclusive write stream.
    /// </summary>
    public class FileBlobSlice
    {
        private FileStream m_stream;

        private string m_fileName = null;
        private string m_blobPath = null;
        private string m_root = null;
        private Guid m_blobSliceId;
        private Stream m_binStream;
        
        private BinaryWriter m_blobBinWriter = null;

        /// <summary>
        /// The full path to the blobfile, including files name
        /// </summary>
        public string AbsoluteFilePath
        {
            get
            {
                return Path.Combine(Root, ProjectRelativeBlobPath, FileName);
            }
        }

        /// <summary>
        /// The relative path to the blobfile, including files name
        /// </summary>
        public string RelativeFilePath
        {
            get
            {
                return Path.Combine(ProjectRelativeBlobPath, FileName);
            }
        }

        /// <summary>
        /// The files name
        /// </summary>
        public string FileName
        {
            get { return m_fileName; }
            private set { m_fileName = value; }
        }

        /// <summary>
        /// The relative path to the project directory
        /// </summary>
        public string ProjectRelativeBlobPath
        {
            get { return m_blobPath;}
            private set { m_blobPath = value;}
        }

        /// <summary>
        /// The root directory that blobs are saved in.
        /// </summary>
        public string Root
        {
            get { return m_root; }
            private set { m_root = value; }
        }

        /// <summary>
        /// The id of the blobslicefile, this id is cretead on object creation.
        /// </summary>
        public Guid Id
        {
            get { return m_blobSliceId; }
            private set { m_blobSliceId = value; }
        }

        /// <summary>
        /// The stream that this instance of FileBlobSlice is representing.
        /// Writing and reading to this stream is not possible since it is
        /// the same stream as of its writer/reader.
        /// </summary>
        public Stream Stream
        {
            get { return m_binStream; }
            private set { m_binStream = value; }
        }

        /// <summary>
        /// Binarywriter for the current blobSliceFile
        /// </summary>
        protected BinaryWriter BlobBinWriter
        {
            get { return m_blobBinWriter; }
            private set { m_blobBinWriter = value; }
        }

        /// <summary>
        /// Each new instance gets its own Guid, independent of the file name.
        /// </summary>
        protected FileBlobSlice()
        {
            Id = Guid.NewGuid();
        }

        protected void CreateBlobSliceFile(string root, string blobPath, string fileName, bool allowRecreate)
        {
            Root = root;
            ProjectRelativeBlobPath = blobPath;
            FileName = fileName;

            string directory = Path.Combine(Root, blobPath);

            // An existing file is deleted only when recreating is allowed. Otherwise the call
            // throws before any directory or stream is touched.
            if (File.Exists(AbsoluteFilePath))
            {
                if (!allowRecreate)
                {
                    throw new OverwriteBlobException(Path.Combine(blobPath, fileName), "Recreating the blob file is not allowed");
                }
                File.Delete(AbsoluteFilePath);
            }
            
            // Creates any missing folders. It does nothing when the folder already exists.
            Directory.CreateDirectory(directory);
            
            // FileShare.None keeps other readers and writers out until the slice is closed.
            m_stream = File.Open(AbsoluteFilePath, FileMode.Create, System.IO.FileAccess.Write, FileShare.None);
            Stream = m_stream;
            BlobBinWriter = new BinaryWriter(m_stream);
        }

        /// <summary>
        /// Deletes the files representing the current blobslice
        /// </summary>
        public void Delete()
        {
            // The stream is closed first, since deleting a file that is still open for writing
            // would fail.
            Close();
            // Before CreateBlobSliceFile has run there is no path, so nothing is deleted.
            if (ProjectRelativeBlobPath != null && FileName != null)
            {
                File.Delete(AbsoluteFilePath);
            }
        }


        /// <summary>
        /// Closes all the files related to this blobslice.
        /// </summary>
        public virtual void Close()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose filestreams and binarywriters related to current blob instance.
        /// Should be called if all read/write operations are done or
        /// and application quits or a file should be deleted.
        /// Will be called by GC automatically, so manual call is not mandatory.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dispose(true);
            }
            catch
            {
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both fields are cleared before closing, so calling this again does nothing. The writer is
        /// closed even when the flush fails; flush and close errors reach the caller of Close or
        /// Delete, while Dispose and the finalizer swallow them. Closing the writer also closes its
        /// stream.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Stream stream = Stream;
            BinaryWriter writer = BlobBinWriter;
            Stream = null;
            BlobBinWriter = null;
            if (writer != null)
            {
                try
                {
                    writer.Flush();
                }
                finally
                {
                    writer.Close();
                    GC.SuppressFinalize(stream);
                }
            }
        }

        ~FileBlobSlice()
        {
            try
            {
                Dispose(false);
            }
            catch
            {
            }
        }
    }
}
