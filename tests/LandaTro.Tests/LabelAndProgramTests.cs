/*
 * Covers A6 and A4 label PDFs, the return codes of Program.Run, the settings dialog and the XL
 * text translation. The PDFs are checked by running the Poppler command-line tools pdftotext,
 * pdfinfo and pdfimages as child processes, so these tools must be reachable by name. Carpets
 * writes one TEC file and converts it to pxml, so the same carpet can be printed from both
 * formats. Settings are written through RegMgr before the code that reads them runs.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EvvaLio;
using Melmeren;
using Xunit;

namespace LandaTro.Tests
{
    public class LabelAndProgramTests
    {
        /// <summary>
        /// The tool's whole stdout is read before WaitForExit; waiting first could block once the
        /// redirected output buffer fills.
        /// </summary>
        static string Poppler(string tool, string args)
        {
            var psi = new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// -f and -l limit the extraction to one page, and "-" sends the text to stdout.
        /// </summary>
        static string PageText(string pdf, int page) => Poppler("pdftotext", $"-f {page} -l {page} \"{pdf}\" -");

        /// <summary>
        /// pdfinfo prints a "Pages: n" line, and this parses the n from it.
        /// </summary>
        static int Pages(string pdf) => int.Parse(Regex.Match(Poppler("pdfinfo", $"\"{pdf}\""), @"Pages:\s+(\d+)").Groups[1].Value);

        // Width and height in pixels of the images on a page.
        static string[] Images(string pdf, int page) =>
            Poppler("pdfimages", $"-f {page} -l {page} -list \"{pdf}\"").Split('\n').Skip(2)
                .Where(l => l.Trim() != "").Select(l => string.Join("x", l.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Skip(3).Take(2))).ToArray();

        /// <summary>
        /// ConvertOne writes L1.pxml beside the TEC file, which is the second path returned.
        /// </summary>
        static (string tec, string pxml) Carpets()
        {
            string dir = TestData.NewFolder();
            string tec = TestData.Tec(dir, "L1.TEC", "P1", 3500, 20);
            TecConverter.ConvertOne(tec);
            return (tec, Path.Combine(dir, "L1.pxml"));
        }

        [Fact]
        public void AddLabel_prints_number_texts_size_weight_and_QR_on_two_pages()
        {
            TestData.ClearSettings();
            var (tec, pxml) = Carpets();
            string pdf = Path.Combine(Path.GetDirectoryName(tec), "a6.pdf");
            var labels = new LabelMaker(pdf);
            // AddLabel and CreatePdf return 0 on success.
            Assert.Equal(0, labels.AddLabel(tec));
            Assert.Equal(0, labels.AddLabel(pxml));
            Assert.Equal(0, labels.CreatePdf(false));

            // Each label takes two pages. Pages 1 and 3 carry the address texts, the size and the
            // weight, and page 2 has only the number and the QR code. 3500 is the width given to
            // Tec, and 2850 is the length of 20 bars at a 150 mm pitch.
            Assert.Equal(4, Pages(pdf));
            foreach (int page in new[] { 1, 3 })
            {
                string text = PageText(pdf, page);
                foreach (string expected in new[] { "Stahlbau GmbH", "Hauptstr. 5", "12345 Neustadt", "1020 Halle Nord", "P1", "L/B:3500/2850 mm 72 kg" })
                    Assert.Contains(expected, text);
                Assert.Contains("29x29", Images(pdf, page)); // the QR code: 21 modules and a quiet zone of 4
            }
            Assert.Contains("P1", PageText(pdf, 2));
            Assert.Contains("29x29", Images(pdf, 2));

            // SinglePage keeps each label on one page.
            RegMgr.WriteInt("SinglePage", 1);
            // The same PDF path is reused, and this time the file must hold a single page for one
            // label.
            labels = new LabelMaker(pdf);
            Assert.Equal(0, labels.AddLabel(tec));
            Assert.Equal(0, labels.CreatePdf(false));
            Assert.Equal(1, Pages(pdf));
        }

        /// <summary>
        /// The layout is chosen through the LayoutIndex setting. In the text layout each label
        /// prints "Auftrag" twice and one QR code (8 and 4 across four labels); the QR layout
        /// reverses these counts.
        /// </summary>
        [Theory]
        [InlineData(LabelMaker.eLayout.eTalvozoTxt, 8, 4)]
        [InlineData(LabelMaker.eLayout.eTalvozoQR, 4, 8)]
        public void AddLabelTalvozo_puts_four_labels_on_an_A4_page(LabelMaker.eLayout layout, int orders, int qrcodes)
        {
            TestData.ClearSettings();
            RegMgr.WriteInt("LayoutIndex", (int)layout);
            var (tec, pxml) = Carpets();
            string pdf = Path.Combine(Path.GetDirectoryName(tec), "a4.pdf");
            var labels = new LabelMaker(pdf);
            for (int n = 0; n < 4; n++)
                Assert.Equal(0, labels.AddLabelTalvozo(n % 2 == 0 ? tec : pxml, n));
            Assert.Equal(0, labels.CreatePdf(false));

            Assert.Equal(1, Pages(pdf));
            Assert.Contains("A4", Poppler("pdfinfo", $"\"{pdf}\""));
            string text = PageText(pdf, 1);
            Assert.Equal(orders, Regex.Matches(text, "Auftrag").Count);
            // Both formats give the same 72 kg weight and the same size line.
            Assert.Equal(4, Regex.Matches(text, "Gewicht: 72 kg").Count);
            Assert.Equal(4, Regex.Matches(text, "L/B:3500/2850 mm").Count);
            Assert.Equal(qrcodes, Images(pdf, 1).Count(i => i == "29x29"));
        }

        [Fact]
        public void A_missing_file_stops_the_A6_labels_but_not_the_A4_ones()
        {
            TestData.ClearSettings();
            var (tec, _) = Carpets();
            string dir = Path.GetDirectoryName(tec);
            string missing = Path.Combine(dir, "none.TEC");

            var labels = new LabelMaker(Path.Combine(dir, "a6.pdf"));
            // In A6 mode an error sticks: the missing file returns 2 with one box, and every later
            // AddLabel and CreatePdf also returns 2.
            Assert.Single(TestData.DismissingBoxes(() => Assert.Equal(2, labels.AddLabel(missing))));
            Assert.Equal(2, labels.AddLabel(tec));
            Assert.Equal(2, labels.CreatePdf(false));

            labels = new LabelMaker(Path.Combine(dir, "a4.pdf"));
            Assert.Equal(0, labels.AddLabelTalvozo(tec, 0));
            // In A4 mode the missing file returns 1 and shows a box, yet CreatePdf still returns 0
            // and writes the page with the good label.
            Assert.Single(TestData.DismissingBoxes(() => Assert.Equal(1, labels.AddLabelTalvozo(missing, 1))));
            Assert.Equal(0, labels.CreatePdf(false));
            Assert.Equal(1, Pages(Path.Combine(dir, "a4.pdf")));

            LabelMaker broken = null;
            // The constructor shows one box when the PDF folder does not exist, and IsFileError
            // reports this. OverrideTexts on that object, even with null texts, must not throw.
            Assert.Single(TestData.DismissingBoxes(() => broken = new LabelMaker(Path.Combine(dir, "no", "x.pdf"))));
            Assert.True(broken.IsFileError());
            broken.OverrideTexts("Name", null, null, null, null, null, null, null, null, null);
        }

        [Fact]
        public void Settings_saved_in_the_dialog_are_used_by_the_next_red_run()
        {
            TestData.ClearSettings();
            RegMgr.WriteInt("Tx1Fact", 150);
            RegMgr.WriteInt("LayoutIndex", 2);
            RegMgr.WriteInt("LangIndex", 1);
            RegMgr.WriteInt("DoFill", 1);
            RegMgr.WriteStr("MaxLen", "40");
            using (var dlg = new SettingsDialog())
            {
                dlg.Show();
                // The controls are looked up by Name among the dialog's direct children, and their
                // names match the setting keys.
                Control C(string name) => dlg.Controls[name];
                Assert.True(((CheckBox)C("DoFill")).Checked);
                Assert.False(((CheckBox)C("SinglePage")).Checked);
                Assert.Equal("150", C("Tx1Fact").Text);
                Assert.Equal("40", C("MaxLen").Text);
                Assert.Equal("100", C("MaxMassm").Text); // a missing value keeps the default
                Assert.Equal(2, ((ComboBox)C("LayoutIndex")).SelectedIndex);
                var lang = (ComboBox)C("LangIndex");
                Assert.Equal(BamSprache.AlleSprachenStr(), lang.Items.Cast<string>());
                Assert.Equal(1, lang.SelectedIndex);

                C("MaxMassm").Text = "45";
                ((CheckBox)C("SinglePage")).Checked = true;
                lang.SelectedIndex = 0;
                ((Button)dlg.AcceptButton).PerformClick();
                Assert.False(dlg.Visible);
            }
            Assert.Equal((45, 1, 0, 150, "40"), (RegMgr.ReadInt("MaxMassm"), RegMgr.ReadInt("SinglePage"), RegMgr.ReadInt("LangIndex"), RegMgr.ReadInt("Tx1Fact"), RegMgr.ReadStr("MaxLen")));

            // 1 and 2 weigh 37 kg/m together, with 3 they would weigh 51 kg/m: over the 45 saved.
            string dir = TestData.NewFolder();
            TestData.Tec(dir, "1.TEC", "P1", 3000, 20);
            TestData.Tec(dir, "2.TEC", "P2", 2800, 18);
            TestData.Tec(dir, "3.TEC", "P3", 2600, 16);
            // Program.Run returns 0 when the red run succeeds, 1 when the folder does not exist,
            // and 2 for an unknown command or no arguments.
            Assert.Equal(0, Program.Run(new[] { "red", dir }));
            Assert.Contains(File.ReadAllLines(Path.Combine(dir, "Combination_report.txt")), l => l.Contains("combined weight would be 51 kg/m (max is 45 kg/m)"));
            Assert.True(File.Exists(Path.Combine(dir, "Red", "1_P2.TEC")));

            Assert.Equal(1, Program.Run(new[] { "red", Path.Combine(dir, "none") }));
            Assert.Equal(2, Program.Run(new[] { "print" }));
            Assert.Equal(2, Program.Run(new string[0]));
        }

        [Fact]
        public void XL_strips_text_numbers_and_Dlg_translates_and_restores_a_form()
        {
            BamTools.LangNr = 0;
            // XL.T drops the "(nnnn)" prefix, and text without a prefix passes through unchanged.
            Assert.Equal("Datei", XL.T("(0042)Datei"));
            Assert.Equal("Datei", XL.T("Datei"));
            BamTools.LangNr = 1;
            Assert.Equal("Datei", XL.T("(0042)Datei")); // no translation keeps the German text
            // LangNr is static, so it is set back to 0 before the form test, which expects German
            // texts.
            BamTools.LangNr = 0;

            using (var f = new Form { Text = "(0001)Titel" })
            {
                var ok = new Button { Text = "(0002)Übernehmen" };
                var box = new TextBox { Text = "(0003)Wert" };
                var strip = new ToolStrip();
                var tool = new ToolStripButton("(0004)Neu");
                strip.Items.Add(tool);
                var list = new ListView();
                list.Columns.Add("(0005)Spalte");
                var panel = new Panel();
                var inner = new Label { Text = "(0006)Innen" };
                panel.Controls.Add(inner);
                f.Controls.AddRange(new Control[] { ok, box, strip, list, panel });

                // MainDlg translates the form title, buttons, tool strip items (also filling
                // ToolTipText), ListView column headers and controls nested in panels, but it
                // leaves TextBox text as it is.
                XL.MainDlg(f);
                Assert.Equal(new[] { "Titel", "Übernehmen", "(0003)Wert", "Neu", "Neu", "Spalte", "Innen" },
                    new[] { f.Text, ok.Text, box.Text, tool.Text, tool.ToolTipText, list.Columns[0].Text, inner.Text });

                // After a settings change the texts go back to German first; a text the table
                // does not know cannot be restored.
                ok.Text = "Fremd";
                XL.MainDlg(f, true);
                Assert.Equal(("Titel", "ERROR RESTOREGER", "Innen"), (f.Text, ok.Text, inner.Text));
            }
        }
    }
}
