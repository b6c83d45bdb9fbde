/*
 * Copies the size of one SVG document or control onto an SVG document, and reads a fill and stroke
 * colour pair from a named XML element using the XMLExt readers.
 */
using System.Linq;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using XMLExt;
namespace SVGCREA
{
  public static class SvgDocumentExt
  {
    public static void CopySizes (this Svg.SvgDocument to, Svg.SvgDocument from)
    {
      to.Width = from.Width;
      to.Height = from.Height;
      // The view box is read, changed and assigned back, so its MinX and MinY stay as they were.
      Svg.SvgViewBox viewbox = to.ViewBox;

      Svg.SvgViewBox fromBox = from.ViewBox;
      viewbox.Height = fromBox.Height;
      viewbox.Width = fromBox.Width;
      to.ViewBox = viewbox;
    }
    /// <summary>
    /// Both the document size and the view box size come from the control's width and height.
    /// </summary>
    public static void CopySizes (this Svg.SvgDocument to, Control  from)
    {
      to.Width = from.Width;
      to.Height = from.Height;
      Svg.SvgViewBox viewbox = to.ViewBox;

      viewbox.Height = from.Height;
      viewbox.Width = from.Width;
      to.ViewBox = viewbox;
    }

  }
  public class SvgStyle
  {
    //static/global 
    public static Color Clr_Off = Color.FromArgb (255, 255, 254);

    #region settingsvariables
    //settings
    public Color fill;
    public Color stroke;
    #endregion

    //xml
    public SvgStyle (XmlDocument doc, string name)
    {
      stroke = XmlH.ReadClr (doc, name, "stroke");
      fill = XmlH.ReadClr (doc, name, "fill");
    }
    public SvgStyle (XmlNode nod, string name)
    {
      // A null node or a missing element leaves both colours at default(Color), while the
      // XmlDocument constructor gets white from Clr instead.
      if (nod == null) return;

      XmlNode key = nod.FindNode (name, null);
      if (key != null)
      {
        stroke = key.Clr ("stroke");
        fill = key.Clr ("fill");
      }

    }
  }
}
