/*
 * Translates UI captions between German and another language. TranslateForm walks a form's
 * controls from FormExtensions.GetAllControls, and TranslateToolStrip walks tool strip items; both
 * pass text through XL, or through XLBack when going back to German. XL returns its input
 * unchanged. XLBack searches the shared dicti map in reverse, and Reload resets that map for any
 * non-German language. A separate fixed English-to-German table, filled by InitVddlgtxt, is read
 * by XlVddia.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvvaLio
{
  public class Xlater
  {
    /// <summary>
    /// TranslateForm tests langind against 0, which is eGer because it is the first member.
    /// </summary>
    public enum eLang {
      eGer, eEng, eFra, eIta, eNL, eEsp, ePor, eUnk, eRus, eTur
    };
    private static Dictionary<string, string> dicti;
    private static Dictionary<string, string> VDdia;
    private static List<string> missVDdia;
    /// <summary>
    /// The last non-German language that Reload applied; starting at eGer makes the first Reload
    /// skip translating back.
    /// </summary>
    private static eLang prevlangind = eLang.eGer; 

    public static void TranslateDropdown(bool togerman)
    {
    }

    /// <summary>
    /// Buttons translate from ToolTipText and write the result to both Text and ToolTipText; menu
    /// items translate their Text; other items stay unchanged. Only top-level Items are visited.
    /// </summary>
    public static void TranslateToolStrip(ToolStrip ts, bool togerman)
    {
      foreach (ToolStripItem i in ts.Items)
      {
        if (i is ToolStripSeparator)
        {
          continue;
        }
        ToolStripMenuItem tsm = i as ToolStripMenuItem;
        ToolStripButton tsb = i as ToolStripButton;
        if (tsb != null)
        {
          string x = togerman ? XLBack(tsb.ToolTipText) : XL( tsb.ToolTipText);
          tsb.Text = x;
          tsb.ToolTipText = x;
        }
        else if (tsm != null)
        {
          string x = togerman ? XLBack(tsm.Text) : XL(tsm.Text);
          tsm.Text = x;
        }

      }
    }

    public static void TranslateToolbars(bool togerman)
    {
    }
    public static void TranslateContext(bool togerman)
    {
    }

    public static void TranslateForm(Form fr, bool fromenglish = false) {
      // With German selected (langind 0), the form is left as is unless fromenglish is set.
      if (PreSettingsBase.langind ==0 && !fromenglish) return;

      List<Control> ctrls = FormExtensions.GetAllControls(fr);

      fr.Text = XL(fr.Text, fromenglish);

      foreach (Control c in ctrls)
      {
        // TextBox and ComboBox controls keep their Text.
        if (c is TextBox)
        {
          continue;
        }
        if (c is ComboBox)
        {
          continue;
        }
        if (c is ListView)
        {
          ListView lv = c as ListView;
          foreach (ColumnHeader ch in lv.Columns)
            ch.Text = XL(ch.Text, fromenglish);
          continue;
        }
        // There is no continue here, so a grid also reaches the caption step below; hidden columns
        // keep their headers.
        if (c is DataGridView)
        {
          DataGridView dgv = c as DataGridView;
          foreach (DataGridViewColumn dgc in dgv.Columns)
          {
            if (dgc.Visible)
              dgc.HeaderText = XL(dgc.HeaderText, fromenglish);
          }
        }
        if (c.Name == "ModeButt")
        {
          continue;
        }
        if (c.Text != "")
        {
          string cc = XL(c.Text, fromenglish);

          c.Text = cc;
        }
      }
    }

    /// <summary>
    /// A new table on each call keeps repeated calls free of duplicate-key errors from Add. Keys
    /// are case-sensitive, hence both "Id" and "id".
    /// </summary>
    public static void InitVddlgtxt() {
      VDdia = new Dictionary<string, string>();
      VDdia.Add("Points Editor" , "Punkte editieren" );
      VDdia.Add("Table", "Tabelle" );
      VDdia.Add("Id", "Nr" );
      VDdia.Add("id", "Nr");
      VDdia.Add("Bulge:", "Biegung" );
      VDdia.Add("Bulge", "Biegung");
      VDdia.Add("Close" , "OK" );
      VDdia.Add("Cancel and Exit", "Teil" );
      VDdia.Add("Layer Properties Manager" , "Layer Eigenschaften Manager" );
      VDdia.Add("On", "Ein");
      VDdia.Add("Freeze" , "Frieren" );
      VDdia.Add("Lock", "Sperre");
      VDdia.Add("Color", "Farbe");
      VDdia.Add("Linetype", "Linientyp");
      VDdia.Add("LineWeight", "Linienstärke");
      VDdia.Add("New Layer" , "Neu" );
      VDdia.Add("Delete Layer", "Löschen" );
      VDdia.Add("Set Current" , "Aktiv" );
      VDdia.Add("Select All" , "Alle" );
      VDdia.Add("Clear", "Keine");
      VDdia.Add("Cancel" , "Abbruch" );
      VDdia.Add("Search" , "Suchen" );
      VDdia.Add("Save to file" , "als Datei" );

      VDdia.Add("Number of Copies : ", "Exemplare : ");
      VDdia.Add("Paper" , "Papier" );
      VDdia.Add("by" , "by" );
      VDdia.Add("Custom" , "Benutzer" );
      VDdia.Add("Select Printer" , "Drucker wählen" );
      VDdia.Add("Print" , "drucken" );

      VDdia.Add("Plot Margins" , "Plot Ränder" );
      VDdia.Add("Upside-Down" , "um 180 gedreht" );
      VDdia.Add("Center To Paper" , "Zentrisch" );
      VDdia.Add("Right:" , "Rechts:" );
      VDdia.Add("Bottom:" , "Unten:" );
      VDdia.Add("Left:" , "Links:" );
      VDdia.Add("Top:" , "Oben:" );
      VDdia.Add("Orientation" , "Ausrichtung" );
      VDdia.Add("Landscape" , "Quer" );
      VDdia.Add("Portrait" , "Hoch" );
      VDdia.Add("Scale" , "Maßstab" );
      VDdia.Add("Scale to Fit" , "Anpassen" );
      VDdia.Add("Drawing Units:" , "Zeich. Einheit:" );
      VDdia.Add("Printer Units:" , "Drucker Einheit:" );

      VDdia.Add("Output Options" , "Output Optionen" );
      VDdia.Add("Ignore gradient background color" , "Gradient Hintergrundfarbe ignorieren" );
      VDdia.Add("Greyscale" , "Grau" );
      VDdia.Add("As bitmap" , "als bitmap" );
      VDdia.Add("Pen Assigment" , "Stifte" );
      VDdia.Add("Black and White" , "Schwarzweiss" );
      VDdia.Add("Print Area" , "Print Gebiet" );
      VDdia.Add("Pick" , "Zeigen" );
      VDdia.Add("Window" , "Fenster" );
      VDdia.Add("Extents", "Extents");
      VDdia.Add("Exit", "Exit");
      VDdia.Add("Preview Options" , "Vorschau Optionen" );
      VDdia.Add("Full" , "Voll" );
      VDdia.Add("Partial" , "Teil" );
      VDdia.Add("Update" , "Update" );      
    }
    /// <summary>
    /// First undoes a previous non-German language, then stops if German is selected, without
    /// updating prevlangind. Otherwise it resets dicti, applies the new language and records it.
    /// Example: eEng then eGer returns early, so a later eFra still translates back first.
    /// </summary>
    public static void Reload()
    {
      if (prevlangind != eLang.eGer)
      {
        TranslateDropdown(true);
        TranslateToolbars(true);
        TranslateContext(true);
      }

      if (PreSettingsBase.langind == eLang.eGer) return;

      if (dicti == null)
        dicti = new Dictionary<string, string>();
      else
        dicti.Clear(); 

      TranslateDropdown(false);
      TranslateToolbars(false);
      TranslateContext(false);
      prevlangind = PreSettingsBase.langind;
    }

    /// <summary>
    /// Requires InitVddlgtxt to have run; unknown text throws KeyNotFoundException.
    /// </summary>
    public static string XlVddia(string englishtext)
    {
      return VDdia[englishtext];
    }

    /// <summary>
    /// fromenglish has no effect on the result.
    /// </summary>
    public static string XL( string input,  bool fromenglish = false) {
      return input;
    }
    /// <summary>
    /// Returns the first key whose value matches, or else the input; empty input returns at once.
    /// Needs dicti, which is created by a non-German Reload.
    /// </summary>
    public static string XLBack( string input) {
      if (input == "") return input;
      foreach (KeyValuePair<string, string> kpare in dicti) {
        if (kpare.Value == input) {
          return kpare.Key;
        }
      }
      return input;
    }

  }
}
