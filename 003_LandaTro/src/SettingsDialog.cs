/*
 * Builds the settings form in code, one row below the other. Each check box or input is named
 * after the registry value it edits. LoadFromReg fills the controls when the form loads, and
 * SaveToReg writes them back when OK is clicked. The texts set here are the defaults shown for
 * values the registry lacks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LandaTro
{
    /// <summary>
    /// The program's settings: each control is named as the registry value it stands for, and
    /// SettingsForm loads and saves them by that name. The texts given here are the defaults the
    /// program reads when a value is missing.
    /// </summary>
    public class SettingsDialog : SettingsForm
    {
        /// <summary>
        /// The y position, in pixels, of the next row. Each AddCheck or AddRow adds 30, and the
        /// buttons and ClientSize use its final value.
        /// </summary>
        int row;

        public SettingsDialog()
        {
            Text = "Einstellungen";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            AddCheck("DoFill", "Etiketten farbig nach Lage füllen");
            AddCheck("SinglePage", "Nur eine Seite je Etikett");
            AddRow("Tx1Fact", "Schriftgröße Hersteller (%)", new TextBox { Tag = "i", Text = "100" });
            ComboBox layout = new ComboBox { Tag = "i", DropDownStyle = ComboBoxStyle.DropDownList };
            layout.Items.AddRange(new object[] { "A6", "A4 mit Text", "A4 mit QR-Code" });
            AddRow("LayoutIndex", "Etikettenformat", layout);
            AddRow("MaxMassm", "Max. Gewicht (kg/m)", new TextBox { Tag = "i", Text = "100" });
            AddRow("MaxLen", "Max. Länge (m)", new TextBox { Text = "50" });
            AddCheck("IsTesting", "Testbetrieb");
            AddRow("MaxPc", "Max. Stabanzahl", new TextBox { Tag = "i", Text = "200" });
            AddRow("MaxPcEle", "Max. Teppichanzahl", new TextBox { Tag = "i", Text = "20" });
            AddRow("LangIndex", "Sprache", new ComboBox { Tag = "i", DropDownStyle = ComboBoxStyle.DropDownList });

            // The buttons sit 10 px below the last row; the client height adds 50 px so they fit.
            Button ok = new Button { Text = "OK", Location = new Point(220, row + 10), Size = new Size(90, 28) };
            Button cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(318, row + 10), Size = new Size(90, 28) };
            // Only OK has a handler, so Cancel closes the form without writing to the registry.
            ok.Click += (s, e) => SaveToReg();
            Controls.Add(ok);
            Controls.Add(cancel);
            ClientSize = new Size(420, row + 50);
            AcceptButton = ok;
            CancelButton = cancel;
            // The load is hooked to Load rather than done here, so it runs after the constructor
            // has added every named control.
            Load += (s, e) => LoadFromReg();
        }

        void AddCheck(string name, string text)
        {
            // A check box spans the full width; label rows split at x = 220 into a caption and an
            // input.
            Controls.Add(new CheckBox { Name = name, Text = text, Location = new Point(12, row + 12), Size = new Size(396, 24) });
            row += 30;
        }

        void AddRow(string name, string text, Control input)
        {
            // The caption sits 3 px lower than its input, at row + 15 against row + 12.
            Controls.Add(new Label { Text = text, Location = new Point(12, row + 15), Size = new Size(200, 20) });
            input.Name = name;
            input.Location = new Point(220, row + 12);
            input.Size = new Size(188, 24);
            Controls.Add(input);
            row += 30;
        }
    }
}
