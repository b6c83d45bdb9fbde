/*
 * Describes one band of a carpet as a vertical span from startY to endY, with a spiral diameter
 * code and an X offset. ReadXml fills it from an Outline element by reading the first two vertices
 * of its Shape. WriteXml emits the matching Outline, whose rectangle starts with those same two
 * vertices, so startY and endY survive a write and read back. Compare and NewCopy cover the span
 * and bar fields but leave Name and Offset aside.
 */
using System.Xml;
using XMLExt;
using EvvaLio;

namespace LandaTro {
  public class BandData {
    public short SpiralDs;
    public int startY;
    public int endY;
    public double AreaBars; //supports different bar diameters later
    public int BarCount;
    public int miny;
    public int maxy;
    public int Offset;
    public string Name;
    public BandData() {
      Name = "";
    }

    /// <summary>
    /// Gives a fixed value that depends on no field: a 12 mm round section is 0.012²·π/4 ≈ 1.131e-4
    /// m², times 7850 gives about 0.888, and the 1.2 multiplier raises it to about 1.066.
    /// </summary>
    public double SpiralWeight() {
      double spiraldu = .012d; //spiraldicke [m]: assume 12 mm
      double spiralbez = 1.2d;
      double spiralArea = spiraldu * spiraldu * System.Math.PI / 4;
      const double steelSpGew = 7850;
      return spiralArea * steelSpGew * spiralbez;
    }

    /// <summary>
    /// Stops at the first differing field and returns whatever MsgBox.ShowFErr returns; it returns
    /// true only when all seven compared fields match, and Name and Offset are never checked.
    /// </summary>
    public bool Compare(BandData other) {
      if(SpiralDs != other.SpiralDs)
        return MsgBox.ShowFErr("BandData SprialDs difference");
      if(startY != other.startY)
        return MsgBox.ShowFErr("BandData startY difference {0} {1}", startY, other.startY);
      if(endY != other.endY)
        return MsgBox.ShowFErr("BandData endY difference");
      if(AreaBars != other.AreaBars)
        return MsgBox.ShowFErr("BandData AreaBars difference (diff diameters!)");
      if(BarCount != other.BarCount)
        return MsgBox.ShowFErr("BandData BarCount difference");
      if(miny != other.miny)
        return MsgBox.ShowFErr("BandData miny difference");
      if(maxy != other.maxy)
        return MsgBox.ShowFErr("BandData maxy difference");
      return true;
    }

    /// <summary>
    /// Name and Offset are not carried over, so the copy has the constructor's empty Name and an
    /// Offset of 0.
    /// </summary>
    public BandData NewCopy() {
      return new BandData {
        SpiralDs = SpiralDs,
        startY = startY,
        endY = endY,
        AreaBars = AreaBars,
        BarCount = BarCount,
        miny = miny,
        maxy = maxy
      };
    }

    public int Len() {
      return endY - startY;
    }

    public XmlNode AddVertex(XmlNode shap, int x, int y) {
      XmlElement Verti = shap.AddNode("SVertex", null);
      Verti.AddNode("X", x.ToString());
      Verti.AddNode("Y", y.ToString()); //AbsPunkt
      Verti.AddNode("LineAttribute", "0000");
      return Verti;
    }

    public bool ReadXml(XmlNode bi) {
      Name = bi.InnerTxt("Name");
      SpiralDs = short.Parse(bi.InnerTxt("GenericInfo01")); //only one Dicameter for now
      Offset = int.Parse(bi.InnerTxt("X"));
      XmlNode shap = bi.FindNodeB("Shape", 0);
      XmlNode vpt1 = shap.FindNodeB("SVertex", 0);
      string s = vpt1.InnerTxt("Y");
      // An empty Y on the first vertex reads as 0, but the second vertex's Y goes straight to
      // int.Parse, so an empty value there throws.
      startY = s == "" ? 0 : int.Parse(s);
      vpt1 = shap.FindNodeB("SVertex", 1);
      endY = int.Parse(vpt1.InnerTxt("Y"));
      return true;
    }

    public XmlNode WriteXml(XmlNode parent, int indx, Carpet owner)
    {
      XmlElement bnd = parent.AddNode("Outline", null);
      bnd.AddAttrib("Type", "mountpart");
      //X Offs, Y right border of band to be rematched later
      //Z 0
      // Height: thin
      if(owner.Ispxml) {
        bnd.AddNode("X", Offset.ToString());
      } else {
        bnd.AddNode("X", owner.GetOtherOffset(this).ToString());
      }
      bnd.AddNode("Y", "0");
      bnd.AddNode("Z", "0");
      bnd.AddNode("Height", "0.8");
      bnd.AddNode("Name", "Band " + indx.ToString());
      bnd.AddNode("GenericInfo01", SpiralDs.ToString());
      bnd.AddNode("GenericInfo02", owner.RingLen);//handled as a string
      bnd.AddNode("MountingInstruction", "0"); //0 =nicht zwanghaft von unten nach oben stecken (why should we?)
      bnd.AddNode("MountPartType", "00");
      bnd.AddNode("Layer", "2");
      //polygon of band //assume same length for all rings (gen info)
      const int MountWidth = 9;
      XmlElement shap = bnd.AddNode("Shape", null);
      // For startY 0 and endY 500 the rectangle runs (9,0), (9,500), (-9,500), (-9,0).
      AddVertex(shap, MountWidth, startY);
      AddVertex(shap, MountWidth, endY);
      AddVertex(shap, -MountWidth, endY);
      AddVertex(shap, -MountWidth, startY);
      return bnd;
    }
  }
}
