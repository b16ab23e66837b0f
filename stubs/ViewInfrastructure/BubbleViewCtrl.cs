// Stand-in for View.Infrastructure's BubbleViewCtrl (outside code), the 3D panorama ("bubble")
// renderer. This plain stand-in keeps the properties the views bind to and shows the full-sphere
// canvas flat instead of rendering it in 3D.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alrinor.Scanning.Data;

namespace Alrinor.Scanning.View.Infrastructure
{
    public class BubbleViewCtrl : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(byte[]), typeof(BubbleViewCtrl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Direction), typeof(BubbleViewCtrl));
        public static readonly DependencyProperty ViewDirectionProperty = DependencyProperty.Register("ViewDirection", typeof(Direction), typeof(BubbleViewCtrl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(BubbleViewCtrl),
            new FrameworkPropertyMetadata(1.0));

        public byte[] Data { get { return (byte[])GetValue(DataProperty); } set { SetValue(DataProperty, value); } }
        public Direction Center { get { return (Direction)GetValue(CenterProperty); } set { SetValue(CenterProperty, value); } }
        public Direction ViewDirection { get { return (Direction)GetValue(ViewDirectionProperty); } set { SetValue(ViewDirectionProperty, value); } }
        public double Zoom { get { return (double)GetValue(ZoomProperty); } set { SetValue(ZoomProperty, value); } }

        protected override void OnRender(DrawingContext dc)
        {
            if (Data == null || Data.Length == 0)
                return;
            var bitmap = BitmapFrame.Create(new System.IO.MemoryStream(Data), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            dc.DrawImage(bitmap, new Rect(RenderSize));
        }
    }
}
