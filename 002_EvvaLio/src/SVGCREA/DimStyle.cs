using System.Drawing;

namespace SVGCREA
{
    /// <summary>
    ///     This class encapsulates size and color settings for drawing dimensions
    /// </summary>
    public class DimStyle
    {
        public float Dimtickperp, Dimtick45, DimTxtGap, DimExt;
        public Color DimTextClr, DimLineClr, DimLineClrAlt;

        public DimStyle(float PerpLine = 1.5f, float Tick45 = 1f, float TxtGap = 0.9f, float dimext = 1f)
        {
            Set(PerpLine, Tick45, TxtGap, dimext, Color.Black, Color.Black, Color.Black);
        }

        /// <summary>
        /// Sets every size and colour at once. Note that the colour arguments are ordered text,
        /// line, alternate line.
        /// </summary>
        public void Set(float PerpLine, float Tick45, float TxtGap, float dimext, Color Dimtxtclr, Color Dimlinclr,
            Color Dimlinclralt)
        {
            Dimtickperp = PerpLine;
            Dimtick45 = Tick45;
            DimTxtGap = TxtGap;
            DimExt = dimext;
            DimLineClr = Dimlinclr;
            DimTextClr = Dimtxtclr;
            DimLineClrAlt = Dimlinclralt;
        }

        /// <summary>
        ///     Initialize object with sizes
        /// </summary>
        /// <param name="PerpLine"></param>
        /// <param name="Tick45"></param>
        /// <param name="TxtGap"></param>
        /// <param name="dimext"></param>
        public void SetSizes(float PerpLine = 1.5f, float Tick45 = 1f, float TxtGap = 0.9f, float dimext = 1f)
        {
            Dimtickperp = PerpLine;
            Dimtick45 = Tick45;
            DimTxtGap = TxtGap;
            DimExt = dimext;
        }

        /// <summary>
        ///     Initialize object with color values
        /// </summary>
        /// <param name="Dimtxtclr"></param>
        /// <param name="Dimlinclr"></param>
        /// <param name="Dimlinclralt"></param>
        public void SetColors(Color Dimtxtclr, Color Dimlinclr, Color Dimlinclralt)
        {
            DimLineClr = Dimlinclr;
            DimTextClr = Dimtxtclr;
            DimLineClrAlt = Dimlinclralt;
        }
    }
}
