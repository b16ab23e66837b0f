/*
 * Builds one shared ViewEnvironment on the first Init call. It records whether ScanLineTool.exe
 * sits beside the entry assembly and where the configuration folder lies under common application
 * data. Instance stays null until Init runs, so Init must be called before Instance is read; later
 * calls return early and keep the first values.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.View.Model
{
    public class ViewEnvironment
    {
        public static ViewEnvironment Instance { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init()
        {
            if (Instance != null)
            {
                return;
            }
            Instance = new ViewEnvironment
                       {
                           ScanLineToolAvailable = File.Exists(ExpectedScanLineToolFullPath())
                       };

            // The Create option makes the common application data folder exist before its path is
            // returned; only that base folder is created, not the Config subfolder appended below.
            var commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create);
            Instance.UserConfigFolder = commonApplicationData + "\\Alrinor.Scanning\\Config";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExpectedScanLineToolFullPath()
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            string entryLocation = entryAssembly.Location;
            string pathToSclToolDir = Path.GetDirectoryName(entryLocation);
            var sclToolCandidateFullPath = Path.Combine(pathToSclToolDir, "ScanLineTool.exe");
            return sclToolCandidateFullPath;
        }

        public bool ScanLineToolAvailable { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]internal set; }

        public string UserConfigFolder { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }
    }
}
