/*
 * View model for one scan setup. The constructor reads the setup's results from the scan store and
 * sorts them into three folders keyed by result type (range scans, images, targets), each newest
 * first, then counts them for the display properties. Setup must be assigned first because both
 * steps use it. The setup report text is fetched lazily and cached. PDF export either renders that
 * text or builds a target report: a summary page followed by one merged report per result in the
 * Targets folder.
 */
using System;
using System.Linq;
using System.Text;
using Alrinor.Scanning.Data;
using DataCopy;
using View.Infrastructure;
using System.ComponentModel;
using System.Collections.Generic;

namespace ScanStore.View
{
    public class SetupViewModel : BaseViewModel, IPdfReportable
    {
        /// <summary>
        /// Filled by CreateFolders during construction; the target PDF export reads its Target
        /// entry.
        /// </summary>
        private Dictionary<ResultType, FolderViewModel> folders;
        private string report;
        private Setup setup;

        public Setup Setup
        {
            get => setup;
            set => setup = value;
        }

        public SetupViewModel(Setup setup, IScanStore scanStore) : base(scanStore)
        {
            Setup = setup;
            _items = CreateFolders().ToArray();
            CountResults();
        }

        public string Name => Setup.Name;

        public string Report
        {
            get
            {
                try
                {
                    // The text is fetched once and then cached. A failure's message is cached in
                    // its place, so a failed fetch is not retried, while a null result is fetched
                    // again on the next read.
                    if (report == null)
                    {
                        report = ScanStore.GetSetupReport(Setup.ProjectId, Setup.Id);
                    }
                }
                catch (Exception e)
                {
                    report = e.Message;
                }

                return report;
            }
        }

        public int NumberOfRangeScans { get; private set; }

        public bool HasImages { get; private set; }

        public int NumberOfTargetScans { get; private set; }

        public override bool IsTargetReporter => true;

        /// <summary>
        /// Null maps to the setup name, like ResultType.Setup. For a setup named S1, the target
        /// file is S1_Targets. Any other value throws.
        /// </summary>
        string IPdfReportable.Filename(ResultType? resultType)
        {
            switch (resultType)
            {
                case null:
                case ResultType.Setup:
                    return Setup.Name;
                case ResultType.Target:
                    return Setup.Name + "_Targets";
                default:
                    throw new InvalidEnumArgumentException(nameof(resultType), (int)resultType, typeof(ResultType));
            }
        }

        public PdfSharp.Pdf.PdfDocument GeneratePdfReport(ResultType? resultType = null)
        {
            switch (resultType)
            {
                case null:
                case ResultType.Setup:
                {
                    string title = $"{Setup.Name}: Setup Report";
                    // Margins and line spacing are set before each document is generated, so each
                    // export uses these values whatever was set before.
                    PdfReportGenerator.SetPageMarginsInCm(3.0, 2.0, 2.0, 3.0);
                    PdfReportGenerator.LineSpacing = 1.5;
                    return PdfReportGenerator.GeneratePdfDocument(title, Report);
                }
                case ResultType.Target:
                {
                    PdfReportGenerator.SetPageMarginsInCm(3.0, 2.0, 2.0, 3.0);
                    PdfReportGenerator.LineSpacing = 1.5;
                    string title = $"Setup {Setup.Name} target reports";
                    string report = GetSetupSummary();
                    var result = PdfReportGenerator.GeneratePdfDocument(title, report);
                    // Targets follow in folder order, newest End first. Each is generated as its
                    // own document and merged into the summary document.
                    var items = folders[ResultType.Target].Results;
                    foreach (var item in items)
                    {
                        var resultInfo = ScanStore.GetResultReport(Setup.ProjectId, Setup.Id, item.Id);
                        title = $"{item.Name}: Target Report";
                        var doc = PdfReportGenerator.GeneratePdfDocument(title, resultInfo);
                        MergePdfDocumentInto(doc, result);
                    }
                    return result;
                }
                default:
                    throw new InvalidEnumArgumentException(nameof(resultType), (int)resultType, typeof(ResultType));
            }
        }

        /// <summary>
        /// Uses the same filters as CreateFolders, so the counts match the folder contents: range
        /// and target scans count only when NumScannedLines is above zero. This queries the scan
        /// store a second time.
        /// </summary>
        private void CountResults()
        {
            var results = ScanStore.GetResults(Setup);
            var rangeScans = results.Where(e => e is RangeScanResult && ((RangeScanResult)e).NumScannedLines > 0);
            NumberOfRangeScans = rangeScans.Count();
            // Both image result types count, as the Images folder holds both.
            var images = results.Where(e => e is ImageScanResult || e is ImageScanExtCamResult).OrderByDescending(e => e.End);
            HasImages = images.Any();
            var targetScans = results.Where(e => e is TargetScanResult && ((TargetScanResult)e).NumScannedLines > 0).OrderByDescending(e => e.End);
            NumberOfTargetScans = targetScans.Count();
        }

        /// <summary>
        /// Returns an enumerable of FolderViewModel, each for a different result type, containing the different results
        /// </summary>
        /// <returns></returns>
        private IEnumerable<BaseViewModel> CreateFolders()
        {
            // Results with NumScannedLines of zero are left out of Scans and Targets. Each folder
            // receives an array sorted by End, descending.
            folders = new Dictionary<ResultType, FolderViewModel>();
            var results = ScanStore.GetResults(Setup);
            folders.Add(ResultType.RangeScan, new FolderViewModel("Scans", results.Where(e => e is RangeScanResult && ((RangeScanResult)e).NumScannedLines > 0).OrderByDescending(e => e.End).ToArray(), ScanStore));
            folders.Add(ResultType.Image, new FolderViewModel("Images", results.Where(e => e is ImageScanResult || e is ImageScanExtCamResult).OrderByDescending(e => e.End).ToArray(), ScanStore));
            folders.Add(ResultType.Target, new FolderViewModel("Targets", results.Where(e => e is TargetScanResult && ((TargetScanResult)e).NumScannedLines > 0).OrderByDescending(e => e.End).ToArray(), ScanStore));

            return folders.Values;
        }

        /// <summary>
        /// Gets the report for the setup
        /// </summary>
        /// <returns></returns>
        private string GetSetupSummary()
        {
            // Builds the plain-text summary page for the target PDF export from the setup and its
            // project.
            var projectInfo = ScanStore.GetProjectInfo(setup.ProjectId);
            var sb = new StringBuilder();

            sb.AppendFormat("----------------------------------------------------\n");
            sb.AppendFormat("{0} Setup Report\n", setup.InstrumentType);
            sb.AppendFormat("----------------------------------------------------\n");
            sb.AppendFormat("Instrument Type:       \t {0}\n", setup.InstrumentType);
            sb.AppendFormat("Instrument Serial No.: \t {0}\n", setup.InstrumentSerialNr);
            // The firmware line is written only when the value parses as a Version: "1.2.3" is
            // written, while "abc" is skipped.
            if (Version.TryParse(setup.InstrumentFirmware, out Version _))
                sb.AppendFormat("Instrument Firmware:   \t {0}\n", setup.InstrumentFirmware);
            sb.AppendFormat("Project:               \t {0}\n", projectInfo.Name);
            sb.AppendFormat("Station ID:            \t {0}\n", setup.StationPoint.Name);
            sb.AppendFormat("ScanWorld:             \t {0}\n", setup.Name);
            // Short date and long time are formatted by the current culture.
            sb.AppendFormat("Date: {0}, Time: {1}\n", setup.TimeStamp.ToShortDateString(), setup.TimeStamp.ToLongTimeString());
            return sb.ToString();
        }
    }
}
