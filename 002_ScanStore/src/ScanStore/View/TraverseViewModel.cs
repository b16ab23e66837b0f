/*
 * Presents one traverse: its name, date, station count, a lazily loaded text report, its stations,
 * and pan and zoom state for a canvas plot, plus PDF export. The constructor stores the traverse
 * first because the station list is built from it, and it starts at zoom 1. The zoom commands keep
 * ZoomFactor a power of two from 1 to 16. The PDF combines the cached report text with the station
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Point = System.Windows.Point;
using DataCopy;
using Alrinor.Scanning.Data;
using Alrinor.Scanning.Data.Schema;
using Alrinor.Scanning.View.Infrastructure;
using PdfSharp.Pdf;

namespace ScanStore.View
{
    public class TraverseViewModel : BaseViewModel, IPdfReportable
    {
        /// <summary>
        /// Cached report text; null means it has not been fetched yet.
        /// </summary>
        private string mReport;
        private Traverse _traverse;
        readonly CanvasTraversePlotter _canvasTraversePlotter = new CanvasTraversePlotter();
        private IEnumerable<StationItem> _stations;
        private bool _panMode;
        private Point _pan;
        private double _zoomFactor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TraverseViewModel(Traverse traverse, IScanStore scanStore)
            : base(scanStore)
        {
            // Must come before GetTraverseItems, which reads Traverse both to query the store and
            // to convert each station.
            Traverse = traverse;
            ZoomFactor = 1;
            TraverseItems = GetTraverseItems();
        }

        public Traverse Traverse
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _traverse;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _traverse = value;
            }
        }

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Traverse.Name;
            }
        }

        public string Report
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    // The store is asked only while the cache is null, so a null result is
                    // requested again on the next read.
                    if (mReport == null)
                    {
                        mReport = ScanStore.GetTraverseReport(Traverse.ProjectId, Traverse.Id);
                    }
                }
                catch (Exception ex)
                {
                    // A failed fetch caches the exception message as the report. It is then not
                    // retried and shows up as the report text, including in the PDF.
                    mReport = ex.Message;
                }
                return mReport;
            }
        }
        public int NumberOfStations
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Traverse.NoOfStations;
            }
        }

        public DateTime Date
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Traverse.Date;
            }
        }

        public CanvasTraversePlotter TraversePlotter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _canvasTraversePlotter; }
        }

        public IEnumerable<StationItem> TraverseItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _stations;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _stations = value;
                // Raised on every assignment, even when the same sequence is set again.
                OnPropertyChanged("TraverseItems");
            }
        }

        public bool PanMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _panMode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Setting the current value again raises no notification.
                if (_panMode.Equals(value))
                    return;
                _panMode = value;
                OnPropertyChanged("PanMode");
            }
        }

        public double ZoomFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _zoomFactor; }
            // The private setter raises nothing; each zoom command raises the ZoomFactor change
            // itself after adjusting the value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _zoomFactor = value;
            }
        }

        public Point Pan
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _pan; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_pan == value)
                    return;
                _pan = value;
                OnPropertyChanged("Pan");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OnCanZoomAll()
        {
            return ZoomFactor > 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnZoomAll()
        {
            // Goes through the Pan setter, which notifies only if the view was panned away from
            // the origin.
            Pan = new Point(0, 0);
            ZoomFactor = 1;
            OnPropertyChanged("ZoomFactor");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OnCanZoomIn()
        {
            // Allows a zoom-in from 8, so the steps 1, 2, 4, 8, 16 stop at 16, where this check
            // fails.
            return ZoomFactor <= 8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnZoomIn()
        {
            ZoomFactor *= 2;
            OnPropertyChanged("ZoomFactor");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OnCanZoomOut()
        {
            // From 2 a zoom-out gives 1, and the check then fails, so 1 is the floor.
            return ZoomFactor > 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnZoomOut()
        {
            ZoomFactor /= 2;
            OnPropertyChanged("ZoomFactor");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<StationItem> GetTraverseItems()
        {
            // GetTraverseStations is called now, but Select is deferred. Each enumeration of
            // TraverseItems therefore calls ToStationItem again, creates new StationItem objects
            // and uses Traverse.State as it is at that moment.
            return ScanStore.GetTraverseStations(Traverse).Select(e => e.ToStationItem(Traverse.State));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IPdfReportable.Filename(ResultType? resultType)
        {
            // Null and Traverse both give the plain name; any other value appends its enum name
            // and an s, so a value V for a traverse named T1 gives T1_Vs.
            if (resultType == null || resultType == ResultType.Traverse)
                return Name;
            return Name + "_" + resultType.Value + "s";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PdfDocument GeneratePdfReport(ResultType? resultType = null)
        {
            var title = string.Format("{0}: Traverse Report", Traverse.Name);

            // Margins and line spacing are set on PdfReportGenerator before each document is
            // built; reading Report below may fetch it from the store at this point.
            PdfReportGenerator.SetPageMarginsInCm(3, 2, 2, 3);
            PdfReportGenerator.LineSpacing = 1.5;
            return PdfReportGenerator.GeneratePdfDocument(title, Report, TraverseItems);
        }
    }
}
