// Stand-in for View.Infrastructure's CanvasTraversePlotter (outside code): draws the traverse plot
// on a WPF Canvas with the shared TraversePlotterBase geometry.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Alrinor.Scanning.View.Infrastructure
{
    using Point = System.Windows.Point;

    public class CanvasTraversePlotter : TraversePlotterBase
    {
        /// <summary>
        /// The canvas drawn on; Draw does nothing while it is null.
        /// </summary>
        public Canvas Canvas { get; set; }

        public override void Draw(IEnumerable<StationItem> stations, StationPlotOptions options)
        {
            if (Canvas == null)
                return;
            Canvas.Children.Clear();
            var stationsArr = stations as StationItem[] ?? stations.ToArray();
            if (!stationsArr.Any())
                return;

            ZoomFactor = options.ZoomFactor;
            var points = GetPoints(stationsArr, options).ToArray();
            PlotWidth = options.Size.Width - 2 * ShapeSize;
            PlotHeight = options.Size.Height - 2 * ShapeSize;
            Center = new Point(options.Size.Width / 2, options.Size.Height / 2);
            var corners = CalculateCorners(points);
            Scale = CalculateScale(corners);
            Origin = SetOrigin(corners);

            foreach (var line in GetPlotLines(stationsArr, options))
            {
                var start = ToCanvasPosition(line.Item1);
                var end = ToCanvasPosition(line.Item2);
                var arrow = new Arrow { X1 = start.X, Y1 = start.Y, X2 = end.X, Y2 = end.Y, Stroke = Brushes.Black, StrokeThickness = 1, HeadWidth = 10, HeadHeight = 5 };
                if (!line.Item1.IsStationPoint || !line.Item2.IsStationPoint)
                    arrow.StrokeDashArray = new DoubleCollection { 6, 2 };
                Canvas.Children.Add(arrow);
            }

            foreach (var point in points.Where(p => p.IsVisible))
            {
                var pos = ToCanvasPosition(point);
                Shape shape;
                if (point.IsControlPoint)
                {
                    var h = ShapeSize * System.Math.Sqrt(3) / 2;
                    shape = new Polygon { Points = new PointCollection { new Point(0, h), new Point(ShapeSize, h), new Point(ShapeSize / 2, 0) } };
                    Canvas.SetTop(shape, pos.Y - 2 * h / 3);
                }
                else
                {
                    shape = new Ellipse { Width = ShapeSize, Height = ShapeSize };
                    Canvas.SetTop(shape, pos.Y - ShapeSize / 2);
                }
                shape.Stroke = Brushes.Black;
                shape.StrokeThickness = 1;
                Canvas.SetLeft(shape, pos.X - ShapeSize / 2);
                Canvas.Children.Add(shape);

                if (options.ShowLabels && point.IsValid)
                {
                    var label = new TextBlock { Text = point.Name };
                    Canvas.SetLeft(label, pos.X + 0.6 * ShapeSize);
                    Canvas.SetTop(label, pos.Y - ShapeSize);
                    Canvas.Children.Add(label);
                }
            }
        }
    }
}
