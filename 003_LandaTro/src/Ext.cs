/*
 * Extension methods on the PDF contents object that take positions in millimetres, convert them to
 * points and then draw text or an image. With debug set, each call draws an 8 pt label with the X
 * and Y values in place of the normal output, which helps check layout coordinates.
 */
using PdfFileWriter;
using System.Drawing;

namespace LandaTro
{
    public static class Ext
    {
        /// <summary>
        /// Divides by the length of one point in millimetres, so 10 mm becomes about 28.35 pt.
        /// Every position and the image width go through here before drawing.
        /// </summary>
        static double ToPt(double mmval)
        {
            return mmval / 0.352777778;
        }

        public static double DrawTextT(this PdfFileWriter.PdfContents conti, PdfFont Font, double FontSize, 
            double PosX, double PosY, TextJustify Justify, double OutlineWidth, System.Drawing.Color StrokingColor, System.Drawing.Color NonStokingColor,
        string Text,bool debug=false)
        {

            string thistext = Text;
            // In debug mode the coordinates are put before the text, and the caller's font size is
            // replaced by 8.
            if(debug)
            {
                thistext = string.Format("{0}, {1} {2}", PosX, PosY, Text);
                FontSize = 8;
            }


            return conti.DrawText(Font, FontSize, ToPt(PosX), ToPt(PosY), Justify, OutlineWidth, StrokingColor, NonStokingColor, thistext);


        }
        
        
        public static void DrawImageT(this PdfFileWriter.PdfContents conti, PdfFileWriter.PdfImage imi, double PosX, double PosY, 
            double width,bool debug=false)
        {
            // In debug mode no image is drawn. An Arial font is created on each call, and the text
            // "QR" is written at the position with its coordinates.
            if(debug)
            {
                string thistext = string.Format("{0}, {1} {2}", PosX, PosY, "QR");
                double fsize = 8;
                PdfFileWriter.PdfFont fnt = PdfFileWriter.PdfFont.CreatePdfFont(conti.Document, "Arial", System.Drawing.FontStyle.Regular, true);
                conti.DrawText(fnt, fsize, ToPt(PosX), ToPt(PosY), TextJustify.Left, 0, System.Drawing.Color.Black,
                    System.Drawing.Color.Black, thistext);
                return;
            }

            conti.DrawImage(imi, ToPt(PosX), ToPt(PosY), ToPt(width));
        }

    }
}
