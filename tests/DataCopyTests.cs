/*
 * Drives the data copy tool's main view model against a scanner fixture. Each test acquires scans
 * on the fixture, copies the scanner's project into a temporary data folder through CopyToPc, and
 * reopens that folder with LocalProject. It then runs one command, waits on Job where the command
 * starts one, and asserts on Status, the tree or the files in the export folder. xUnit builds a
 * new instance for each test and disposes it afterwards, so every test gets its own fixture,
 * folder and view model. The constructor points the tool's export path at the temporary export
 * folder, and every export assertion lists that folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Alrinor.Scanning.Data;
using PdfSharp.Fonts;
using ScanStore.View;
using Xunit;

namespace Alrinor.Scanning.Tests
{
    // The data copy tool's main view model and its jobs (PxxDataCopy) on a store the back end made.
    // WPF does not run here: the tests start each job at the method the window's command calls after
    // its dialog (folder, scanner address), and the job runs exactly as in the tool.
    public class DataCopyTests : IDisposable
    {
        private readonly ScanFixture _f = new ScanFixture();
        /// <summary>
        /// A new GUID in the folder name keeps each test's files apart from any other run; Dispose
        /// deletes the whole folder.
        /// </summary>
        private readonly string _local = Path.Combine(Path.GetTempPath(), "h10_" + Guid.NewGuid().ToString("N"));
        private readonly MainViewModel _vm = new MainViewModel();

        public DataCopyTests()
        {
            Directory.CreateDirectory(Path.Combine(_local, "data"));
            Directory.CreateDirectory(Path.Combine(_local, "export"));
            // The E57 and PDF tests expect their output here, so the saved export setting must
            // point at this test's folder before any job runs.
            DataCopy.Properties.Settings.Default.ExportPath = Path.Combine(_local, "export");
            // The font resolver is a process-wide PDFsharp setting, so it is set only when no
            // earlier test has set one.
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DataCopy.SystemFontResolver();
        }

        public void Dispose()
        {
            _f.Dispose();
            // An IOException while deleting is ignored, so cleanup cannot fail a test that
            // otherwise passed.
            try { Directory.Delete(_local, true); } catch (IOException) { }
        }

        // Copy to PC of the scanner's project, selected in the scanner tree: folder, project.
        private void CopyToPc()
        {
            // The local folder is opened first as the copy's target; ConnectScanner then makes
            // Items show the scanner's tree, which the next line selects from.
            _vm.OpenLocal(Path.Combine(_local, "data"));
            _vm.ConnectScanner("127.0.0.1", _f.Port);
            // Each Single throws unless the scanner tree holds exactly one project folder with
            // exactly one project, so the fixture must hold a single project.
            _vm.SelectedItem = _vm.Items.OfType<ProjectFolderViewModel>().Single().Items.Cast<ProjectViewModel>().Single();
            _vm.OnCopyProjects();
            // The copy runs as a job; waiting makes Status final before the caller asserts.
            _vm.Job.Wait();
        }

        // The local tree after the copy: folder, project.
        private ProjectViewModel LocalProject()
        {
            // Opening the local folder again replaces the scanner tree in Items, so the cast to
            // project folders holds and the tree shows what the copy wrote.
            _vm.OpenLocal(Path.Combine(_local, "data"));
            var folder = _vm.Items.Cast<ProjectFolderViewModel>().Single();
            return folder.Items.Cast<ProjectViewModel>().Single();
        }

        // Project, station folder, station, setup, result folders, results.
        private static RangeScanViewModel[] Scans(ProjectViewModel project)
        {
            // Each Single requires exactly one station folder, station and setup; the setup's
            // result folders are then flattened to reach the range scans.
            var setup = project.Items.OfType<StationFolderViewModel>().Single().Items.Single().Items.Single();
            return setup.Items.SelectMany(e => e.Items).OfType<RangeScanViewModel>().ToArray();
        }

        [Fact]
        public void CopyToPcBringsTheScannerProjectIntoTheLocalFolderOnce()
        {
            _f.AcquireRangeScan();

            CopyToPc();

            Assert.Equal("Copy to PC done", _vm.Status);
            Assert.False(_vm.ShowCancelButton);
            var project = LocalProject();
            Assert.Equal("H8", project.Name);
            Assert.Equal("STN1", project.Items.OfType<StationFolderViewModel>().Single().Items.Cast<StationViewModel>().Single().Name);

            // A second copy does not overwrite the project now on the PC.
            CopyToPc();
            // The second copy still finishes through Job.Wait; its failure shows up in Status
            // rather than as an exception.
            Assert.StartsWith("Copy to PC failed: Not copied", _vm.Status);
        }

        [Fact]
        public void TheScannerTreeListsTheLogFilesOfTheNamedFolder()
        {
            var logs = Path.Combine(_local, "logs");
            Directory.CreateDirectory(logs);
            File.WriteAllBytes(Path.Combine(logs, "a.log"), new byte[100]);
            File.WriteAllBytes(Path.Combine(logs, "b.log"), new byte[250]);
            // The log folder is read from this variable during ConnectScanner, so the finally
            // block clears it right after, keeping it from other tests.
            Environment.SetEnvironmentVariable("ALRINOR_SCANNER_LOG_FOLDER", logs);
            try
            {
                _vm.ConnectScanner("127.0.0.1", _f.Port);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ALRINOR_SCANNER_LOG_FOLDER", null);
            }

            var folder = _vm.Items.OfType<LogFolderViewModel>().Single();
            Assert.Equal(2, folder.NumberOfLogfiles);
            // The size is the sum of the two files' bytes: 100 + 250 = 350.
            Assert.Equal(350, folder.SizeOfAllLogfiles);
            // The names are sorted before comparing, so the order of the tree's items does not
            // matter.
            Assert.Equal(new[] { "a.log", "b.log" }, folder.Items.Cast<LogFileViewModel>().Select(e => e.FileName).OrderBy(e => e));
        }

        [Fact]
        public void E57ExportOfACheckedProjectWritesOneFilePerStation()
        {
            _f.AcquireRangeScan();
            CopyToPc();
            // The export works on the checked items of the local tree, not on SelectedItem.
            LocalProject().IsSelected = true;

            _vm.OnExportE57();
            _vm.Job.Wait();

            Assert.Equal("E57 export done", _vm.Status);
            // The project has only the station STN1, so exactly one file is expected, named after
            // that station.
            Assert.Equal(new[] { "STN1.E57" }, Directory.GetFiles(Path.Combine(_local, "export")).Select(Path.GetFileName));
            // The first 24 bytes are read as ASCII; the expected header is exactly 24 characters,
            // counting the newline.
            Assert.Equal("ALRINOR E57 STAND-IN v1\n", Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(_local, "export", "STN1.E57")).Take(24).ToArray()));
        }

        [Fact]
        public void PdfReportsOfTheCheckedItemsAreSavedInTheExportFolder()
        {
            _f.AcquireTargetScan();
            CopyToPc();
            var project = LocalProject();
            var station = project.Items.OfType<StationFolderViewModel>().Single().Items.Single();
            // The station is checked for the first job and the project for the second; both jobs
            // write into the same export folder.
            station.IsSelected = true;

            _vm.OnSaveReports();
            _vm.Job.Wait();
            project.IsSelected = true;
            _vm.OnSaveTargetReports();
            _vm.Job.Wait();

            Assert.Equal("PDF reports done", _vm.Status);
            // The station's report is its target reports; a project's target report covers its stations.
            var files = Directory.GetFiles(Path.Combine(_local, "export")).Select(Path.GetFileName).OrderBy(e => e);
            Assert.Equal(new[] { "H8_Targets.pdf", "STN1_Targets.pdf" }, files);
            // Only the file's opening %PDF signature is checked.
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(_local, "export", "H8_Targets.pdf")).Take(4).ToArray()));
        }

        [Fact]
        public void ResettingTheScaleFactorOfAProjectWithImagesResetsItsScans()
        {
            _f.AcquireRangeScan();
            // The 40 by 20 image gives the project the images the test's name requires.
            _f.AcquireImage(ScanFixture.Jpeg(40, 20, Color.Blue), 40, 20);
            CopyToPc();
            var project = LocalProject();
            var scan = Scans(project).Single();
            // Temperature 25 and pressure 900 differ from the LSA correction, so the scan can be
            // reset before the command runs.
            scan.ScanResult.EnvironmentalCorrection = new EnvironmentalCorrection { Temperature = 25, Pressure = 900 };
            _vm.SelectedItem = project;

            // The asserts follow this call directly, without waiting on Job.
            _vm.OnResetScaleFactor();

            Assert.Equal("Scale factor reset", _vm.Status);
            // CanResetScaleFactor turning false shows that the scan view model already open was
            // updated too.
            Assert.False(scan.CanResetScaleFactor);
            // A fresh LocalProject reads the folder again, so this checks that the LSA correction
            // was saved, not only set in memory.
            Assert.Equal(EnvironmentalCorrection.LsaCorrection, Scans(LocalProject()).Single().ScanResult.EnvironmentalCorrection);
        }

        [Fact]
        public void ARangeScanViewReadsItsRangeModeFirstAndSavesItsPreviewSettingIntoANewFolder()
        {
            // The view model is built directly from the fixture's scan and service, with no tree
            // around it.
            var scan = new RangeScanViewModel(_f.AcquireRangeScan(), _f.Service);

            // A binding may read HasRangeMode before anything has read FeatureTable.
            Assert.True(scan.HasRangeMode);

            // The tool's configuration file, in a folder nothing has created yet.
            var file = Path.Combine(_local, "config", "DataCopy.config");
            // The configuration path is a private static field; reflection points it at a file in
            // a folder that does not exist yet, so saving the setting has to create that folder.
            var name = typeof(Alrinor.Scanning.View.Model.DataCopyConfiguration).GetField("mfileNameConfiguration", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            name.SetValue(null, file);
            try
            {
                scan.IsMonochrome = !scan.IsMonochrome;
                // The element's text is expected to be the lower-case form of the new value.
                Assert.Contains("<MonochromePreview>" + scan.IsMonochrome.ToString().ToLowerInvariant() + "</MonochromePreview>", File.ReadAllText(file));
            }
            finally
            {
                // Resetting the field to null and flipping IsMonochrome back restore the static
                // path and the scan's setting for later tests.
                name.SetValue(null, null);
                scan.IsMonochrome = !scan.IsMonochrome;
            }
        }

        [Fact]
        public void ScansStoredWithoutACorrectionReadBackWithTheLsaCorrectionAndReset()
        {
            _f.AcquireRangeScan();
            var remote = _f.Remote();
            // This reads the stored result straight from the back end, before any copy, to show
            // that a result stored without a correction comes back with the LSA correction.
            Assert.Equal(EnvironmentalCorrection.LsaCorrection, remote.GetResults(_f.ProjectId, _f.Setup.Id).Single().EnvironmentalCorrection);
            ((System.ServiceModel.ICommunicationObject)remote).Abort();
            // Abort above closes the fixture's channel at once, without a graceful close, before
            // the tool opens its own connection.
            CopyToPc();
            var project = LocalProject();
            _vm.SelectedItem = project;

            _vm.OnResetScaleFactor();

            Assert.Equal("Scale factor reset", _vm.Status);
            // Here the project already open is checked after the reset, without reading the folder
            // again.
            Assert.Equal(EnvironmentalCorrection.LsaCorrection, Scans(project).Single().ScanResult.EnvironmentalCorrection);
        }
    }
}
