// Replacement for PdfFileWriter's PdfContents (no registry serves it): drawing on one page through
// a PDFsharp XGraphics. Coordinates are points from the page's bottom-left corner, Y up, as the
// callers give them.
using System;
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Drawing;

namespace PdfFileWriter
{
    public class PdfContents
    {
        public PdfDocument Document { get; private set; }

        private XGraphics gfx;
        private readonly Stack<XGraphicsState> states = new Stack<XGraphicsState>();
        private XBrush fill = XBrushes.Black;

        public PdfContents(PdfPage page)
        {
            Document = page.Document;
            gfx = XGraphics.FromPdfPage(page.Page);
            // Turn PDFsharp's top-left, Y down system into the bottom-left, Y up one.
            gfx.TranslateTransform(0, page.Page.Height.Point);
            gfx.ScaleTransform(1, -1);
            Document.Contents.Add(this);
        }

        internal void Close()
        {
            if (gfx == null)
                return;
            gfx.Dispose();
            gfx = null;
        }

        public void SaveGraphicsState()
        {
            states.Push(gfx.Save());
        }

        public void RestoreGraphicsState()
        {
            gfx.Restore(states.Pop());
        }

        public void Translate(double x, double y)
        {
            gfx.TranslateTransform(x, y);
        }

        public void SetColorNonStroking(Color color)
        {
            fill = new XSolidBrush(XColor.FromArgb(color.A, color.R, color.G, color.B));
        }

        public void DrawRectangle(PointD origin, SizeD size, PaintOp paint)
        {
            gfx.DrawRectangle(fill, origin.X, origin.Y, size.Width, size.Height);
        }

        /// <summary>
        /// Draws the text with its baseline at y, starting at x or centred on it, filled with
        /// nonStrokingColor; returns its width in points. Outlined text is not supported.
        /// </summary>
        public double DrawText(PdfFont font, double fontSize, double x, double y, TextJustify justify,
            double outlineWidth, Color strokingColor, Color nonStrokingColor, string text)
        {
            if (outlineWidth != 0)
                throw new NotSupportedException("Outlined text is not supported.");
            if (string.IsNullOrEmpty(text))
                return 0;
            XFont xfont = font.Get(fontSize);
            double width = gfx.MeasureString(text, xfont).Width;
            var brush = new XSolidBrush(XColor.FromArgb(nonStrokingColor.A, nonStrokingColor.R, nonStrokingColor.G, nonStrokingColor.B));
            XGraphicsState state = gfx.Save();
            gfx.TranslateTransform(x, y);
            gfx.ScaleTransform(1, -1);
            gfx.DrawString(text, xfont, brush, justify == TextJustify.Center ? -width / 2 : 0, 0, XStringFormats.Default);
            gfx.Restore(state);
            return width;
        }

        /// <summary>
        /// Draws the image with its bottom-left corner at x, y, width by height points.
        /// </summary>
        public void DrawImage(PdfImage image, double x, double y, double width, double height)
        {
            XGraphicsState state = gfx.Save();
            gfx.TranslateTransform(x, y + height);
            gfx.ScaleTransform(1, -1);
            gfx.DrawImage(image.Image, 0, 0, width, height);
            gfx.Restore(state);
        }

        /// <summary>
        /// Draws the image width points wide; the height follows from its aspect.
        /// </summary>
        public void DrawImage(PdfImage image, double x, double y, double width)
        {
            DrawImage(image, x, y, width, width * image.HeightPix / image.WidthPix);
        }
    }
}
