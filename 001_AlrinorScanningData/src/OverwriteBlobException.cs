/*
 * Exception that carries the path of the blob file involved. Its constructors mirror Exception's
 * three forms: no message, a message, or a message with an inner exception, each also taking the
 * path.
 */
using System;

namespace Alrinor.Scanning.Data
{
    public class OverwriteBlobException : Exception
    {
        public string FilePath { get; private set; }

        public OverwriteBlobException(string filePath)
        {
            FilePath = filePath;
        }

        public OverwriteBlobException(string filePath, string message)
            : base(message)
        {
            FilePath = filePath;
        }

        public OverwriteBlobException(string filePath, string message, Exception inner)
            : base(message, inner)
        {
            FilePath = filePath;
        }
    }
}
