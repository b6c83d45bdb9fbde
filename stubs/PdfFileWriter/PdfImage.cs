// Replacement for PdfFileWriter's PdfImage and QREncoder (no registry serves them): images for
// PDFsharp, loaded from JPEG or BMP files or drawn from the modules of a QR code that QRCoder
// encodes.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using QRCoder;

namespace PdfFileWriter
{
    public class PdfImage
    {
        internal XImage Image;

        public double Resolution { get; set; }
        public int ImageQuality { get; set; }
        public int WidthPix { get { return Image.PixelWidth; } }
        public int HeightPix { get { return Image.PixelHeight; } }

        public PdfImage(PdfDocument document)
        {
        }

        public void LoadImage(string path)
        {
            Image = XImage.FromFile(path);
        }

        /// <summary>
        /// The QR code after QREncoder.Encode: ModuleSize pixels a module, QuietZone modules of
        /// white around it.
        /// </summary>
        public void LoadImage(QREncoder encoder)
        {
            bool[,] modules = encoder.Modules;
            int n = modules.GetLength(0), size = encoder.ModuleSize, side = (n + 2 * encoder.QuietZone) * size;
            var bmp = new Bitmap(side, side, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                for (int row = 0; row < n; row++)
                    for (int col = 0; col < n; col++)
                        if (modules[row, col])
                            g.FillRectangle(Brushes.Black, (col + encoder.QuietZone) * size, (row + encoder.QuietZone) * size, size, size);
            }
            var stream = new MemoryStream();
            bmp.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            Image = XImage.FromStream(stream);
            Image.Interpolate = false; // keep the modules sharp
        }

        /// <summary>
        /// The largest rectangle of the image's aspect inside a box of width by height, placed in
        /// it by alignment; measured from the box's bottom-left corner.
        /// </summary>
        public PdfRectangle ImageSizePosition(double width, double height, ContentAlignment alignment)
        {
            double scale = Math.Min(width / WidthPix, height / HeightPix);
            double w = WidthPix * scale, h = HeightPix * scale;
            string name = alignment.ToString();
            double left = name.EndsWith("Left") ? 0 : name.EndsWith("Right") ? width - w : (width - w) / 2;
            double bottom = name.StartsWith("Bottom") ? 0 : name.StartsWith("Top") ? height - h : (height - h) / 2;
            return new PdfRectangle(left, bottom, w, h);
        }
    }

    public enum ErrorCorrection { ECC_L, ECC_M, ECC_Q, ECC_H }

    public class QREncoder
    {
        public ErrorCorrection ErrorCorrection { get; set; } = ErrorCorrection.ECC_M;
        public int ModuleSize { get; set; } = 2;
        public int QuietZone { get; set; } = 4;

        /// <summary>
        /// The dark modules, row by row, without quiet zone.
        /// </summary>
        internal bool[,] Modules;

        public void Encode(string text)
        {
            var level = (QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCodeGenerator.ECCLevel), ErrorCorrection.ToString().Substring(4));
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(text, level))
            {
                // QRCoder's matrix carries a quiet zone of four modules on each side.
                int n = data.ModuleMatrix.Count - 8;
                Modules = new bool[n, n];
                for (int row = 0; row < n; row++)
                    for (int col = 0; col < n; col++)
                        Modules[row, col] = data.ModuleMatrix[row + 4][col + 4];
            }
        }
    }
}
