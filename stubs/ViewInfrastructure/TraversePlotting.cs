// Stand-in for View.Infrastructure's traverse plot model and geometry (outside code): the plot
// items built from the back end's traverse stations, and the world-to-canvas transform that
// XGraphicsTraversePlotter (PDF) and CanvasTraversePlotter (WPF) share.
using System;
using System.Collections.Generic;
using System.Linq;
using Alrinor.Scanning.Data;

namespace Alrinor.Scanning.View.Infrastructure
{
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;

    public enum ShapeType
    {
        Circle,
        Triangle
    }

    /// <summary>
    /// A point to plot in world coordinates (X east, Y north).
    /// </summary>
    public class PlotablePoint
    {
        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>True when the point has usable coordinates.</summary>
        public bool IsValid { get; set; }
        public bool IsControlPoint { get; set; }
        public bool IsStationPoint { get; set; }
    }

    /// <summary>
    /// One traverse station as the plot sees it: its own point, the foresight and the sideshots.
    /// </summary>
    public class StationItem
    {
        public int StationIndex { get; set; }
        public PlotablePoint Station { get; set; }
        public PlotablePoint Foresight { get; set; }
        public List<PlotablePoint> Sideshots { get; set; } = new List<PlotablePoint>();
    }

    public static class StationItemExtensions
    {
        // The plot does not show the traverse state.
        public static StationItem ToStationItem(this ITraverseStation station, TraverseState state)
        {
            var item = new StationItem
            {
                StationIndex = station.StationIndex,
                Station = ToPlotable(station.StationPoint?.Name, station.StationPoint?.Easting, station.StationPoint?.Northing),
            };
            item.Station.IsStationPoint = true;
            // A station that may be opened stands on a known point.
            item.Station.IsControlPoint = station.AllowOpen;
            // Only the last station's foresight is a point of its own (the traverse closes on it);
            // the other foresights are the next station.
            if (station.IsLastStation && station.Foresight != null)
            {
                item.Foresight = ToPlotable(station.Foresight.Name, station.Foresight.Easting, station.Foresight.Northing);
                item.Foresight.IsControlPoint = true;
            }
            if (station.Sideshots != null)
            {
                foreach (var sideshot in station.Sideshots)
                    item.Sideshots.Add(ToPlotable(sideshot.Name, sideshot.Easting, sideshot.Northing));
            }
            return item;
        }

        static PlotablePoint ToPlotable(string name, double? easting, double? northing)
        {
            bool valid = easting.HasValue && northing.HasValue && !double.IsNaN(easting.Value) && !double.IsNaN(northing.Value);
            return new PlotablePoint
            {
                Name = name,
                X = valid ? easting.Value : 0,
                Y = valid ? northing.Value : 0,
                IsValid = valid,
                IsVisible = valid
            };
        }
    }

    /// <summary>
    /// Plot options; the flags choose which parts of the traverse are shown.
    /// </summary>
    public class StationPlotOptions
    {
        public StationPlotOptions(Size size, double zoomFactor, bool showForesights, bool showSideshots, bool showLines, bool showLabels)
        {
            Size = size;
            ZoomFactor = zoomFactor;
            ShowForesights = showForesights;
            ShowSideshots = showSideshots;
            ShowLines = showLines;
            ShowLabels = showLabels;
        }

        public Size Size { get; private set; }
        public double ZoomFactor { get; private set; }
        public bool ShowForesights { get; private set; }
        public bool ShowSideshots { get; private set; }
        public bool ShowLines { get; private set; }
        public bool ShowLabels { get; private set; }
    }

    /// <summary>
    /// Plot geometry: the world bounding box of the visible points is scaled to fit
    /// PlotWidth x PlotHeight (times ZoomFactor) and its middle (Origin) is put at Center.
    /// North is up on the canvas.
    /// </summary>
    public abstract class TraversePlotterBase
    {
        public double ZoomFactor { get; set; } = 1;
        public double PlotWidth { get; set; }
        public double PlotHeight { get; set; }
        public double Scale { get; set; } = 1;
        public Point Center { get; set; }
        public Point Origin { get; set; }
        public double ShapeSize { get; set; } = 20;

        public abstract void Draw(IEnumerable<StationItem> stations, StationPlotOptions options);

        public IEnumerable<PlotablePoint> GetPoints(IEnumerable<StationItem> stations, StationPlotOptions options)
        {
            foreach (var station in stations)
            {
                yield return station.Station;
                if (station.Foresight != null)
                {
                    station.Foresight.IsVisible = station.Foresight.IsValid && options.ShowForesights;
                    yield return station.Foresight;
                }
                foreach (var sideshot in station.Sideshots)
                {
                    sideshot.IsVisible = sideshot.IsValid && options.ShowSideshots;
                    yield return sideshot;
                }
            }
        }

        /// <summary>
        /// Station to next station, and from each station to its foresight and sideshots; only
        /// lines whose two ends are visible.
        /// </summary>
        public IEnumerable<Tuple<PlotablePoint, PlotablePoint>> GetPlotLines(IEnumerable<StationItem> stations, StationPlotOptions options)
        {
            var lines = new List<Tuple<PlotablePoint, PlotablePoint>>();
            if (!options.ShowLines)
                return lines;
            var items = stations.OrderBy(s => s.StationIndex).ToArray();
            // GetPoints sets the visibility of foresights and sideshots.
            GetPoints(items, options).ToArray();
            for (int i = 0; i < items.Length; i++)
            {
                if (i + 1 < items.Length)
                    lines.Add(Tuple.Create(items[i].Station, items[i + 1].Station));
                if (items[i].Foresight != null)
                    lines.Add(Tuple.Create(items[i].Station, items[i].Foresight));
                lines.AddRange(items[i].Sideshots.Select(s => Tuple.Create(items[i].Station, s)));
            }
            return lines.Where(l => l.Item1.IsVisible && l.Item2.IsVisible).ToArray();
        }

        /// <summary>
        /// Lower-left and upper-right world corners of the visible points.
        /// </summary>
        public Point[] CalculateCorners(IEnumerable<PlotablePoint> points)
        {
            var visible = points.Where(p => p.IsVisible).ToArray();
            if (visible.Length == 0)
                return new[] { new Point(0, 0), new Point(0, 0) };
            return new[]
            {
                new Point(visible.Min(p => p.X), visible.Min(p => p.Y)),
                new Point(visible.Max(p => p.X), visible.Max(p => p.Y))
            };
        }

        /// <summary>
        /// Canvas units per world unit, so that the bounding box fits the plot area; a single point
        /// (no extent) gets scale 1.
        /// </summary>
        public double CalculateScale(Point[] corners)
        {
            double dx = corners[1].X - corners[0].X;
            double dy = corners[1].Y - corners[0].Y;
            double scale;
            if (dx <= 0 && dy <= 0)
                scale = 1;
            else if (dx <= 0)
                scale = PlotHeight / dy;
            else if (dy <= 0)
                scale = PlotWidth / dx;
            else
                scale = Math.Min(PlotWidth / dx, PlotHeight / dy);
            return scale * ZoomFactor;
        }

        /// <summary>
        /// The world point shown at Center: the middle of the bounding box.
        /// </summary>
        public Point SetOrigin(Point[] corners)
        {
            return new Point((corners[0].X + corners[1].X) / 2, (corners[0].Y + corners[1].Y) / 2);
        }

        public Point ToCanvasPosition(PlotablePoint point)
        {
            return new Point(Center.X + (point.X - Origin.X) * Scale, Center.Y - (point.Y - Origin.Y) * Scale);
        }
    }
}
