// Stand-in for View.Infrastructure's Arrow shape (outside code): a line from (X1,Y1) to (X2,Y2)
// with an open head at the end, HeadWidth back from the tip and HeadHeight to each side.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Alrinor.Scanning.View.Infrastructure
{
    public class Arrow : Shape
    {
        public static readonly DependencyProperty X1Property = Register("X1");
        public static readonly DependencyProperty Y1Property = Register("Y1");
        public static readonly DependencyProperty X2Property = Register("X2");
        public static readonly DependencyProperty Y2Property = Register("Y2");
        public static readonly DependencyProperty HeadWidthProperty = Register("HeadWidth");
        public static readonly DependencyProperty HeadHeightProperty = Register("HeadHeight");

        static DependencyProperty Register(string name)
        {
            return DependencyProperty.Register(name, typeof(double), typeof(Arrow),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        public double X1 { get { return (double)GetValue(X1Property); } set { SetValue(X1Property, value); } }
        public double Y1 { get { return (double)GetValue(Y1Property); } set { SetValue(Y1Property, value); } }
        public double X2 { get { return (double)GetValue(X2Property); } set { SetValue(X2Property, value); } }
        public double Y2 { get { return (double)GetValue(Y2Property); } set { SetValue(Y2Property, value); } }
        public double HeadWidth { get { return (double)GetValue(HeadWidthProperty); } set { SetValue(HeadWidthProperty, value); } }
        public double HeadHeight { get { return (double)GetValue(HeadHeightProperty); } set { SetValue(HeadHeightProperty, value); } }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // The angle points from the tip back to the start, so both head points lie behind the tip.
                var angle = Math.Atan2(Y1 - Y2, X1 - X2);
                var sin = Math.Sin(angle);
                var cos = Math.Cos(angle);
                var end = new Point(X2, Y2);
                var left = new Point(X2 + HeadWidth * cos - HeadHeight * sin, Y2 + HeadWidth * sin + HeadHeight * cos);
                var right = new Point(X2 + HeadWidth * cos + HeadHeight * sin, Y2 + HeadWidth * sin - HeadHeight * cos);

                var geometry = new StreamGeometry();
                using (var ctx = geometry.Open())
                {
                    ctx.BeginFigure(new Point(X1, Y1), false, false);
                    ctx.LineTo(end, true, false);
                    ctx.BeginFigure(left, false, false);
                    ctx.LineTo(end, true, false);
                    ctx.LineTo(right, true, false);
                }
                geometry.Freeze();
                return geometry;
            }
        }
    }
}
