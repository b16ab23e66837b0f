/*
 * Draws a traverse on a canvas using the plotter held by the bound TraverseViewModel. It redraws
 * when the data context, the view model's zoom or traverse items, or the control size change.
 * Mouse handlers drag the plot by writing the view model's Pan while pan mode is on.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrinor.Scanning.View.Infrastructure;

namespace ScanStore.View
{
	public partial class TraversePlotView : UserControl
	{
		private TraverseViewModel _viewModel;
		private Point? _panStart;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TraversePlotView()
		{
			this.InitializeComponent();
			DataContextChanged += OnDataContextChanged;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Unsubscribing from the previous view model keeps it from triggering redraws after
			// the context is replaced.
			if (_viewModel != null)
				_viewModel.PropertyChanged -= OnViewModelChanged;
			_viewModel = DataContext as TraverseViewModel;
			if (_viewModel != null)
				_viewModel.PropertyChanged += OnViewModelChanged;
			Plot();
		}

		private void OnViewModelChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ZoomFactor" || e.PropertyName == "TraverseItems")
				Plot();
		}

		private void OnPlotChanged(object sender, SizeChangedEventArgs e)
		{
			Plot();
		}

		/// <summary>
		/// The view model's plotter draws its stations on the canvas, sized to the plot area.
		/// </summary>
		private void Plot()
		{
			var area = (FrameworkElement)canvas.Parent;
			// With no view model, or until layout gives the canvas's parent a positive size, the
			// canvas is emptied instead of drawn.
			if (_viewModel == null || area.ActualWidth <= 0 || area.ActualHeight <= 0)
			{
				canvas.Children.Clear();
				return;
			}
			_viewModel.TraversePlotter.Canvas = canvas;
			_viewModel.TraversePlotter.Draw(_viewModel.TraverseItems,
				new StationPlotOptions(new Size(area.ActualWidth, area.ActualHeight), _viewModel.ZoomFactor, true, true, true, true));
		}

		private void OnPanStart(object sender, MouseButtonEventArgs e)
		{
			if (_viewModel == null || !_viewModel.PanMode)
				return;
			var position = e.GetPosition((IInputElement)sender);
			// The start point stores the pointer minus the current pan, so moving adds only the
			// drag distance. With Pan (10,5) and a press at (100,100), the start is (90,95), and a
			// move to (120,110) sets Pan to (30,15).
			_panStart = new Point(position.X - _viewModel.Pan.X, position.Y - _viewModel.Pan.Y);
			((UIElement)sender).CaptureMouse();
		}

		private void OnPanMove(object sender, MouseEventArgs e)
		{
			if (_panStart == null || _viewModel == null)
				return;
			var position = e.GetPosition((IInputElement)sender);
			_viewModel.Pan = new Point(position.X - _panStart.Value.X, position.Y - _panStart.Value.Y);
		}

		private void OnPanEnd(object sender, MouseButtonEventArgs e)
		{
			_panStart = null;
			((UIElement)sender).ReleaseMouseCapture();
		}
	}
}
