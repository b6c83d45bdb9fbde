// Replacement for PdfFileWriter's PdfFont (no registry serves it): a font family and style, made
// into PDFsharp fonts of each size drawn. FontResolver maps the families to TrueType files that
// Debian ships, since PDFsharp finds no system fonts on Linux.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace PdfFileWriter
{
    public class PdfFont
    {
        private readonly string family;
        private readonly XFontStyleEx style;
        private readonly Dictionary<double, XFont> sizes = new Dictionary<double, XFont>();

        private PdfFont(string family, FontStyle style)
        {
            this.family = family;
            this.style = (style & FontStyle.Bold) != 0 ? XFontStyleEx.Bold : XFontStyleEx.Regular;
        }

        /// <summary>
        /// PDFsharp always embeds the glyphs it uses, so embed is taken as given.
        /// </summary>
        public static PdfFont CreatePdfFont(PdfDocument document, string family, FontStyle style, bool embed)
        {
            return new PdfFont(family, style);
        }

        internal XFont Get(double size)
        {
            XFont font;
            if (!sizes.TryGetValue(size, out font))
                sizes[size] = font = new XFont(family, size, style);
            return font;
        }
    }

    /// <summary>
    /// Every family is served by Liberation Sans (Arial's metrics, fonts-liberation2), or by
    /// DejaVu Sans (fonts-dejavu-core) where that is missing.
    /// </summary>
    internal class FontResolver : IFontResolver
    {
        private static readonly string[][] Faces =
        {
            new[] { "/usr/share/fonts/truetype/liberation2/LiberationSans-Regular.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf" },
            new[] { "/usr/share/fonts/truetype/liberation2/LiberationSans-Bold.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf" },
        };

        private static readonly object installLock = new object();

        internal static void Install()
        {
            lock (installLock)
            {
                if (!(GlobalFontSettings.FontResolver is FontResolver))
                    GlobalFontSettings.FontResolver = new FontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo(bold ? "1" : "0", false, italic);
        }

        public byte[] GetFont(string faceName)
        {
            foreach (string path in Faces[faceName == "1" ? 1 : 0])
                if (File.Exists(path))
                    return File.ReadAllBytes(path);
            throw new FileNotFoundException("No font file for face " + faceName + ": install fonts-liberation2 or fonts-dejavu-core.");
        }
    }
}
