/*
 * Holds project and drawing header data and compares two instances field by field, stopping at the
 * first difference and returning what MsgBox.ShowFErr returns.
 */
using EvvaLio;

namespace LandaTro {
  public class BauteilData {
    public double Thickness;
    public double HkoteOK;
    public string Proj;
    public string ProjNr;
    public string ProjBez;
    public string DwgNr_pxml;
    public string Component_pxml;
    public string DwgAuthor_pxml;
    public string AppName;
    public string AppVer;
    public string AppGuid;
    public bool Compare(BauteilData other, bool difftypes) {
      // Thickness and HkoteOK use exact double equality, so any rounding difference from parsing
      // counts as a mismatch.
      if(Thickness != other.Thickness)
        return MsgBox.ShowFErr("Btdata Thickness difference");
      if(HkoteOK != other.HkoteOK)
        return MsgBox.ShowFErr("Btdata HkoteOk difference");
      if(Proj != other.Proj)
        return MsgBox.ShowFErr("Btdata Proj difference");
      if(ProjNr != other.ProjNr)
        return MsgBox.ShowFErr("Btdata PNr difference");
      if(ProjBez != other.ProjBez)
        return MsgBox.ShowFErr("Btdata BVText (Projbez) difference '{0}' <> '{1}'", ProjBez, other.ProjBez);
      // When difftypes is true the drawing author and number are left out; Component_pxml is
      // compared in neither case.
      if(!difftypes) { //message without specification
        if(DwgAuthor_pxml != other.DwgAuthor_pxml)
          return MsgBox.ShowFErr("Btdata DwgAuthor difference");
        if(DwgNr_pxml != other.DwgNr_pxml)
          return MsgBox.ShowFErr("Btdata Nr difference '{0}' vs. '{1}'", DwgNr_pxml, other.DwgNr_pxml);
      }
      if(AppName != other.AppName)
        return MsgBox.ShowFErr("Btdata AppName difference");
      if(AppVer != other.AppVer)
        return MsgBox.ShowFErr("Btdata AppVer difference");
      if(AppGuid != other.AppGuid)
        return MsgBox.ShowFErr("Btdata AppGuid difference");
      return true;
    }
  }
}
