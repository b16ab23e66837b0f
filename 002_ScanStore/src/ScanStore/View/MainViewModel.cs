using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Alrinor.Scanning;
using Alrinor.Scanning.Data;
using Alrinor.Scanning.Remote;
using DataCopy.Properties;
using DataCopy.View;

namespace ScanStore.View
{
    /// <summary>
    /// Drives the main window: the data source and its tree, the commands on the selected items,
    /// and one background job at a time with its progress and cancel. The constructor runs before
    /// ViewEnvironment.Init, so the tree is only built by the commands.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        private const string LicenseFile = "Licenses.txt";

        protected TraceSource Tracer = new TraceSource("DataCopy");

        private BaseViewModel[] _items;
        private BaseViewModel _selectedItem;
        private DataSource _source;
        private string _sourceName = "No data source";
        private string _status = "Ready";
        private bool _showCancelButton;

        private IScanStoreImpl _localStore;
        private ChannelFactory<IScanStore> _scannerFactory;
        private IScanStore _scannerStore;

        private CancellationTokenSource _cancellation;
        private Progress _progress;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        /// <summary>
        /// The tree roots; none until a data source is chosen.
        /// </summary>
        public IEnumerable Items
        {
            get { return _items; }
        }

        public BaseViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// The local folder or the scanner address the tree shows.
        /// </summary>
        public string SourceName
        {
            get { return _sourceName; }
        }

        public string Status
        {
            get { return _status; }
            private set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// True while a background job runs.
        /// </summary>
        public bool ShowCancelButton
        {
            get { return _showCancelButton; }
            private set
            {
                _showCancelButton = value;
                OnPropertyChanged("ShowCancelButton");
            }
        }

        /// <summary>
        /// 0 to 100 for the running job's progress bar.
        /// </summary>
        public double ProgressPercent
        {
            get
            {
                var progress = _progress;
                if (progress == null || !progress.TaskEnd.HasValue || progress.TaskEnd.Value <= 0)
                    return 0;
                return Math.Min(100.0, 100.0 * progress.TaskProgress / progress.TaskEnd.Value);
            }
        }

        public string ProgressText
        {
            get
            {
                var progress = _progress;
                if (progress == null)
                    return "";
                return string.Format("{0} {1:F0} %", progress.Info, ProgressPercent).Trim();
            }
        }

        /// <summary>
        /// The running job, if any.
        /// </summary>
        public Task Job { get; private set; }

        #endregion Properties

        #region Data sources

        public bool OnCanOpenLocal()
        {
            return !ShowCancelButton;
        }

        public void OnOpenLocal()
        {
            var folder = ChooseFolder("Local data folder");
            if (folder == null)
                return;
            try
            {
                OpenLocal(folder);
            }
            catch (Exception e)
            {
                ShowError("Opening " + folder, e);
            }
        }

        /// <summary>
        /// Shows every project of the folder, over the back end's classes as its start joins them.
        /// </summary>
        public void OpenLocal(string folder)
        {
            var store = new ScanStoreService(OpenLocalStore(folder));
            CloseScanner();
            SetSource(DataSource.Local, folder, new BaseViewModel[] { new ProjectFolderViewModel(Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar)), store, null) });
        }

        private IScanStoreImpl OpenLocalStore(string folder)
        {
            if (_localStore != null)
                _localStore.Dispose();
            _localStore = new ScanStoreImplThreadSafe(new ScanStoreImpl(new FileSystemManager()));
            _localStore.InitDataPath(StorageLocation.Internal, folder);
            _localStore.LoadProjectInfos();
            return _localStore;
        }

        public bool OnCanConnectScanner()
        {
            return !ShowCancelButton;
        }

        public void OnConnectScanner()
        {
            var browse = new BrowseScanner { Owner = Application.Current.MainWindow };
            if (browse.ShowDialog() != true)
                return;
            try
            {
                ConnectScanner(browse.Address, ScanStoreFactory.DefaultPort);
            }
            catch (Exception e)
            {
                ShowError("Connecting to " + browse.Address, e);
            }
        }

        /// <summary>
        /// The scanner's IScanStore over net.tcp; the tree holds its projects and its log files.
        /// </summary>
        public void ConnectScanner(string address, int port)
        {
            var binding = ScanStoreFactory.GetNetTcpBinding();
            var factory = new ChannelFactory<IScanStore>(binding, new EndpointAddress(ScanStoreFactory.GetServiceUrl(address, port, binding)));
            try
            {
                var store = factory.CreateChannel();
                var control = new ScanControlClient(address);
                var items = new BaseViewModel[] { new ProjectFolderViewModel(address, store, control), new LogFolderViewModel("Log files", control, store) };
                CloseScanner();
                _scannerFactory = factory;
                _scannerStore = store;
                SetSource(DataSource.Scanner, address, items);
            }
            catch
            {
                factory.Abort();
                throw;
            }
        }

        private void CloseScanner()
        {
            if (_scannerFactory != null)
                _scannerFactory.Abort();
            _scannerFactory = null;
            _scannerStore = null;
        }

        private void SetSource(DataSource source, string name, BaseViewModel[] items)
        {
            _source = source;
            _sourceName = source + ": " + name;
            _items = items;
            SelectedItem = null;
            OnPropertyChanged("SourceName");
            OnPropertyChanged("Items");
        }

        #endregion Data sources

        #region Commands on the selected items

        public bool OnCanCopyProjects()
        {
            return !ShowCancelButton && _source == DataSource.Scanner && Selected<ProjectViewModel>().Any();
        }

        /// <summary>
        /// Copies the selected projects from the scanner into the local data folder (asked for if
        /// none is open).
        /// </summary>
        public void OnCopyProjects()
        {
            if (!OnCanCopyProjects())
                return;
            if (_localStore == null)
            {
                var folder = ChooseFolder("Local data folder to copy to");
                if (folder == null)
                    return;
                OpenLocalStore(folder);
            }
            var projects = Selected<ProjectViewModel>().Select(p => p.ProjectInfo).ToList();
            var source = _scannerStore;
            var destination = _localStore;
            RunJob("Copy to PC", token =>
            {
                var failed = new List<string>();
                foreach (var project in projects)
                {
                    if (token.IsCancellationRequested)
                        return;
                    var progress = StartProgress(project.Name);
                    if (!destination.ImportProject(project.Id, source, StorageLocation.Internal, false, progress, token) && !token.IsCancellationRequested)
                        failed.Add(project.Name);
                }
                if (failed.Any())
                    throw new InvalidOperationException("Not copied (already on the PC?): " + string.Join(", ", failed));
            });
        }

        public bool OnCanExportE57()
        {
            return !ShowCancelButton && Selected<IE57Exportable>().Any();
        }

        /// <summary>
        /// One E57 file per station of the selected projects and stations, in the export folder.
        /// </summary>
        public void OnExportE57()
        {
            if (!OnCanExportE57() || ExportFolder() == null)
                return;
            var items = Selected<IE57Exportable>();
            RunJob("E57 export", token =>
            {
                foreach (var item in items)
                {
                    if (token.IsCancellationRequested)
                        return;
                    item.ExportE57(StartProgress(""), token);
                }
            });
        }

        public bool OnCanSaveReports()
        {
            return !ShowCancelButton && Selected<IPdfReportable>().Any();
        }

        /// <summary>
        /// Each selected item's own report: setup reports of a project, target reports of a
        /// station, and the report of a setup, target scan or traverse.
        /// </summary>
        public void OnSaveReports()
        {
            if (OnCanSaveReports())
                SaveReports(Selected<IPdfReportable>(), DefaultReportType);
        }

        public bool OnCanSaveTargetReports()
        {
            return !ShowCancelButton && Selected<IPdfReportable>().Any(e => ((BaseViewModel)e).IsTargetReporter);
        }

        public void OnSaveTargetReports()
        {
            if (OnCanSaveTargetReports())
                SaveReports(Selected<IPdfReportable>().Where(e => ((BaseViewModel)e).IsTargetReporter).ToList(), e => ResultType.Target);
        }

        private static ResultType? DefaultReportType(IPdfReportable item)
        {
            // A project has no default report and a station only target reports.
            if (item is ProjectViewModel)
                return ResultType.Setup;
            if (item is StationViewModel)
                return ResultType.Target;
            return null;
        }

        private void SaveReports(List<IPdfReportable> items, Func<IPdfReportable, ResultType?> type)
        {
            var folder = ExportFolder();
            if (folder == null)
                return;
            // One job at a time also keeps the static PdfReportGenerator to one report at a time.
            RunJob("PDF reports", token =>
            {
                var progress = StartProgress("");
                progress.ResetProgress(items.Count);
                foreach (var item in items)
                {
                    if (token.IsCancellationRequested)
                        return;
                    SaveReport(item, type(item), folder);
                    progress.SetTaskProgress(progress.TaskProgress + 1);
                }
            });
        }

        private static void SaveReport(IPdfReportable item, ResultType? type, string folder)
        {
            var document = item.GeneratePdfReport(type);
            // Null: the item has no report of that type.
            if (document != null)
                document.Save(Path.Combine(folder, item.Filename(type) + ".pdf"));
        }

        public bool OnCanResetScaleFactor()
        {
            return !ShowCancelButton && SelectedItem != null && SelectedItem.HasScaleFactor;
        }

        /// <summary>
        /// Resets the environmental scale factor of the selected project, station or scan.
        /// </summary>
        public void OnResetScaleFactor()
        {
            if (!OnCanResetScaleFactor())
                return;
            try
            {
                SelectedItem.ResetScaleFactor();
                Status = "Scale factor reset";
            }
            catch (Exception e)
            {
                ShowError("Resetting the scale factor", e);
            }
        }

        /// <summary>
        /// The topmost checked items of type T (a checked item stands for its checked children),
        /// or else the selected item if it is a T.
        /// </summary>
        private List<T> Selected<T>() where T : class
        {
            var found = new List<T>();
            Collect(_items, found);
            if (!found.Any() && SelectedItem is T)
                found.Add(SelectedItem as T);
            return found;
        }

        private static void Collect<T>(IEnumerable<BaseViewModel> items, List<T> found) where T : class
        {
            if (items == null)
                return;
            foreach (var item in items.Where(e => e != null))
            {
                if (item.IsSelected && item is T)
                    found.Add(item as T);
                else
                    Collect(item.Items, found);
            }
        }

        #endregion Commands on the selected items

        #region Export folder and licences

        /// <summary>
        /// The export folder from the settings, asked for (and saved) when it is not set or gone;
        /// null if the user cancels.
        /// </summary>
        private static string ExportFolder()
        {
            if (string.IsNullOrEmpty(Settings.Default.ExportPath) || !Directory.Exists(Settings.Default.ExportPath))
            {
                var folder = ChooseFolder("Export folder for E57 files and PDF reports");
                if (folder == null)
                    return null;
                Settings.Default.ExportPath = folder;
                Settings.Default.Save();
            }
            return Settings.Default.ExportPath;
        }

        public void OnLicenses()
        {
            var licenses = new Licenses { Owner = Application.Current.MainWindow };
            licenses.LicenseText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LicenseFile));
            // LicenseText raises no change, and the dialog bound it in its constructor.
            licenses.Tb.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            licenses.ShowDialog();
        }

        #endregion Export folder and licences

        #region Background job

        public bool OnCanCancel()
        {
            return ShowCancelButton && !_cancellation.IsCancellationRequested;
        }

        public void OnCancel()
        {
            if (!OnCanCancel())
                return;
            _cancellation.Cancel();
            Status = "Cancelling ...";
        }

        /// <summary>
        /// A fresh progress for the next step of the job; the status bar shows it.
        /// </summary>
        private Progress StartProgress(string info)
        {
            var progress = new Progress();
            progress.Info = info;
            _progress = progress;
            return progress;
        }

        private void RunJob(string name, Action<CancellationToken> work)
        {
            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            var dispatcher = Dispatcher.CurrentDispatcher;
            _progress = null;
            ShowCancelButton = true;
            Status = name + " ...";
            var progressTimer = new Timer(e => ShowProgress(), null, 250, 250);
            Job = RunOnStaThread(() =>
            {
                try
                {
                    work(token);
                    Status = name + (token.IsCancellationRequested ? " cancelled" : " done");
                }
                catch (Exception e)
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0, "{0}: {1}", name, e);
                    Status = name + (token.IsCancellationRequested ? " cancelled" : " failed: " + e.Message);
                }
                finally
                {
                    progressTimer.Dispose();
                    ShowProgress();
                    // Cleared here on the worker: MainWindow.OnClosed waits for it on the UI thread.
                    ShowCancelButton = false;
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(RequeryCommands));
                }
            });
        }

        /// <summary>
        /// Runs the job on a background STA thread: WPF creates UI elements only on STA threads,
        /// and the traverse reports draw their plot with WPF shapes.
        /// </summary>
        private static Task RunOnStaThread(Action job)
        {
            var done = new TaskCompletionSource<object>();
            var thread = new Thread(() => { job(); done.SetResult(null); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return done.Task;
        }

        private void ShowProgress()
        {
            OnPropertyChanged("ProgressPercent");
            OnPropertyChanged("ProgressText");
        }

        private static void RequeryCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion Background job

        #region Dialogs

        private static string ChooseFolder(string description)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = description })
            {
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        private void ShowError(string what, Exception e)
        {
            Tracer.TraceEvent(TraceEventType.Error, 0, "{0}: {1}", what, e);
            Status = what + " failed: " + e.Message;
            MessageBox.Show(e.Message, what);
        }

        #endregion Dialogs

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
