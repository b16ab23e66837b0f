using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Alrinor.Scanning.View.Model;

namespace ScanStore.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public class MainWindow : Window, System.Windows.Markup.IComponentConnector {

        #region Fields
        internal MainWindow wnd;
        internal System.Windows.Controls.Primitives.StatusBar sb;
        internal System.Windows.Controls.TextBlock tbStatus;
        internal System.Windows.Controls.TextBlock tb;
        internal System.Windows.Controls.ProgressBar pb;
        internal System.Windows.Controls.Label lb;
        internal System.Windows.Controls.TreeView tv;
        private bool _contentLoaded;

        protected TraceSource Tracer = new TraceSource("DataCopy");
        private readonly MainViewModel _viewModel = new MainViewModel();
        #endregion Fields

        #region Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MainWindow()
        {
          InitializeComponent();
            ViewEnvironment.Init();
            DataContext = _viewModel;

            _viewModel.PropertyChanged += OnPropertyChanged;
            Closing += OnClosing;
            Closed += OnClosed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (_viewModel.OnCanCancel())
            {
                Tracer.TraceInformation("OnClosing: Cancel...");
                _viewModel.OnCancel();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClosed(object sender, EventArgs e)
        {
            Tracer.TraceInformation("OnClosed");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Items")
                return;

            if (_viewModel.Items != null)
            {
                foreach (var item in _viewModel.Items)
                {
                    if (item is ProjectFolderViewModel)
                    {
                        var tvItem = tv.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                        if (tvItem != null)
                            tvItem.IsExpanded = true;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectedTreeItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _viewModel.SelectedItem = tv.SelectedItem as BaseViewModel;
        }
        #endregion Members

        #region Overrides of Window

        /// <summary>
        /// Called when the <see cref="M:System.Windows.Window.Close"/> method is called on this instance.
        /// </summary>
        /// <param name="e">The data for the cancelable event.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Called when the <see cref="E:System.Windows.Window.Closed"/> event is raised for this instance.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosed(EventArgs e)
        {
            while (_viewModel.ShowCancelButton)
            {
                Tracer.TraceInformation("OnClosed: Cancelling...");
                Thread.Sleep(500);
            }
            base.OnClosed(e);
        }

        #endregion Overrides of Window

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            #pragma warning disable 1591
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PxxDataCopy;component/mainwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\MainWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
            #pragma warning restore 1591
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            int connectionIdint;
            System.Int32.TryParse(connectionId.ToString(), out connectionIdint);
            switch (connectionIdint)
            {
            case 1:
            
            #line 10 "..\..\MainWindow.xaml"
            this.wnd = ((MainWindow)(target));
            
            #line default
            #line hidden
            return;
            case 2:
            this.sb = ((System.Windows.Controls.Primitives.StatusBar)(target));
            return;
            case 3:
            this.tbStatus = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 4:
            this.tb = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.pb = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 6:
            this.lb = ((System.Windows.Controls.Label)(target));
            return;
            case 7:
            this.tv = ((System.Windows.Controls.TreeView)(target));
            
            #line 98 "..\..\MainWindow.xaml"
            this.tv.SelectedItemChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.OnSelectedTreeItemChanged);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}
