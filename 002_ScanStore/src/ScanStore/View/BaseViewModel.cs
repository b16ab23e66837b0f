/*
 * Base for a tree of view models. A node may hold child nodes, and setting IsSelected or calling
 * ResetScaleFactor passes down to every descendant. Each node captures the shared
 * DataCopyConfiguration instance and the scan store given at construction, and raises
 * PropertyChanged for binding. A static helper appends all pages of one PDF document to another by
 * way of a temporary file.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Alrinor.Scanning.Data;
using Alrinor.Scanning.View.Model;
using Alrinor.Scanning.View.ViewModel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace ScanStore.View
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        protected const string CompanyName = "Northwind Survey AG";

        private bool isSelected;

        /// <summary>
        /// Child nodes. Null marks a leaf. Only subclasses can assign this, because Items exposes
        /// just a getter.
        /// </summary>
        protected IEnumerable<BaseViewModel> _items;

        private readonly DataCopyConfiguration dataCopyConfiguration;

        public BaseViewModel(IScanStore scanStore)
        {
            dataCopyConfiguration = DataCopyConfiguration.Instance;
            this.ScanStore = scanStore;
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // The equality guard stops an unchanged value from raising PropertyChanged or
                // walking the subtree again.
                if (value == isSelected) return;

                // Children are updated before this node's own field and event. Setting true on a
                // parent with two children first sets each child, and through them their own
                // children, then the parent.
                if (_items != null)
                {
                    foreach (var item in _items)
                    {
                        // Null entries in the child list are skipped.
                        if(item != null) item.IsSelected = value;
                    }   
                }
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        protected TraceSource Tracer = new TraceSource("DataCopy");
        internal IScanStore ScanStore { get; private set; }

        public IEnumerable<BaseViewModel> Items
        {
            get
            {
                return _items;
            }
        }

        public DataCopyConfiguration Conf
        {
            get
            {
                return dataCopyConfiguration;
            }
        }

        /// <summary>
        /// The three flags default to false, and subclasses override them where they apply.
        /// </summary>
        public virtual bool CanResetScaleFactor
        {
            get
            {
                return false; 
            }
        }

        public virtual bool HasScaleFactor
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsTargetReporter
        {
            get
            {
                return false;
            }
        }

        protected internal virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public virtual void ResetScaleFactor()
        {
            if (_items == null) return;
            foreach (var item in _items)
            {
                // Each child runs its own override, so the reset reaches every descendant.
                item.ResetScaleFactor();
            }
        }

        protected static void MergePdfDocumentInto(PdfDocument sourceDocument, PdfDocument targetDocument)
        {
            // Uses a fixed file name in the temp folder. Any leftover file is deleted so that Save
            // writes a fresh copy.
            string tempPath = Path.Combine(Path.GetTempPath(), "resultReport.pdf");
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }
            sourceDocument.Save(tempPath);
            // PdfSharp only lets pages be added to another document from a document opened in
            // Import mode, so the source is saved and read back in that mode.
            PdfDocument pdfDocument = PdfReader.Open(tempPath, PdfDocumentOpenMode.Import);

            int count = pdfDocument.PageCount;

            for (int pageIndex = 0; pageIndex < count; pageIndex++)
            {
                PdfPage page = pdfDocument.Pages[pageIndex];
                targetDocument.AddPage(page);
            }
            File.Delete(tempPath);
        }
    }
}
