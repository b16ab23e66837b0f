/*
 * Presents one station of a project: its children are one SetupViewModel per scan world, and it
 * adds a combined PDF target report and an E57 export for the whole station. The PDF report starts
 * with an introduction built from the first scan world and the project, then appends every target
 * result report of every scan world in station order. The E57 export writes all scan worlds into
 * one temporary file and then replaces the final file with it, deleting the temporary file if
 * anything fails. The report, the export and the scale-factor check all read results through the
 * shared scan store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DataCopy;
using Alrinor.Scanning;
using Alrinor.Scanning.Data;


namespace ScanStore.View
    {
    public class StationViewModel : BaseViewModel, IPdfReportable, IE57Exportable
        {
        readonly IScanStore scanStore;
        Station station;

        public StationViewModel(Station station, IScanStore scanStore)
            : base(scanStore)
            {
            Station = station;
            this.scanStore = scanStore;
            // The children are built once here, so later changes to the station's scan worlds do
            // not show in _items.
            _items = ScanWorldListItemsViewModels().ToArray();
            }

        public string Name {get { return Station.StationPoint.Name; }}
        /// <summary>
        /// Counts by enumerating ScanWorlds on every read.
        /// </summary>
        public int NumberOfScanWorlds { get { return Station.ScanWorlds.Count();} }

        public Station Station
            {
            get { return station; }
            private set { station = value; }
            }

        IEnumerable<BaseViewModel> ScanWorldListItemsViewModels()
            {
            return from setup in
                       Station.ScanWorlds select new SetupViewModel(setup, scanStore);
            }


        /// <summary>
        /// True when at least one scan world has a result whose environmental correction is not the
        /// LSA correction; the store is queried per scan world until one matches.
        /// </summary>
        public override bool CanResetScaleFactor { get { return Station.ScanWorlds.Any(HasNonLsaCorrection); } }
        public override bool HasScaleFactor { get { return true; } }
        public override bool IsTargetReporter { 
            get
                {
                return true;
                }
            }


        #region IPdfReportable

        string IPdfReportable.Filename(ResultType? resultType)
            {
            // For a station named S1, this gives S1 when no result type is passed and S1_Targets
            // for ResultType.Target.
            return resultType == null ? Name : String.Format("{0}_{1}s", Name, resultType.Value);
            }

        public PdfSharp.Pdf.PdfDocument GeneratePdfReport(ResultType? resultType = null)
            {
            // Only ResultType.Target is supported: null throws ArgumentNullException and any other
            // value throws InvalidEnumArgumentException.
            if( resultType == null )
                throw new ArgumentNullException("resultType");

            switch( resultType.Value )
                {
                case ResultType.Target:
                    {
                    // Margins and line spacing are set on PdfReportGenerator before the title
                    // document is generated.
                    PdfReportGenerator.SetPageMarginsInCm(3, 2, 2, 3);
                    PdfReportGenerator.LineSpacing = 1.5;

                    var title = String.Format("Station {0} target reports", Name);
                    var text = CreateStationTargetReportsIntroText();
                    var report = PdfReportGenerator.GeneratePdfDocument(title, text);

                    foreach(var sw in Station.ScanWorlds)
                        {
                        var results = this.ScanStore.GetResults(sw.ProjectId, sw.Id);

                        // Results are matched by the exact string Target, so the comparison is
                        // case-sensitive.
                        var targetReports = results.Where(e => e.Type == "Target");

                        foreach(var result in targetReports)
                            {
                            var resultReport = this.ScanStore.GetResultReport(sw.ProjectId, sw.Id, result.Id);

                            var resultTitle = string.Format("{0}: Target Report", result.Name);

                            var resultReportPdf = PdfReportGenerator.GeneratePdfDocument(resultTitle, resultReport);

                            // Each result report becomes its own PDF and is merged into the
                            // station report, so the output follows scan-world order, then result
                            // order within each scan world.
                            MergePdfDocumentInto(resultReportPdf, report);
                            }
                        }
                    return report;
                    }

                default:
                    throw new InvalidEnumArgumentException("resultType", (int)resultType,typeof(ResultType));
                }
            }

        string CreateStationTargetReportsIntroText()
            {
            // The header describes the station through its first scan world; First throws
            // InvalidOperationException for a station with no scan worlds.
            var scanWorld = Station.ScanWorlds.First();
            var projectInfo = this.ScanStore.GetProjectInfo(scanWorld.ProjectId);

            var builder = new StringBuilder();

            builder.AppendFormat("----------------------------------------------------\n");
            builder.AppendFormat("{0} Station Target Reports\n", scanWorld.InstrumentType);
            builder.AppendFormat("----------------------------------------------------\n");
            builder.AppendFormat("Instrument Type:       \t {0}\n", scanWorld.InstrumentType);
            builder.AppendFormat("Instrument Serial No.: \t {0}\n", scanWorld.InstrumentSerialNr);

            Version instrumentFirmware;
            // The firmware line appears only when the string parses as a Version: 1.2.3 is printed
            // as given, while an empty or non-numeric value leaves the line out.
            if( Version.TryParse(scanWorld.InstrumentFirmware, out instrumentFirmware) )
                {
                builder.AppendFormat("Instrument Firmware:   \t {0}\n", scanWorld.InstrumentFirmware);
                }

            builder.AppendFormat("Project:               \t {0}\n", projectInfo.Name);
            
            builder.AppendFormat("Station ID:            \t {0}\n", scanWorld.StationPoint.Name);
            builder.AppendFormat("Number of Scan Worlds: \t {0:F0}\n", Station.ScanWorlds.Count());
            // Date and time come from the first scan world's timestamp and use the current
            // culture's short date and long time formats.
            builder.AppendFormat("Date: {0}, Time: {1}\n", 
                scanWorld.TimeStamp.ToShortDateString(),
                scanWorld.TimeStamp.ToLongTimeString());

            

            return builder.ToString();
            }

        #endregion

        #region IE57Exportable

        string GetE57FilePath ( bool forExport )
            {
            // For station ST01 this is ST01.E57, or ST01.E57.TMP while the file is being written,
            // inside the configured export folder.
            var fileName = String.Format ( "{0}.E57", Station.StationPoint.Name );
            if ( forExport ) fileName += ".TMP";
            var folder = DataCopy.Properties.Settings.Default.ExportPath;

            return Path.Combine ( folder, fileName );
            }

        public void ExportE57(Progress progress, CancellationToken cancellationToken)
            {
            var exportFileName = GetE57FilePath ( true );

            // The progress is reset to the estimated total and made abortable only when a progress
            // is given and its TaskEnd has no value.
            if ( progress != null && !progress.TaskEnd.HasValue )
                {
                var taskTotalAmount = EstimateE57ProgressTotal();

                progress.ResetProgress((long)taskTotalAmount);
                progress.SetControlFlags(Progress.ControlFlags.CanAbort);
                }

            try
                {
                var exporter = new E57Exporter ( exportFileName, scanStore );
                // Dispose runs even when an Export throws, and it always runs before the file is
                // moved.
                try
                    {
                    foreach ( var sw in Station.ScanWorlds )
                        {
                        exporter.Export ( sw, progress, cancellationToken );
                        }
                    }
                finally
                    {
                    exporter.Dispose ();
                    }

                var e57Path = GetE57FilePath(false);
                // File.Move throws if the destination exists, so an earlier export of the same
                // station is deleted first.
                if ( File.Exists(e57Path) )
                    File.Delete(e57Path);
                File.Move ( exportFileName, e57Path );
                }
            catch ( Exception e )
                {
                Tracer.TraceEvent ( TraceEventType.Error, 0, "Exception {0} while exporting {1}", e.Message, exportFileName );
                // The exception is traced, the partial temporary file is deleted, and the original
                // exception is rethrown with its stack intact; File.Delete does not throw when the
                // file is missing.
                File.Delete ( exportFileName );
                throw;
                }
            }

        internal int EstimateE57ProgressTotal()
            {
            // Adds the per-result estimates of all scan worlds: results estimated at 100 and 50 in
            // one scan world and 30 in another give 180. Enumerable.Sum over int throws
            // OverflowException if the total passes int.MaxValue.
            return Station.ScanWorlds.Sum( sw => this.ScanStore.GetResults(sw.ProjectId, sw.Id).Sum(r => E57Exporter.EstimateProgressTotal ( r )) );
            }

        bool HasNonLsaCorrection(Setup sw)
            {
            return this.ScanStore.GetResults ( sw.ProjectId, sw.Id ).Any ( r => !EnvironmentalCorrection.LsaCorrection.Equals ( r.EnvironmentalCorrection ) );
            }
        #endregion
        }
    }
