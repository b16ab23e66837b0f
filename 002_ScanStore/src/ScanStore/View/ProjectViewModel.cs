/*
 * Presents one stored project in the view tree and produces its project-level PDF reports and E57
 * export. The constructor loads the Project from the scan store by the ProjectInfo id and builds
 * child folder view models for stations and traverses. The stations folder is also kept in
 * _stations, and the scale-factor and E57 members delegate to it. PDF reporting is driven by a
 * nullable ResultType: Target and Setup give a cover page from DescribeProject followed by merged
 * per-scan-world documents, while the other types are traced as errors. E57 export sizes the
 * progress object from the project's setups, then exports station by station.
 */
using Alrinor.Scanning;
using Alrinor.Scanning.Data;
using Alrinor.Scanning.Measurement;

using PdfSharp.Pdf;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataCopy;
using System.Threading;

namespace ScanStore.View
{
    public class ProjectViewModel : BaseViewModel, IPdfReportable, IE57Exportable
    {
        #region private members

        /// <summary>
        /// Set only when the project has stations and null otherwise; every member that uses it
        /// checks for null first.
        /// </summary>
        readonly StationFolderViewModel _stations;

        #endregion

        #region public members
        public ProjectInfo ProjectInfo { get; private set; }
        public Project Project { get; private set; }
        #endregion

        #region c'tor
        public ProjectViewModel(ProjectInfo projectInfo, IScanStore scanStore)
            : base(scanStore)
        {
            this.ProjectInfo = projectInfo;
            // When no project comes back, no child entries are built and _items is not assigned
            // here.
            this.Project = this.ScanStore.GetProject(this.ProjectInfo.Id);

            var entries = new List<BaseViewModel>();

            if (this.Project != null)
            {
                // A folder is added only for a non-empty collection, so a project with neither
                // stations nor traverses gets an empty array.
                if (this.Project.Stations.Any())
                {
                    this._stations = new StationFolderViewModel(projectInfo, scanStore);
                    entries.Add(this._stations);
                }

                if (this.Project.Traverses.Any())
                {
                    entries.Add(new TraverseFolderViewModel(projectInfo, scanStore));
                }

                this._items = entries.ToArray();
            }
        }
        #endregion // c'tor

        #region public properties
        public string Name { get { return this.ProjectInfo.Name; } }

        /// <summary>
        /// True only when the stations folder exists and at least one of its items can reset its
        /// scale factor.
        /// </summary>
        public override bool CanResetScaleFactor { get { return this._stations != null && this._stations.Items.Any(e => e.CanResetScaleFactor); } }
        public override bool HasScaleFactor { get { return true; } }
        #endregion // public properties


        #region methods (public)
        public override void ResetScaleFactor()
        {
            if (this._stations != null)
            {
                this._stations.ResetScaleFactor();
            }
        }
        public override bool IsTargetReporter { get { return true; } }

        /// <summary>
        /// Picks the report file name with the same case split as GeneratePdfReport. A null type,
        /// RangeScan or Traverse is traced and yields null, and any other enum value throws. For a
        /// project named Site, Target gives Site_Targets.
        /// </summary>
        string IPdfReportable.Filename(ResultType? resultType)
        {
            if (!resultType.HasValue)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Project has no default pdf report");
                return null;
            }
            switch (resultType.Value)
            {
                case ResultType.Target:
                    {
                        return Project.Name + "_Targets";
                    }
                case ResultType.Setup:
                    {
                        return Project.Name + "_Setups";
                    }
                case ResultType.RangeScan:
                case ResultType.Traverse:
                    Tracer.TraceEvent(TraceEventType.Error, 0, "Invalid Result Type for Project pdf report");
                    return null;
            }

            throw new ArgumentOutOfRangeException("resultType");
        }

        /// <summary>
        /// Returns null for a missing type and for RangeScan or Traverse, which have no
        /// project-level report, and throws for any other unlisted value.
        /// </summary>
        public PdfDocument GeneratePdfReport(ResultType? resultType = null)
        {
            if (!resultType.HasValue)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Project has no default pdf report");
                return null;
            }
            switch (resultType.Value)
            {
                case ResultType.Target:
                    {
                        return this.MakeTargetReport();
                    }
                case ResultType.Setup:
                    {
                        return this.MakeSetupReport();
                    }
                case ResultType.RangeScan:
                case ResultType.Traverse:
                    Tracer.TraceEvent(TraceEventType.Error, 0, "Invalid Result Type for Project pdf report");
                    return null;
            }

            throw new ArgumentOutOfRangeException("resultType");
        }
        #endregion // methods (public)

        #region methods (private)
        private PdfDocument MakeTargetReport()
        {
            // Margins and line spacing are set on the static generator before any document is
            // made, so they apply to the cover and to every merged page, and they stay set for
            // later callers.
            PdfReportGenerator.SetPageMarginsInCm(3, 2, 2, 3);
            PdfReportGenerator.LineSpacing = 1.5;

            var projectName = string.Format("Project {0} target reports", this.Project.Name);
            // The cover page comes first; per-result documents are appended in station, scan-world
            // and result order.
            string reportContents = this.DescribeProject(ResultType.Target);
            PdfDocument projectDoc = PdfReportGenerator.GeneratePdfDocument(projectName, reportContents);

            // With no stations, the report is just the cover page.
            if (this.Project.Stations == null)
            {
                return projectDoc;
            }

            foreach (var ws in this.Project.Stations)
            {
                foreach (var sws in ws.ScanWorlds)
                {
                    var results = this.ScanStore.GetResults(this.Project.Id, sws.Id);
                    // Only results whose Type string is exactly Target are reported; other results
                    // in the same scan world are skipped.
                    var targetResults = results.Where(e => e.Type == "Target");
                    foreach (var res in targetResults)
                    {
                        var reportText = this.ScanStore.GetResultReport(this.Project.Id, sws.Id, res.Id);

                        var reportTitle = string.Format("{0}: Target Report", res.Name);
                        var doc = PdfReportGenerator.GeneratePdfDocument(reportTitle, reportText);
                        // Each result document is merged into projectDoc, which collects all the
                        // pages and is the one returned.
                        BaseViewModel.MergePdfDocumentInto(doc, projectDoc);
                    }
                }
            }
            return projectDoc;
        }

        private PdfDocument MakeSetupReport()
        {
            PdfReportGenerator.SetPageMarginsInCm(3, 2, 2, 3);
            PdfReportGenerator.LineSpacing = 1.5;

            var projectName = string.Format("Project {0} setup reports", this.Project.Name);
            string reportContents = this.DescribeProject(ResultType.Setup);
            PdfDocument projectDoc = PdfReportGenerator.GeneratePdfDocument(projectName, reportContents);

            if (this.Project.Stations == null)
            {
                return projectDoc;
            }

            foreach (var ws in this.Project.Stations)
            {
                foreach (var sws in ws.ScanWorlds)
                {
                    // Unlike the target report, every scan world gets a setup page, whether or not
                    // it has any results.
                    string reportText = this.ScanStore.GetSetupReport(Project.Id, sws.Id);
                    var reportTitle = string.Format("{0}: Setup Report", sws.Name);
                    var doc = PdfReportGenerator.GeneratePdfDocument(reportTitle, reportText);
                    BaseViewModel.MergePdfDocumentInto(doc, projectDoc);
                }
            }
            return projectDoc;
        }

        private string DescribeProject(ResultType reportType)
        {
            // A null station collection counts as zero stations here.
            var stations = this.Project.Stations != null ? this.Project.Stations.Count() : 0;
            // ProjectInfo.Size is divided by 1024 squared: 5,242,880 gives 5.0, printed with one
            // decimal as 5.0 MB.
            var size = this.ProjectInfo.Size / (1024.0 * 1024.0);

            var sb = new StringBuilder();
            sb.AppendFormat("----------------------------------------------------\n");
            // The report type prints as its enum name, for example Target or Setup.
            sb.AppendFormat("Project '{0}' {1} Reports\n", this.Project.Name, reportType);
            sb.AppendFormat("----------------------------------------------------\n");
            sb.AppendFormat("Description:        \t {0}\n", this.Project.Description);
            sb.AppendFormat("Creator:            \t {0}\n", this.Project.Creator);
            sb.AppendFormat("Creation Date:      \t {0}\n", this.Project.Date);
            sb.AppendFormat("Number of Stations: \t {0:F0}\n", stations);
            sb.AppendFormat("Size on Disc:       \t {0:F1} MB\n", size);
            sb.AppendFormat("Scanner Type:       \t {0}\n", this.ProjectInfo.ScannerType);

            return sb.ToString();
        }
        /// <summary>
        /// If a progress object is given, it is reset to the estimated total and set thread-aware
        /// before anything is exported, even when there are no stations to export. Stations then
        /// export one after another with the same progress object and cancellation token; this
        /// method does not check the token itself.
        /// </summary>
        public void ExportE57(Progress progress, CancellationToken cancellationToken)
        {
            if (progress != null)
            {
                var progressTotal = GetProgressTotal();
                progress.ResetProgress((long)progressTotal);
                progress.SetControlFlags(Progress.ControlFlags.SetProgressThreadAware);
            }
            if (_stations == null)
            {
                return;
            }
            foreach (StationViewModel station in _stations.Items)
            {
                station.ExportE57(progress, cancellationToken);
            }
        }

        /// <summary>
        /// Sums E57Exporter's estimate over every result of every setup. For example, one setup
        /// with results estimated at 10 and 20 and another with 5 give 35; the caller widens the
        /// int to long.
        /// </summary>
        private int GetProgressTotal()
        {
            return this.Project.Setups.Sum(e =>
                                this.ScanStore.GetResults(Project.Id, e.Id)
                                    .Sum(r => E57Exporter.EstimateProgressTotal(r)));
        }

        #endregion // methods (private)
    }
}
