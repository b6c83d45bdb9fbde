using System.Linq;
using System.IO;
using System.Windows.Forms;
using GEOM;
using System.Drawing;

namespace LandaTro {
  /// <summary>
  /// A range of the owner's bars forming a smaller carpet; firstBar is inclusive, lastBar exclusive
  /// in all loops.
  /// </summary>
  public class SubCarpet {

    private string Pos;
    public int firstBar;//first is index as  in carpet.bars, last bar is carpet.bars[lastbar]
    public int lastBar;//(not index!)
    public int wi, le, kg;
    Carpet owner;

    public SubCarpet(Carpet c, Carpet from) {
      Pos = from.PosTxt();
      owner = c;
      firstBar = lastBar = 0;
      wi = from.Width_i; le = from.Length_i;
      kg = (int)from.Weight;
    }

    public SubCarpet(Carpet c, string postx) {
      Pos = postx;
      owner = c;
      firstBar = lastBar = 0;
      wi = le = kg = 0;
    }

    public SubCarpet(Carpet c, SubCarpet src) {//no referencing, just copy required functionality
      Pos = src.Pos;
      firstBar = src.firstBar;
      lastBar = src.lastBar;
      owner = c;
      kg = src.kg; wi = src.wi; le = src.le;
    }

    public string PosTxt() { return Pos; }
    public Extents GetExtent(float dx, float xscale, float yscale) {
      Extents ext = new Extents();
      // The index check stops early if lastBar runs past the end of the owner's bar list.
      for(int i = firstBar; i < lastBar; ++i) { // baracount
        if(i == owner.Bars.Count) { return ext; }
        Stab3d stb = owner.Bars.ElementAt(i);
        PointF pt1 = new PointF(owner.ConvX(stb.QuerMas + dx) * xscale, stb.Offset * yscale);
        PointF pt2 = new PointF(owner.ConvX(stb.QuerMas + stb.Len + dx) * xscale, stb.Offset * yscale);
        ext.AddPt(pt1); ext.AddPt(pt2);
      }
      return ext;
    }

    public Carpet GetCarpet() {
      // The new carpet is tied to a temporary file next to the original path.
      string tmpname = Path.GetDirectoryName(owner.OrigPath) + "\\filer.tmp";
      Carpet c = new Carpet(owner, owner, tmpname);
      c.Bars.Clear();
      // Bars are shifted so the first bar sits at Offset 0; firstBar must be a valid index or
      // ElementAt throws.
      int lowest = owner.Bars.ElementAt(firstBar).Offset;
      for(int i = firstBar; i < lastBar; i++) {
        if(i == owner.Bars.Count) { break; }
        Stab3d stb = new Stab3d(owner.Bars.ElementAt(i));
        stb.Offset -= lowest;
        c.Bars.Add(stb);
      }
      // Width, length and bands must be recalculated before the weight, which sums bar, band and
      // spiral masses.
      c.Recalc_Wi_Le(); //recalc width etc..
      c.RecalcBands(false);
      c.Weight = (int)(c.BarMass + c.BandMass_pxml + c.SpiralMass_pxml);
      return c;
    }

    /// <summary>
    /// With an empty range the min/max stay at the int extremes and the subtraction overflows; kg
    /// is the weight of the bars in the range, weighed as Carpet.BarMass weighs them.
    /// </summary>
    public void GetDims(out int wi, out int le, out int kg) {
      int minx = int.MaxValue; int maxx = int.MinValue;
      int miny = int.MaxValue; int maxy = int.MinValue;
      double mass = 0;
      for(int i = firstBar; i < lastBar; ++i) {//for each bar
        if(i == owner.Bars.Count) { break; }
        Stab3d stb = owner.Bars.ElementAt(i);//(split without band in mind)
        // X base value is added to both ends, so it cancels in the width; e.g. QuerMas 10..40 with
        // Len 100 gives width 130.
        int qmass = owner.GetXBaseValue() + stb.QuerMas;
        int qmas2 = qmass + stb.Len;//query mass, bottom right
        if(qmass < minx) minx = qmass;
        if(qmas2 > maxx) maxx = qmas2;
        if(stb.Offset < miny) miny = stb.Offset; //smaller walldome value
        if(stb.Offset > maxy) maxy = stb.Offset; //larger
        mass += Carpet.BarKg(stb);
      }
      wi = maxx - minx; le = maxy - miny; kg = (int)mass;
    }

    public void SetFirstIndex(int i) { firstBar = i; }
    public void AddFirstIndex(int dpl) { firstBar += dpl; }
    public void SetBarIndexes(int startind, int endind) { firstBar = startind; lastBar = endind; }
  }

}
