/*
 * Code-behind for the main window. It binds the window to a MainViewModel, expands project folders
 * in the tree, forwards the tree selection and ties cancellation to shutdown. On close, the
 * Closing handler asks the view model to cancel running work but lets the close go ahead. The
 * OnClosed override then waits until ShowCancelButton turns false, and only after that does the
 * base call raise Closed. Changes to Items start the expansion pass through PropertyChanged.
 */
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
    public partial class MainWindow : Window, System.Windows.Markup.IComponentConnector {

        #region Fields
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
            // e.Cancel is left untouched, so the window still closes while the view model's
            // cancellation runs.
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
            // Other property names are ignored.
            if (e.PropertyName != "Items")
                return;

            if (_viewModel.Items != null)
            {
                foreach (var item in _viewModel.Items)
                {
                    if (item is ProjectFolderViewModel)
                    {
                        // Only root-level items are looked up, through the tree's own generator.
                        // ContainerFromItem returns null while a container has not been generated
                        // yet, and such items are skipped rather than expanded.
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
            // The as cast gives null when nothing is selected or the selection is not a
            // BaseViewModel, and that null clears the view model's selection.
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
            // Polls every 500 ms on the window's thread, blocking it until the view model stops
            // showing the cancel button. The Closed event, and with it the OnClosed handler's
            // trace, comes only after that.
            while (_viewModel.ShowCancelButton)
            {
                Tracer.TraceInformation("OnClosed: Cancelling...");
                Thread.Sleep(500);
            }
            base.OnClosed(e);
        }

        #endregion Overrides of Window
    }
}
