/*
 * Sets up the application and draws station traverse plots into PDFsharp graphics. On startup it
 * sets the font resolver, allows only one running instance through a named mutex, and configures
 * the unit converters. The plotter fits the plot to the page width, asks its base class for scale
 * and origin, then draws point shapes and labels first and the connecting arrows last. Two
 * extension methods turn arrows and triangles into plain PDFsharp lines and polygons. TicToc
 * measures elapsed milliseconds between a Tic and a Toc call.
 */
using System;
using Alrinor.Scanning.View.Infrastructure;
using System.Threading;
using System.Windows;
using ScanStore.View;

namespace ScanStore.View{
  using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.Xml.Serialization;


    using PdfSharp.Drawing;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
  {
    /// <summary>
    /// Held in a static field so the mutex stays referenced while the application runs.
    /// </summary>
    static Mutex myMutex;
    protected override void OnStartup(StartupEventArgs e){
      bool onlyInstance = true;
      // PDFsharp 6 needs a font resolver before the report fonts are created.
      PdfSharp.Fonts.GlobalFontSettings.FontResolver = new DataCopy.SystemFontResolver();
      
      // The mutex is requested as initially owned; onlyInstance comes back false when another
      // process already holds a mutex with this name, and startup then stops.
      myMutex = new Mutex(true, "Alrinor DATA Copy Tool Mutext", out onlyInstance);
      if(!onlyInstance){
        MessageBox.Show("Another instance of the Data Copy Tool is already running.", "Error");
        this.Shutdown();
        return;
      }
      Converters.NoUnit.Decimals = 4;
      Converters.Temperature.Decimals = 1;
      // The identity lambdas mean temperature, pressure and distance show exactly the stored
      // value; only the number of decimals differs per converter.
      Converters.Temperature.TransfromFromSI = c => c;
      Converters.Temperature.TransfromToSI = c => c;
      Converters.Pressure.Decimals = 2;
      Converters.Pressure.TransfromFromSI = c => c;
      Converters.Pressure.TransfromToSI = c => c;
      Converters.Distance.Decimals = 4;
      Converters.Distance.TransfromFromSI = c => c;
      Converters.Distance.TransfromToSI = c => c;
      base.OnStartup(e);
    }
      }

    public class XGraphicsTraversePlotter : TraversePlotterBase {
      private XGraphics Graphic { get; set; }
      public XGraphicsTraversePlotter(XGraphics gfx){
        Graphic = gfx;
      }
      public override void Draw(IEnumerable<StationItem> stations, StationPlotOptions options){
        ZoomFactor = options.ZoomFactor;

        // An array is reused as is, so the sequence is enumerated only once.
        StationItem[] stationsArr = stations as StationItem[] ?? stations.ToArray();
        if(!stationsArr.Any()){
          return;
        }

        PlotablePoint[] points = GetPoints(stationsArr, options).ToArray();

        // For a Size.Width of 800: width 720, height 540 (4:3), PlotWidth 600 and PlotHeight 460.
        // The translation by (60, 40) then leaves margins for labels and arrow heads.
        double width  	= options.Size.Width -40 - 40 ;
        double height 	= 3 * width / 4 ;
        PlotWidth       = width  - 20 - 100; // make sure all elements will fit on canvas when zoom is 100%
        PlotHeight      = height - 20 - 60;
        Graphic.TranslateTransform(60, 40);

        Center = new Point(PlotWidth / 2, PlotHeight / 2);

        // Corners, scale and origin are all computed from the points before any point is placed on
        // the canvas.
        Point[] corners = CalculateCorners(points);
        Scale = CalculateScale(corners);
        Origin = SetOrigin(corners);

        // Hidden points are skipped entirely. Only valid points get a label. Control points are
        // drawn as triangles and all others as circles.
        foreach (PlotablePoint point in points){
          if (!point.IsVisible){
            continue;
          }

          Point pos = ToCanvasPosition(point);

          if (point.IsValid){
            PlotLabel(pos, point.Name);
          }

          PlotShape(pos, point.IsControlPoint ? ShapeType.Triangle : ShapeType.Circle);
        }

        IEnumerable<Tuple<PlotablePoint, PlotablePoint>> lines = GetPlotLines(stationsArr, options);
        foreach (Tuple<PlotablePoint, PlotablePoint> line in lines){
          Point start = ToCanvasPosition(line.Item1);
          Point end = ToCanvasPosition(line.Item2);

          // A line is dashed as soon as either end is not a station point.
          bool dashed = !line.Item1.IsStationPoint || !line.Item2.IsStationPoint;
          PlotArrow(start, end, dashed);
        }
      }

      protected void PlotArrow(Point start, Point end, bool dashed = false){
        var arrow = new Arrow(){
          X1 = start.X, Y1 = start.Y,
          X2 = end.X, Y2 = end.Y,
          Stroke = Brushes.Black,
          StrokeThickness = 1,
          HeadWidth = 10.0,
          HeadHeight = 5.0
        };

        var pen = new XPen(XColors.Black, arrow.StrokeThickness);
        if (dashed){
          pen.DashStyle = XDashStyle.Custom;
          // Dashes of 6 units and gaps of 2 units.
          pen.DashPattern = new double[] { 3*2, 1*2 };
        }

        Graphic.DrawArrow(arrow, pen);
      }

      protected void PlotShape(Point pos, ShapeType shapeType){
        switch (shapeType){
          case ShapeType.Triangle: Graphic.DrawTriangle(new XPen(XColors.Black, 1), new XPoint(pos.X, pos.Y), 20); break;
          // The circle has diameter 20 and is centred on pos, the same size as the triangle.
          case ShapeType.Circle: Graphic.DrawEllipse(new XPen(XColors.Black, 1), pos.X - 10, pos.Y - 10, 20, 20); break;
          default: throw new Exception("Unknown ShapeType");
        }
      }

      protected void PlotLabel(Point pos, String name){
        // The label starts right of the shape at 0.6 × ShapeSize and is raised by 8 units.
        XPoint point = new XPoint(pos.X + 1.2 * ShapeSize / 2, pos.Y -8);
        Graphic.DrawString(name, new XFont("Arial", 20, XFontStyleEx.Regular, new XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode, PdfSharp.Pdf.PdfFontEmbedding.Default)), XBrushes.Black, point);
      }
    }

    public static class XGraphicsExtensions
      {
      public static void DrawArrow(this XGraphics gfx, Arrow arrow, XPen pen){
        // The angle points from the tip back toward the start. Example: (0,0)→(10,0) gives angle
        // π, and with head 10 by 5 the wing ends fall at (0,−5) and (0,5).
        var angle = Math.Atan2(arrow.Y1 - arrow.Y2, arrow.X1 - arrow.X2);
        var sin = Math.Sin(angle);
        var cos = Math.Cos(angle);
        Point start = new Point(arrow.X1, arrow.Y1);
        Point end = new Point(arrow.X2, arrow.Y2);
        Point left = new Point(arrow.X2 + arrow.HeadWidth * cos - arrow.HeadHeight * sin, arrow.Y2 + arrow.HeadWidth * sin + arrow.HeadHeight * cos);
        Point right = new Point(arrow.X2 + arrow.HeadWidth * cos + arrow.HeadHeight * sin, arrow.Y2 - arrow.HeadHeight * cos + arrow.HeadWidth * sin);

        gfx.DrawLine(pen, start.X, start.Y, end.X, end.Y);
        gfx.DrawLine(pen, end.X, end.Y, left.X, left.Y);
        gfx.DrawLine(pen, end.X, end.Y, right.X, right.Y);
      }

      /// <summary>
      /// Draws an equilateral triangle with side size, centred on its centroid: the base sits
      /// size/(2√3) below position and the apex size/√3 above it.
      /// </summary>
      public static void DrawTriangle(this XGraphics gfx, XPen pen, XPoint position, double size){
        var sqrt = Math.Sqrt(3);
        XPoint[] triangle = new XPoint[3];
        triangle[0] = new XPoint(position.X - size / 2,    position.Y + size / (2 * sqrt)); // left
        triangle[1] = new XPoint(position.X + size / 2,    position.Y + size / (2 * sqrt)); // right
        triangle[2] = new XPoint(position.X,               position.Y - size / sqrt); // top
        gfx.DrawPolygon(pen, triangle);
      }
    }
}

namespace ScanStore.View.Timing{
    internal class TicToc
      {
      public int TicCountMs { get; private set; }
      public int TocCountMs { get; private set; }
      public int DeltaCountMs {
        get {
          return TocCountMs - TicCountMs;
        }
      }
      public int Tic() {
        return TicCountMs = Environment.TickCount;
      }
      /// <summary>
      /// Returns the milliseconds since the last Tic. Without a prior Tic, TicCountMs is 0 and the
      /// raw tick count is returned.
      /// </summary>
      public int Toc() {
        TocCountMs = Environment.TickCount;
        return DeltaCountMs;
      }
    }
}
