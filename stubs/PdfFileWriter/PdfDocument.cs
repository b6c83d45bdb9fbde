// Replacement for PdfFileWriter (no registry serves it), written from the calls in LabelMaker and
// Ext: a PDF document on PDFsharp. The output file is opened when the document is made and
// written by CreateFile.
using System.Collections.Generic;
using System.IO;

namespace PdfFileWriter
{
    /// <summary>
    /// PaintOp here holds only Fill, while PdfFileWriter's PaintOp also has stroking, closing and
    /// clipping operators. TextJustify likewise lacks PdfFileWriter's Right.
    /// </summary>
    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument Doc = new PdfSharp.Pdf.PdfDocument();
        internal readonly List<PdfContents> Contents = new List<PdfContents>();
        private readonly FileStream output;

        public PdfDocument(string fileName)
        {
            FontResolver.Install();
            output = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        }

        public void CreateFile()
        {
            foreach (PdfContents c in Contents)
                c.Close();
            Doc.Save(output, true);
        }
    }

    public class PdfInfo
    {
        private readonly PdfSharp.Pdf.PdfDocumentInformation info;

        private PdfInfo(PdfDocument document)
        {
            info = document.Doc.Info;
        }

        public static PdfInfo CreatePdfInfo(PdfDocument document)
        {
            return new PdfInfo(document);
        }

        public void Title(string text) { info.Title = text; }
        public void Author(string text) { info.Author = text; }
        public void Keywords(string text) { info.Keywords = text; }
        public void Subject(string text) { info.Subject = text; }
    }

    public class PdfPage
    {
        internal readonly PdfDocument Document;
        internal readonly PdfSharp.Pdf.PdfPage Page;

        /// <summary>
        /// A page of width by height points.
        /// </summary>
        public PdfPage(PdfDocument document, double width, double height)
        {
            Document = document;
            Page = document.Doc.AddPage();
            Page.Width = PdfSharp.Drawing.XUnit.FromPoint(width);
            Page.Height = PdfSharp.Drawing.XUnit.FromPoint(height);
        }
    }

    public struct PointD
    {
        public double X;
        public double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct SizeD
    {
        public double Width;
        public double Height;

        public SizeD(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }

    public class PdfRectangle
    {
        public double Left;
        public double Bottom;
        public double Width;
        public double Height;

        public PdfRectangle(double left, double bottom, double width, double height)
        {
            Left = left;
            Bottom = bottom;
            Width = width;
            Height = height;
        }
    }

    public enum TextJustify { Left, Center }

    public enum PaintOp { Fill }
}
