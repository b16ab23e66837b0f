/*
 * Maps project, station and setup names to folders under a data root, and uses those folders to
 * size, list, delete, clone and back up projects and to load and save each project's metadata
 * file. Names pass through Sanitize before they become path parts, and the other methods build
 * their paths through GetProjectPath and GetSetupPath, so the same name always maps to the same
 * folder. Saving writes a ".new" file first, then keeps the previous file as ".old" before the new
 * one takes its place. Loading metadata falls back to that ".old" file when the main file reports
 * corrupt data. All methods log to one shared trace source.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Alrinor.Scanning;

namespace Alrinor.Scanning.Data
{
  public static class P20ProjectFormat
  {
    /// <summary>
    /// Name of the metadata file inside each project folder; SaveMetadata and LoadMetaData add
    /// ".new" and ".old" to it for the temporary and backup copies.
    /// </summary>
    public const string ProjectFileName = "Project.prj";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IBlob CreateBlob(BinaryType type, string projectPath, Setup setup, Result result)
    {
      // Groups the binary types into three blob classes: range, image and Lwpo. Any other value,
      // including BinaryType.None, reaches the default branch and throws.
      switch (type)
      {
        case BinaryType.P20RangeMvm:
        case BinaryType.P20RangePixiMvm:
        case BinaryType.P20RangePickPoint:
        case BinaryType.P20RangePixiPickPoint:
          return new P20RangeBlob(type, projectPath, setup, result);
        case BinaryType.P20IntensityMvm:
        case BinaryType.P20ImageTiger:
        case BinaryType.P20IntensityPickPoint:
        case BinaryType.P20RGBIntensityPickPoint:
        case BinaryType.P20MonoImagePickPoint:
          return new P20ImageBlob(type, projectPath, setup, result);
        case BinaryType.P20LwpoMvm:
        case BinaryType.P20LwpoPickPoint:
        case BinaryType.P20LwpoPixiPickPoint:
          return new LwpoBlob(type, projectPath, setup, result);
        default:
          throw new NotImplementedException("Invalid binary type");
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetProjectPath(string dataRoot, string projectName)
    {
      var folder = GetProjectFolder(projectName);
      return Path.Combine(dataRoot, folder);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string Sanitize(string value)
    {
      // The set of invalid characters depends on the platform, and each occurrence of each one is
      // removed. For example, on Windows "Scan<1>" becomes "Scan1". A null value throws on the
      // first Replace.
      var invalidChars = new string(Path.GetInvalidPathChars());
      foreach (var invalidChar in invalidChars)
        value = value.Replace(invalidChar.ToString(), "");
      return value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetProjectFolder(string projectName)
    {
      // The folder is the sanitized project name, relative to no root; GetProjectPath combines it
      // with the data root.
      return Sanitize(projectName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetStationPath(string stationPointName)
    {
      var name = Sanitize(stationPointName);
      // Path.Combine with a single element returns that element, so the station path is just the
      // sanitized name.
      return Path.Combine(new string[] { name });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetSetupPath(string stationName, string setupName)
    {
      var name = Sanitize(setupName);
      // Only the setup name is sanitized, and the station name is used as given. For example,
      // station "S1" and setup "Scan<1>" give "S1_Scan1" on Windows.
      return string.Format ("{0}_{1}", stationName, name);
    }

    /// <summary>
    /// Return number of bytes occupied by the project at given path
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static long GetProjectSize(string dataRoot, string projectName)
    {
      var path = GetProjectPath(dataRoot, projectName);
      // Returns 0 when the project folder does not exist, because GetStorageSize checks for that.
      return GetStorageSize(path);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static long GetResultSize(string dataRoot, string projectName, Setup setup, Result result)
    {
      var projectPath = GetProjectPath(dataRoot, projectName);
      // Blob supplies the result's path relative to the project, with BinaryType.None as the type.
      // The size is that of the folder at the combined path, and 0 if no such folder exists.
      var resultPath = Blob.GetResultRelativePath(setup, result, BinaryType.None);
      var path = Path.Combine(projectPath, resultPath);
      return GetStorageSize(path);
    }

    /// <summary>
    /// Delete dataRoot together with all projects below it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DeleteBinaries(string dataRoot)
    {
      try
      {
        trace.TraceEvent(TraceEventType.Information, 0, "Delete {0}", dataRoot);
        // A missing root is not an error. Any failure is only logged, so the caller cannot tell
        // whether the delete worked.
        if (!Directory.Exists(dataRoot))
          return;
        Directory.Delete(dataRoot, true);
      }
      catch (Exception ex)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Could not delete {0}", dataRoot);
        trace.TraceException(ex);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool DeleteBinaries(string dataRoot, string projectName)
    {
      var path = GetProjectPath(dataRoot, projectName);
      try
      {
        trace.TraceEvent(TraceEventType.Information, 0, "Delete {0}", path);
        // Returns true both when the folder was deleted and when it never existed. It returns
        // false only when the delete threw.
        if (Directory.Exists(path))
          Directory.Delete(path, true);
        return true;
      }
      catch (Exception ex)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Could not delete {0}", path);
        trace.TraceException(ex);
        return false;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DeleteBinaries(string dataRoot, string projectName, string stationName, string setupName)
    {
      var projectPath = GetProjectPath(dataRoot, projectName);
      var setupPath = GetSetupPath(stationName, setupName);
      // The setup folder "<station>_<setup>" is removed recursively, and failures are only logged.
      var path = Path.Combine(projectPath, setupPath);
      try
      {
        trace.TraceEvent(TraceEventType.Information, 0, "Delete {0}", path);
        if (Directory.Exists(path))
          Directory.Delete(path, true);
      }
      catch (Exception ex)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Could not delete {0}", path);
        trace.TraceException(ex);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DeleteBinaries(string dataRoot, string projectName, string relativeBlobPath)
    {
      var projectPath = GetProjectPath(dataRoot, projectName);
      var path = Path.Combine(projectPath, relativeBlobPath);
      try
      {
        trace.TraceEvent(TraceEventType.Information, 0, "Delete {0}", path);
        // The relative path is expected to name a single file. If a directory exists at that path,
        // File.Exists is false and nothing is deleted.
        if (File.Exists(path))
          File.Delete(path);
      }
      catch (Exception ex)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Could not delete {0}", path);
        trace.TraceException(ex);
      }
    }

    /// <summary>
    /// Return a list of all projects stored directly below dataRoot.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IEnumerable<string> ProjectNames(string dataRoot)
    {
      // The existence check runs when enumeration starts, not when the method is called, because
      // this is an iterator.
      if (!Directory.Exists(dataRoot))
        yield break;
      foreach (var dir in Directory.GetDirectories(dataRoot))
      {
        // These are folder names, which are sanitized names and may differ from the names the
        // projects were created with.
        yield return Path.GetFileName(dir);
      }
    }

    /// <summary>
    /// return meta-data about a project
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ProjectInfo LoadProjectInfo(StorageLocation location, string dataRoot, string projectName)
    {
      var projectPath = GetProjectPath(dataRoot, projectName);
      var projectFile = Path.Combine(projectPath, ProjectFileName);
      // A missing project file returns null without logging.
      if (!File.Exists(projectFile))
        return null;

      trace.TraceEvent(TraceEventType.Verbose, 0, "Load Info for Project  {0}", projectPath);

      try
      {
        using (var stream = new FileStream(projectFile, FileMode.Open, FileAccess.Read))
        {
          // The size is passed as a delegate, so the recursive folder scan runs only if the
          // metadata code invokes it.
          return ProjectMetaData.LoadProjectInfo(stream, location, projectName, () => GetProjectSize(dataRoot, projectName));
        }
      }
      catch (System.Security.SecurityException e)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "The project file " + projectFile + " cannot be read due to security reasons."
            + " Exception Message: " + e.Message);
      }
      catch (Exception e)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "The version of the project file " + projectFile + " cannot be verified."
                  + " Exception Message: " + e.Message);
      }
      // Any read failure is logged and gives null. Unlike LoadMetaData, this method does not fall
      // back to the ".old" file.
      return null;
    }

    /// <summary>
    /// Load the meta-data for a project
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ProjectMetaData LoadMetaData(StorageLocation location, string dataRoot, string projectName)
    {
      var projectPath = GetProjectPath(dataRoot, projectName);
      var projectFile = Path.Combine(projectPath, ProjectFileName);

      if (!File.Exists(projectFile))
        return null;

      trace.TraceEvent(TraceEventType.Verbose, 0, "Loading Metadata for Project {0}", projectPath);

      // The same loader is used for the main file and for the backup file.
      Func<string, ProjectMetaData> loadData = (string file)  =>
      {
        using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read))
        {
          return new ProjectMetaData(stream, location, projectName);
        }
      };

      try
      {
        return loadData(projectFile);
      }
      catch (System.Security.SecurityException e)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "The project file {0} cannot be read due to security reasons. Exception Message: {1}", projectFile, e.Message);
      }
      catch (System.IO.InvalidDataException)
      {
        // Only InvalidDataException triggers the fallback; security or other errors on the main
        // file give null straight away.
        trace.TraceEvent(TraceEventType.Error, 0, "The project file {0} was corrupted, try to fall back to backup version.", projectFile);
        try 
        {
          // The backup is the ".old" file that SaveMetadata leaves behind. If it is missing, the
          // open fails and the general catch below logs it.
          projectFile = projectFile + ".old";
          ProjectMetaData ret = loadData(projectFile);
          trace.TraceEvent(TraceEventType.Information, 0, "The backup project file {0} was successfully read.", projectFile);
          return ret;
        }
        catch (System.Security.SecurityException e)
        {
          trace.TraceEvent(TraceEventType.Error, 0, "The backup project file {0} cannot be read due to security reasons. Exception Message: {1}", projectFile, e.Message);
        }
        catch(System.IO.InvalidDataException )
        {
          trace.TraceEvent(TraceEventType.Error, 0, "The backup project file {0} was also corrupted.", projectFile);
        }
        catch (Exception e)
        {
          trace.TraceEvent(TraceEventType.Error, 0, "The backup project file {0} cannot be read. Exception Message: {1}", projectFile, e.Message);
        }
      }
      catch (Exception e)
      {
         trace.TraceEvent(TraceEventType.Error, 0, "The version of the project file {0} cannot be verified. Exception Message: {1}", projectFile, e.Message);
      }
      return null;
    }

    /// <summary>
    /// Save the project meta-data. If the project
    /// was renamed, its folder is moved first. The
    /// previous project file is kept as backup.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SaveMetadata(string dataRoot, ProjectMetaData data, Version fileFormatVersion = null)
    {
      // The current name comes from the loaded project, while OrgProjectName gives the folder the
      // project is stored under now.
      var project = data.LoadProject();
      var projectPath = GetProjectPath(dataRoot, project.Name);
      var origPath = GetProjectPath(dataRoot, data.OrgProjectName);
      trace.TraceEvent(TraceEventType.Information, 0, "Scanstore saves the Project {0}", projectPath);

      // If project folder does not reflect current name, the folder must be renamed!
      if (origPath.ToLower() != projectPath.ToLower())
      {
        // The names are compared ignoring case, so a rename that only changes case does not move
        // the folder. A failed move, including a missing original folder, throws
        // ProjectFolderException before any file is written.
        try
        {
          Directory.Move(origPath, projectPath);
        }
        catch (Exception ex)
        {
          trace.TraceEvent(TraceEventType.Error, 0, "Can not move {0} to {1}", origPath, projectPath);
          trace.TraceException(ex);
          throw new ProjectFolderException(string.Format("Cannot move {0} to {1}", origPath, projectPath), ex);
        }
      }
     
      // Creates the folder for a project saved for the first time; it does nothing if the folder
      // already exists.
      Directory.CreateDirectory(projectPath);

      var projectFileName = P20ProjectFormat.ProjectFileName;
      var newFileName = projectFileName + ".new";
      var oldFileName = projectFileName + ".old";
      // for all details write into a temp file
      var filepath = Path.Combine(projectPath, newFileName);
      // FileMode.Create truncates a ".new" file left by an earlier failed save. If Save throws
      // here, Project.prj is still untouched.
      using (var stream = new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite))
      {
        data.Save(stream, fileFormatVersion);
      }

      var destpath = Path.Combine(projectPath, projectFileName);
      var oldpath = Path.Combine(projectPath, oldFileName);
      // remove an old prj file.
      if (File.Exists(oldpath))
      {
        // The old backup is removed so the current file can be moved onto its name. A failure is
        // only a warning.
        try { File.Delete(oldpath); }
        catch { trace.TraceEvent(TraceEventType.Warning, 0, "Can not delete {0}", oldpath); }
      }
      if (File.Exists(destpath))
      {
        try
        {
          // Directory.Move renames the file here. If this fails, Project.prj still exists, the
          // final move throws, and the new data stays in the ".new" file.
          Directory.Move(destpath, oldpath);
        }
        catch
        {
          trace.TraceEvent(TraceEventType.Warning, 0, "Can not move {0} to {1}", destpath, oldpath);
        }
      }
      // Because of this order, a complete new file exists before the current one is replaced, and
      // the previous version survives as ".old".
      Directory.Move(filepath, destpath);
      trace.TraceInformation("Project {0} has been saved", projectPath);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CloneProject(string dataRootSource, string projectNameSource, string dataRootDest, string projectNameDest, bool cleanDestination, Progress progress, Progress subProgress, CancellationToken cancellationToken)
    {
      var srcPath = GetProjectPath(dataRootSource, projectNameSource);
      var dstPath = GetProjectPath(dataRootDest, projectNameDest);

      // Returns false only when the source project folder is missing. Otherwise it returns true
      // after copying, or throws if a copy fails.
      if (!Directory.Exists(srcPath))  
        return false;

      if (Directory.Exists(dstPath))
      {
        // A failed delete only warns, and copying then goes ahead over whatever is left in the
        // destination.
        if (cleanDestination)
        {
          try
          {
            Directory.Delete(dstPath,true);
          }
          catch (Exception ex)
          {
            trace.TraceEvent(TraceEventType.Warning, 0, "Could not delete {0}", dstPath);
            trace.TraceException(ex);
          }
        }
      }

      // create a list of fileToCopy to determine the size of all files
      var filesToCopy = ListFiles(srcPath).Select(p => new FileInfo(p)).ToList();

      // Remove all files that are already existing and have the same date and size
      foreach (var file in filesToCopy.ToArray())
      {
        // A destination file is skipped when it has the same length and its last write time is not
        // older than the source's. For example, a source written at 10:00:05 and a destination at
        // 10:00:07 give a diff of -2000 ms, so the file is skipped. The loop runs over an array
        // copy because it removes items from the list.
        var destFileName = file.FullName.Replace(srcPath, dstPath);
        if (File.Exists(destFileName))
        {
          var destFileInfo = new FileInfo(destFileName);
          if (destFileInfo.Length == file.Length)
          {
            var diff = (file.LastWriteTime - destFileInfo.LastWriteTime).TotalMilliseconds;
            if (diff <= 0.0)
            {
              trace.TraceEvent(TraceEventType.Verbose, 0, "Skip identical File {0}", file.FullName);
              filesToCopy.Remove(file);
              continue;
            }
          }
        }
      }

      // Progress is measured in bytes of the files that still need copying, not of the whole
      // project.
      long totalSize = filesToCopy.Sum(f => f.Length);

      progress.ResetProgress(totalSize);
      progress.SetControlFlags(Progress.ControlFlags.NoAbort);

      // One 8 MiB buffer is reused for every file, because reading and writing happen in this
      // loop, one file at a time.
      var buffer = new byte[8 * 1024 * 1024];
      var totalFilesCopied = 0;
      {
        var tasks = new List<Task>();
        foreach (var srcFileInfo in filesToCopy)
        {
          subProgress.SetTaskProgress(0);
          subProgress.ResetProgress(srcFileInfo.Length, null);
          subProgress.SetControlFlags(Progress.ControlFlags.NoAbort);
          subProgress.Info = srcFileInfo.Name;

          var destFileName = srcFileInfo.FullName.Replace(srcPath,dstPath);
          var dstFolder = Path.GetDirectoryName(destFileName);
          Directory.CreateDirectory(dstFolder);

          FileStream destStream;
          using (var srcStream = new FileStream(srcFileInfo.FullName, FileMode.Open, FileAccess.Read))
          {
            // The destination stream stays open after the copy. The background task below closes
            // it.
            destStream = new FileStream(destFileName, FileMode.Create, FileAccess.ReadWrite);

            var count = 0;
            try
            {
              do
              {
                // The loop ends when Read returns 0, so the last pass writes zero bytes. Overall
                // progress is locked because the background tasks also lock it.
                count = srcStream.Read(buffer, 0, buffer.Length);
                destStream.Write(buffer, 0 , count);
                subProgress.SetTaskProgress(subProgress.TaskProgress + count);
                lock (progress) progress.SetTaskProgress(progress.TaskProgress + count);
              } while (count > 0);
            }
            catch
            {
              // No task is started for this file, so the stream is closed here.
              destStream.Close();
              throw;
            }
          }

          // start a task in background that updates the info of copied files
          var task = new Task(() =>
            {
              // The tasks run concurrently and share the captured counter, so both the count and
              // the progress text are updated under the same lock.
              lock (progress)
              {
                totalFilesCopied++;
                progress.Info = string.Format("{0} / {1}", totalFilesCopied, filesToCopy.Count);
              }
              destStream.Close();
            });
          // The continuation runs only for a faulted task. Task.WaitAll still throws an
          // AggregateException for that task.
          task.ContinueWith(t =>
            {
              if (t.Exception != null)
                trace.TraceInformation("Task aborded because of {0}", t.Exception.InnerException);
            }, TaskContinuationOptions.OnlyOnFaulted);
          tasks.Add(task);
          task.Start();
        }

        // wait for completion of background tasks
        Task.WaitAll(tasks.ToArray());
      }
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static IEnumerable<string> ListFiles(string srcPath)
    {
      // Lazily yields the files of a folder before those of its subfolders, recursing depth-first.
      foreach (var f in Directory.GetFiles(srcPath)) 
        yield return f;
      foreach (var d in Directory.GetDirectories(srcPath))
      {
        foreach (var f in ListFiles(d))
          yield return f;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static long GetStorageSize(string folder)
    {
      // Checks if the path is valid or not
      long size = 0L;
      // A missing folder counts as 0. Subfolders are added recursively.
      if (!Directory.Exists(folder))
      { 
        return 0L;
      }

      foreach (string file in Directory.GetFiles(folder))
        size += new FileInfo(file).Length;
      foreach (string dir in Directory.GetDirectories(folder))
        size += GetStorageSize(dir);
      return size;
    }

    /// <summary>
    /// Return an estimated size in bytes for a scan using the specified parameters.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static long EstimateScanSize (int numOfLines, int numOfPoints, int numRet)
    {
      // Casting numOfLines to long first makes the multiplication 64-bit. For example, 100000
      // lines of 50000 bytes give 5000000000, which exceeds the int range.
      return (long)numOfLines * P20RangeBlobSlice.EstimateLineSize(numOfPoints, numRet);
    }

    /// <summary>
    /// Copy the project file into the setup folder, creating the folder if needed
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void BackupProjectMetadata(string dataRoot, string projectName, string stationName, string setupName)
    {
      string projectPath = GetProjectPath(dataRoot, projectName);
      string setupPath = GetSetupPath(stationName, setupName);

      var backupPath = Path.Combine(projectPath, setupPath);

      // The setup folder is created even when there is no project file to copy.
      if (!Directory.Exists(backupPath))
      {
        Directory.CreateDirectory(backupPath);
      }

      if (File.Exists(Path.Combine(projectPath, ProjectFileName)))
      {
        // The copy overwrites an earlier backup in the same setup folder.
        File.Copy(Path.Combine(projectPath, ProjectFileName), Path.Combine(backupPath, ProjectFileName), true);
      }
    }

    /// <summary>
    /// One "SCANSTORE" trace source is shared by all methods for both progress and error messages.
    /// </summary>
    private static TraceSource trace = new TraceSource("SCANSTORE");
  }
}
