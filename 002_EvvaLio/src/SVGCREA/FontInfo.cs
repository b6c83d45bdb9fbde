using System.Drawing;

namespace SVGCREA
{
  /// <summary>
  /// Metrics of the font that SvgRenderRect measures its texts with.
  /// </summary>
  public class FontInfo
  {
    /// <summary>
    /// The font's descent in pixels: cell descent times size over em height.
    /// </summary>
    public float DescentPixels;

    public FontInfo(Graphics g, Font font)
    {
      FontFamily ff = font.FontFamily;
      DescentPixels = ff.GetCellDescent(font.Style) * font.Size / ff.GetEmHeight(font.Style);
    }
  }
}
