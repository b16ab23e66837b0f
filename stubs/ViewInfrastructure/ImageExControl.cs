// Stand-in for View.Infrastructure's ImageExControl (outside code): shows a Preview's bitmap
// scaled to fit, and reports clicks, double-clicks and wheel turns through commands. The command
// parameter is a System.Windows.Point holding the position as a fraction (0 to 1) of the picture's
// width and height, which the view models scale by the preview window's DeltaAz and DeltaEl.
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alrinor.Scanning.Data;

namespace Alrinor.Scanning.View.Infrastructure
{
    using Point = System.Windows.Point;

    public class ImageExControl : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty PreviewProperty = DependencyProperty.Register("Preview", typeof(Preview), typeof(ImageExControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, (d, e) => ((ImageExControl)d)._bitmap = ToBitmap(e.NewValue as Preview)));
        public static readonly DependencyProperty ViewClickCommandProperty = DependencyProperty.Register("ViewClickCommand", typeof(ICommand), typeof(ImageExControl));
        public static readonly DependencyProperty ViewDoubleClickCommandProperty = DependencyProperty.Register("ViewDoubleClickCommand", typeof(ICommand), typeof(ImageExControl));
        public static readonly DependencyProperty MouseWheelCommandProperty = DependencyProperty.Register("MouseWheelCommand", typeof(ICommand), typeof(ImageExControl));

        private BitmapSource _bitmap;
        private Rect _imageRect;

        public ImageExControl()
        {
            // A background makes the whole area hit-testable for the mouse.
            Background = Brushes.Transparent;
        }

        public Preview Preview { get { return (Preview)GetValue(PreviewProperty); } set { SetValue(PreviewProperty, value); } }
        public ICommand ViewClickCommand { get { return (ICommand)GetValue(ViewClickCommandProperty); } set { SetValue(ViewClickCommandProperty, value); } }
        public ICommand ViewDoubleClickCommand { get { return (ICommand)GetValue(ViewDoubleClickCommandProperty); } set { SetValue(ViewDoubleClickCommandProperty, value); } }
        public ICommand MouseWheelCommand { get { return (ICommand)GetValue(MouseWheelCommandProperty); } set { SetValue(MouseWheelCommandProperty, value); } }

        /// <summary>
        /// Decodes the preview's bitmap bytes (a BMP); no preview or no data shows nothing.
        /// </summary>
        internal static BitmapSource ToBitmap(Preview preview)
        {
            if (preview == null || preview.Data == null || preview.Data.Length == 0)
                return null;
            return BitmapFrame.Create(new MemoryStream(preview.Data), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Background, null, new Rect(RenderSize));
            _imageRect = Rect.Empty;
            if (_bitmap == null || _bitmap.PixelWidth == 0 || _bitmap.PixelHeight == 0)
                return;
            // Uniform fit, centred.
            double scale = System.Math.Min(ActualWidth / _bitmap.PixelWidth, ActualHeight / _bitmap.PixelHeight);
            double w = _bitmap.PixelWidth * scale, h = _bitmap.PixelHeight * scale;
            _imageRect = new Rect((ActualWidth - w) / 2, (ActualHeight - h) / 2, w, h);
            dc.DrawImage(_bitmap, _imageRect);
        }

        /// <summary>
        /// Control position to fraction of the image's width and height, or null outside the image.
        /// </summary>
        private Point? ToImageFraction(Point position)
        {
            if (_imageRect.IsEmpty || !_imageRect.Contains(position))
                return null;
            return new Point((position.X - _imageRect.X) / _imageRect.Width, (position.Y - _imageRect.Y) / _imageRect.Height);
        }

        private static void Execute(ICommand command, Point? position)
        {
            if (command != null && position.HasValue && command.CanExecute(position.Value))
                command.Execute(position.Value);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Execute(e.ClickCount == 2 ? ViewDoubleClickCommand : ViewClickCommand, ToImageFraction(e.GetPosition(this)));
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Execute(MouseWheelCommand, ToImageFraction(e.GetPosition(this)));
        }
    }
}
