/*
 * Renders a plain-text report into an A4 PDF, turning each line into a topic, a bold heading, a
 * plain line, two columns or equal-width columns, and optionally appends a traverse plot. All
 * state is static: the setters configure fonts and margins, yOffset tracks the vertical drawing
 * position, and graphicsState holds the state saved when the current page was created. CreatePage
 * resets both, and every drawing helper reads and advances yOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alrinor.Scanning.View.Infrastructure;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using ScanStore.View;
using static PdfSharp.Drawing.XUnit;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Runtime.CompilerServices;

namespace DataCopy
{
    public static class PdfReportGenerator
    {
        /// <summary>
        /// Fonts below are built from this value at type initialisation and again by SetFontOptions.
        /// </summary>
        private static XPdfFontOptions pdfFontOptions = new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.Default);
        /// <summary>
        /// Shared margin object assigned to every page that CreatePage adds; the margin setters
        /// change it in place.
        /// </summary>
        private static readonly TrimMargins trimMargins = new TrimMargins();
        private static XFont arial = new XFont("Arial", 12, XFontStyleEx.Regular, pdfFontOptions);
        private static XUnit secondColumnOffset = FromCentimeter(5);
        private static XFont arialBold = new XFont("Arial", 12, XFontStyleEx.Bold, pdfFontOptions);
        /// <summary>
        /// Current vertical position in points on the current page; CreatePage resets it to 0 and
        /// each drawn line advances it.
        /// </summary>
        private static double yOffset;
        /// <summary>
        /// State saved right after page creation; DrawTraverse uses it to return to an
        /// untransformed page before and after translating the plot.
        /// </summary>
        private static XGraphicsState graphicsState;

        /// <summary>
        /// This line spacing is multiplied by the font size to get the vertical advance between lines. 
        /// </summary>
        public static double LineSpacing { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetFontOptions(XPdfFontOptions fontOptions)
        {
            // An XFont takes its options when it is built, so both fonts are rebuilt to apply the
            // new options.
            pdfFontOptions = fontOptions;
            arial = new XFont("Arial", 12, XFontStyleEx.Regular, pdfFontOptions);
            arialBold = new XFont("Arial", 12, XFontStyleEx.Bold, pdfFontOptions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetPageMargins(XUnit top, XUnit right, XUnit bottom, XUnit left)
        {
            trimMargins.Top = top;
            trimMargins.Right = right;
            trimMargins.Bottom = bottom;
            trimMargins.Left = left;
        }

        /// <summary>
        /// Sets the margins in cm by using <cref>PdfSharp.Drawing.XUnit.FromCentimeter</cref>
        /// </summary>
        /// <param name="top">Top in cm</param>
        /// <param name="right">Right in cm</param>
        /// <param name="bottom">Bottom in cm</param>
        /// <param name="left">Left in cm</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetPageMarginsInCm(double top, double right, double bottom, double left)
        {
            trimMargins.Top = FromCentimeter(top);
            trimMargins.Right = FromCentimeter(right);
            trimMargins.Bottom = FromCentimeter(bottom);
            trimMargins.Left = FromCentimeter(left);
        }

        /// <summary>
        /// Generates a pdf document from a pre-formatted report;
        /// test lines starting with "----" are rendered with an horizontal line before and after
        /// </summary>
        /// <param name="traverseItems">optional parameter; if not null traverse is rendered at the end of the document</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PdfDocument GeneratePdfDocument(string title, string report, IEnumerable<StationItem> traverseItems = null)
        {
            const double arialFactor = 12;
            // Vertical space that SetTopic uses: spacing above, the 12 pt text, and spacing below;
            // with LineSpacing 1.2 this is 12 × (2.4 + 1) = 40.8 pt.
            double headLineSpace = arialFactor * (2 * LineSpacing + 1);
            var pdfDocument = new PdfDocument();
            pdfDocument.Info.Title = title;
            var lines = report.Split(new[] { "\n" }, StringSplitOptions.None);
            var graphics = CreatePage(pdfDocument);
            for (int i = 0; i < lines.Length;)
            {
                // A line starting with four dashes, a title line and another dash line form a
                // topic block, and all three lines are consumed. A dash line with no matching dash
                // line two lines later is handled as ordinary text.
                if (lines[i].StartsWith("----") && i + 2 < lines.Length && lines[i + 2].StartsWith("----"))
                {
                    var testName = lines[i + 1].Trim();
                    // Starts a new page when the whole topic block would not fit below the current
                    // position.
                    if (yOffset + headLineSpace > graphics.PageSize.Height)
                    {
                        graphics = CreatePage(pdfDocument);
                    }
                    graphics.SetTopic(testName);
                    i += 3;
                }
                else
                {
                    // Tab-separated fields become columns; empty fields from doubled tabs are
                    // dropped, so "a\t\tb" gives two columns.
                    var text = lines[i].Split(new[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
                    if (text.Length == 1)
                    {
                        // A single field that splits into exactly two colon-separated parts
                        // becomes a label and a value: "Name: Foo" gives "Name:" and " Foo".
                        // "Time: 12:30" splits into three parts and stays one line.
                        var labelAndValue = lines[i].Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                        if (labelAndValue.Length == 2)
                        {
                            labelAndValue[0] = labelAndValue[0] + ":";
                            text = labelAndValue;
                        }
                    }
                    switch (text.Length)
                    {
                        case 1:
                            // A single-field line followed by a dash line is a heading: it is
                            // drawn bold and the dash line is skipped.
                            if (i + 1 < lines.Length && lines[i + 1].StartsWith("----"))
                            {
                                graphics.DrawString(lines[i], arialBold, XBrushes.Black, new XPoint(0, yOffset));
                                i += 2;
                                // Headings advance 1.5 times the normal spacing, e.g. 1.5 × 1.2 ×
                                // 12 = 21.6 pt.
                                yOffset += 1.5 * LineSpacing * arialBold.Size;
                            }
                            else
                            {
                                graphics.DrawString(lines[i], arial, XBrushes.Black, new XPoint(0, yOffset));
                                i++;
                                yOffset += LineSpacing * arial.Size;
                            }
                            break;
                        case 2:
                            graphics.DrawTwoColumns(text);
                            i++;
                            yOffset += LineSpacing * arial.Size;
                            break;
                        default:
                            DrawMultiColumns(graphics, text);
                            i++;
                            yOffset += LineSpacing * arial.Size;
                            break;
                    }
                }
                //page break - new page 
                if (yOffset + LineSpacing * arial.Size > graphics.PageSize.Height)
                {
                    // After every step this check keeps room for at least one more plain line
                    // before the page height is reached.
                    graphics = CreatePage(pdfDocument);
                }
            }
            if (traverseItems != null)
            {
                var items = traverseItems as StationItem[] ?? traverseItems.ToArray();
                DrawTraverse(pdfDocument, graphics, items);

            }
            return pdfDocument;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawTraverse(PdfDocument pdfDocument, XGraphics graphics, IEnumerable<StationItem> items)
        {
            // Uses the same topic height as GeneratePdfDocument, plus a chart two thirds of the
            // page width tall; on A4 (about 595 pt wide) the chart is about 397 pt.
            var topicHeight = 12 * (2 * LineSpacing + 1);
            var chartHeight = 2 * graphics.PageSize.Width / 3;
            if (yOffset + topicHeight + chartHeight > graphics.PageSize.Height)
            {
                graphics = CreatePage(pdfDocument);
            }
            graphics.SetTopic("Traverse Plot");
            // Restoring the state saved at page creation and then saving again gives a clean
            // baseline; the final Restore returns to it and removes the translation.
            graphics.Restore(graphicsState);
            graphicsState = graphics.Save();
            // Moves the origin down to the current position so the plotter can draw from y = 0.
            graphics.TranslateTransform(0, yOffset);
            graphics.DrawTraversePlot(items);
            yOffset += chartHeight;
            graphics.Restore(graphicsState);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawTraversePlot(this XGraphics graphics, IEnumerable<StationItem> stationItems)
        {
            var xGraphicsTraversePlotter = new XGraphicsTraversePlotter(graphics);
            // The plot area matches the chart height reserved in DrawTraverse: the full page width
            // by two thirds of that width.
            var plotOptions = new StationPlotOptions(new Size(graphics.PageSize.Width, 2 * graphics.PageSize.Width / 3), 1, true, true, true, true);
            xGraphicsTraversePlotter.Draw(stationItems, plotOptions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawMultiColumns(this XGraphics graphics, string[] texts)
        {
            // Columns get equal widths starting at x = 0; for example, three columns on a 595 pt
            // page start about 198 pt apart.
            var dx = graphics.PageSize.Width / texts.Length;
            for (int k = 0; k < texts.Length; k++)
            {
                graphics.DrawString(texts[k].Trim(), arial, XBrushes.Black, new XPoint(k * dx, yOffset));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawTwoColumns(this XGraphics graphics, string[] texts)
        {
            graphics.DrawString(texts[0].Trim(), arial, XBrushes.Black, new XPoint(0, yOffset));
            // The second column starts at a fixed 5 cm, about 141.7 pt, whatever the label length.
            graphics.DrawString(texts[1].Trim(), arial, XBrushes.Black, new XPoint(secondColumnOffset.Point, yOffset));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XGraphics CreatePage(this PdfDocument pdfDocument)
        {
            var leadPage = pdfDocument.AddPage();
            leadPage.Orientation = PageOrientation.Portrait;
            leadPage.Size = PageSize.A4;
            leadPage.TrimMargins = trimMargins;
            var graphics = XGraphics.FromPdfPage(leadPage);
            yOffset = 0;
            graphicsState = graphics.Save();
            return graphics;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetTopic(this XGraphics graphics, string text)
        {
            var width = graphics.PageSize.Width;
            // Draws a rule, leaves spacing, draws the bold title, advances one font size, draws a
            // second rule and leaves spacing again; the total advance is 12 × (2 × LineSpacing +
            // 1), the height the page-fit checks reserve.
            graphics.DrawLine(XPens.Black, 0, yOffset, width, yOffset);
            yOffset +=
                arialBold.Size * LineSpacing;
            graphics.DrawString(text, arialBold, XBrushes.Black, new XPoint(0, yOffset));
            yOffset += arialBold.Size;
            graphics.DrawLine(XPens.Black, 0, yOffset, width, yOffset);
            yOffset += arialBold.Size * LineSpacing;
        }
    }
}
