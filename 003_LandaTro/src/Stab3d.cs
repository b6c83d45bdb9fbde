/*
 * Represents one straight bar by its offset, transverse position QuerMas, length, diameter and
 * position label. ReadTec reads it from a five-field text line, and ReadXml reads it from a Bar
 * element. WriteXml writes a Bar element whose Y, X, Diameter, Pos and Segment L are the fields
 * ReadXml reads back. For output and for comparison across file types, the owning Carpet supplies
 * a converted QuerMas.
 */
using System;
using System.Xml;
using XMLExt;
using System.Text.RegularExpressions;

namespace LandaTro {
  public class Stab3d {
    public int Offset; //offset wall
    public int Len;
    public int QuerMas;//"SOB" measure wall even bar ends ant top edge
    //diameter = 2*(Stabwurzelzentrum Offset-vertikales Seitenmass SOB) //scalar
    public int Ds;
    public string Pos;
    public int Stck; //undocumented - must be 1 

    public Stab3d() {
      Pos = "unknown";
      Stck = 1;
    }

    /// <summary>
    /// Copies all six fields, so SubCarpet can shift the copy's Offset without touching the source
    /// bar.
    /// </summary>
    public Stab3d(Stab3d source) {
      Offset = source.Offset;
      Len = source.Len;
      QuerMas = source.QuerMas;
      Ds = source.Ds;
      Pos = source.Pos;
      Stck = source.Stck;
    }

    public void Print(string msg = "Bar") {
      string s = string.Format("offset {0}\nLen {1}\nDs {2}", Offset, Len, Ds);
      System.Windows.Forms.MessageBox.Show(s, msg);
    }

    /// <summary>
    /// With difftypes set, this QuerMas is checked against cp.GetOtherQuerMas(other) rather than
    /// against other's raw value; Stck is never compared.
    /// </summary>
    public bool Compare(Stab3d other, bool difftypes, Carpet cp) {
      if(Offset != other.Offset)
        return EvvaLio.MsgBox.ShowFErr("Bar Offset difference");
      if(difftypes) {
        int thisqmas_asxml = cp.GetOtherQuerMas(other);
        if(QuerMas != thisqmas_asxml)
          return EvvaLio.MsgBox.ShowFErr("Bar QuerMas difference tec <> pxml {0} vs {1}", QuerMas, thisqmas_asxml);
      } else {
        if(QuerMas != other.QuerMas)
          return EvvaLio.MsgBox.ShowFErr("Bar QuerMas difference {0} vs {1}", QuerMas, other.QuerMas);
      }
      if(Len != other.Len)
        return EvvaLio.MsgBox.ShowFErr("Bar Len difference");
      if(Ds != other.Ds)
        return EvvaLio.MsgBox.ShowFErr("Bar Ds difference");
      if(Pos != other.Pos)
        return EvvaLio.MsgBox.ShowFErr("Bar Pos difference");
      return true;
    }

    /// <summary>
    /// For Ds 12 this gives π·144/4 ≈ 113.1, in the squared unit of Ds.
    /// </summary>
    public double BarSectArea() {
      return System.Math.PI * Ds * Ds / 4;
    }

    public bool ReadTec(string line) {
      line = Regex.Replace(line, "^\\s+", "");
      line = Regex.Replace(line, "^\\s+$", "");
      line = line.TrimSpacesBetweenString();
      // Exactly five fields are required, in the order QuerMas, Offset, Len, Ds, Pos; for "  120
      // 350 2400 12 P5" they give 120, 350, 2400, 12 and "P5". Parsing uses the invariant culture
      // and throws on non-integer fields.
      string[] parts = line.Split(' ');
      if(parts.Length != 5)
        return false;
      QuerMas = Int32.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
      Offset = Int32.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
      Len = Int32.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
      Ds = Int32.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture);
      Pos = parts[4];
      return true;
    }

    public bool ReadXml(XmlNode nod) //with diameter, posnr
    {
      Ds = int.Parse(nod.InnerTxt("Diameter"));
      string s = nod.InnerTxt("Y");
      // An empty Y or X reads as 0, but an empty Diameter or L throws.
      Offset = s == "" ? 0 : int.Parse(s);
      s = nod.InnerTxt("X");
      QuerMas = s == "" ? 0 : int.Parse(s);
      Len = int.Parse(nod.FindNodeB("Segment", 0).InnerTxt("L"));
      Pos = nod.InnerTxt("Pos");
      return true;
    }

    public XmlNode WriteXml(XmlNode parent, Carpet owner) {
      XmlElement stl = parent.AddNode("Bar", null);
      stl.AddNode("PieceCount", "1");
      stl.AddNode("Diameter", Ds.ToString());
      if(owner.Ispxml) {// Width
        stl.AddNode("X", QuerMas.ToString());
      } else {
        stl.AddNode("X", owner.GetOtherQuerMas(this).ToString()); // width 
      }
      stl.AddNode("Y", Offset.ToString()); // wall dome
      stl.AddNode("Z", "0");
      stl.AddNode("Pos", Pos);
      XmlElement stli = stl.AddNode("Segment", null);
      stli.AddAttrib("Type", "normal");
      stli.AddNode("L", Len.ToString());
      return stl;
    }
  }
}
