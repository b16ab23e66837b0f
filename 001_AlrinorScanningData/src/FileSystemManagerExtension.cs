/*
 * Adds metadata save and load to IFileSystemManager by delegating to P20ProjectFormat. Both
 * methods lock on the manager instance, so two threads sharing one manager never run these calls
 * at the same time.
 */
using System.Diagnostics;
using Alrinor.Scanning.Mathematics;
using Alrinor.Scanning.Data.ProxyModel;

namespace Alrinor.Scanning.Data
{
    internal static class FileSystemManagerExtension
    {
        private static TraceSource tracer = new TraceSource("SCANSTORE");

        public static void SaveMetadata(this IFileSystemManager fileSystemManager, string dataRoot, ProjectMetaData projectMetaData)
        {
            // The manager is used only as the lock object and is not passed on; any other code
            // locking on the same instance is excluded as well.
            lock (fileSystemManager)
            {
                tracer.TraceEvent(TraceEventType.Information, 0, "FileSystemManager: SaveMetadata...");

                // The third argument is always passed as null.
                P20ProjectFormat.SaveMetadata(dataRoot, projectMetaData, null);
            }

        }

        public static ProjectMetaData LoadMetaData(this IFileSystemManager fileSystemManager, StorageLocation location, string dataRoot, string projectName)
        {
            lock (fileSystemManager)
            {
                tracer.TraceEvent(TraceEventType.Information, 0, "FileSystemManager: LoadMetaData...");

                return P20ProjectFormat.LoadMetaData(location, dataRoot, projectName);
            }
        }
    }
}
