/*
 * Declares enums for a dimension mode and for vertical and horizontal alignment, numbered from
 * zero in order, e.g. Bottom 0, Cen 1, Top 2.
 */
using EvvaLio;
using System.Windows.Forms;
using Svg;
using System.Security.Policy;
using Melmeren;

namespace SVGCREA
{
    public enum eDimMode
    {
        NormalMidTxt, NormalRiTxt, NormalLeTxt, Extent, TextOnly, eBar, BladeAndMidRed, LeftPart
    }

    public enum eVerAlign
    {
        Bottom, Cen, Top
    }

    public enum eHorAlign
    {
        Left, Mid, Right
    }

}
