/*
 * Translates the texts of a dialog and its child controls in place through BamSprache, according
 * to BamTools.LangNr. MainDlg runs Dlg in up to three modes. RestoreGer puts back source texts
 * recorded earlier, Save translates while recording each translated text against its source in
 * GermanDlg, and Normal only translates. The recorded map lets a dialog be translated again after
 * the language changes, when its controls hold translated rather than source texts.
 */
using EvvaLio;
using System.Collections.Generic;
using System.Windows.Forms;
using Melmeren;

namespace LandaTro
{
    public static class XL
    {

        /// <summary>
        /// Passed to every BamSprache.Trans call and reset to an empty string at the start of each
        /// Dlg.
        /// </summary>
        internal static string[] senye = new string[1];

        internal static Dictionary<string, string> GermanDlg = new Dictionary<string, string>();

        internal static XlMode currMode = XlMode.Normal;
        internal enum XlMode { Normal = 0, Save = 1, RestoreGer = 2 };


        public static void ListGer()
        {


            string s = "";
            foreach(var kv in GermanDlg)
            {
                s += string.Format("\n'{0}' = '{1}'", kv.Key,kv.Value);
            }

            MsgBox.Show(s);
        }

        public static string T(string input)
        {
            
            // Restoring skips translation; a text missing from the map, such as one changed since
            // the Save pass, becomes "ERROR RESTOREGER".
            if (currMode == XlMode.RestoreGer)
            {
                string german;
                if (GermanDlg.TryGetValue(input, out german))
                    return german;
                return "ERROR RESTOREGER";
            }

            string result = Tsub(input);

            if(currMode == XlMode.Save)
            {
                string s;
                // When two sources translate to the same text, the first mapping is kept and the
                // clash is reported, since only one of them can be restored.
                if(GermanDlg.TryGetValue(result,out s))
                {
                    if (s != input)
                        MsgBox.ShowF("before {0} vs now {1}", s, input);
                }
                else
                    GermanDlg.Add(result, input);
            }

            return result;

        }

        public static string Tsub(string input)
        {

            // A four-digit "(nnnn)" prefix selects a translation by number. For "(0042)Datei",
            // language 0 gives "Datei", and other languages use entry 42, falling back to "Datei"
            // when that entry is empty.
            if(input.Length>5 && input[0]=='(' && input[5]==')' && int.TryParse(input.Substring(1, 4), out _))
            {
                if (BamTools.LangNr == 0)
                    return input.Substring(6);

                string sub = input.Substring(1, 4);
                int n = int.Parse(sub);
                string trans = BamSprache.Trans(n, senye);
                if (trans.Length > 0)
                    return trans;
                return input.Substring(6);
            }


            // Language 0 returns the text unchanged, and so does an empty translation.
            if (BamTools.LangNr == 0)
                return input;

            string s = BamSprache.Trans(input, 0, senye);
            if (s.Length > 0)
                return s;

            return input;
        }


        public static void MainDlg(Control dlg, bool settingschanged=false,int langnr=0)
        {


            // The old map is used for restoring before it is cleared and rebuilt.
            if (settingschanged)
            {
                currMode = XlMode.RestoreGer;
                Dlg(dlg);
            }
            GermanDlg.Clear();

            currMode = XlMode.Save;
            Dlg(dlg);

            currMode = XlMode.Normal;
        }

        public static void Dlg(Control dlg)
        {

            senye[0] = "";
            dlg.Text = T(dlg.Text);
            foreach (Control c in dlg.Controls)
            {

                // toolbar?
                ToolStrip toolstrip = c as ToolStrip;
                if (toolstrip != null)
                {
                    // Only ToolStripButton items are translated, and each tooltip copies its
                    // button's translated text; the toolstrip's children are not visited.
                    foreach (var o in toolstrip.Items)
                    {
                        ToolStripButton item = o as ToolStripButton;
                        if (item != null)
                        {
                            item.Text = T(item.Text);
                            item.ToolTipText = item.Text;
                        }
                    }
                    continue;
                }
                // Listview
                if (c is ListView)
                {
                    ListView lv = c as ListView;
                    foreach (ColumnHeader header in lv.Columns)
                    {
                        header.Text = T(header.Text);
                    }
                    continue;
                }
                // Datagridview?
                if (c is DataGridView)
                {
                    DataGridView dg = c as DataGridView;
                    foreach (DataGridViewColumn h in dg.Columns)
                    {
                        // Hidden columns keep their headers. There is no continue here, so the
                        // grid's own Text is translated and its children are visited too.
                        if (h.Visible == true)
                            h.HeaderText = T(h.HeaderText);
                    }
                }
                // Texbox? nichts übersetzen
                if (c is TextBox)
                {
                    // Text boxes keep their text, and their children are not visited.
                    continue;
                }

                c.Text = T(c.Text);


                if (c.HasChildren)
                    Dlg(c);
            }
        }

    }
}
