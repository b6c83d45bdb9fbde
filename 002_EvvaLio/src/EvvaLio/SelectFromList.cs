/*
 * Modal dialog that lists strings and returns the one the user picks, or null on Cancel or when
 * nothing is selected. Both static Select overloads fill the list box in input order, so the
 * chosen list index maps straight back into selvals.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvvaLio {
    public partial class SelectFromList : Form {
        public SelectFromList() {
            InitializeComponent();
            }

        /// <summary>
        /// If selected appears more than once, the last match is preselected. If it is absent, the
        /// first item is preselected. With an empty list the Count check leaves nothing selected.
        /// </summary>
        public static string Select(List<string> selvals, string title, string selected = null, string labeltxt = null) {
            using (SelectFromList sfl = new SelectFromList()) {
                sfl.Text = title;
                sfl.label.Text = labeltxt == null ? "" : labeltxt;
                int lbindex = 0;
                int i = 0;
                foreach (string sv in selvals) {
                    sfl.lb.Items.Add(sv);
                    if (sv == selected) lbindex = i;
                    i++;
                    }
                if (sfl.lb.Items.Count > lbindex) sfl.lb.SelectedIndex = lbindex;
                // ShowDialog blocks until OK or Cancel closes the form, and the using block
                // disposes the form afterwards.
                DialogResult dr = sfl.ShowDialog();
                if (dr == DialogResult.OK) {
                    int index = sfl.lb.SelectedIndex;
                    if (index == -1)
                        return null;
                    return selvals[index];
                    }

                return null;
                }
            }

        public static string Select(string[] selvals, string title, string selected = null, string labeltxt = null) { 
            using (SelectFromList sfl = new SelectFromList()) {
                sfl.Text = title;
                sfl.label.Text = labeltxt == null ? "" : labeltxt;
                int lbindex = 0;
                int i = 0;
                foreach (string sv in selvals) {
                    sfl.lb.Items.Add(sv);
                    if (sv == selected) lbindex = i;
                    i++;
                    }
                if (sfl.lb.Items.Count > lbindex) sfl.lb.SelectedIndex = lbindex;
                DialogResult dr = sfl.ShowDialog();
                if (dr == DialogResult.OK) {
                    int index = sfl.lb.SelectedIndex;
                    if (index == -1)
                        return null;
                    return selvals[index];
                    }

                return null;
                }
            }

        /// <summary>
        /// OKButt carries DialogResult.OK, which would close the form. Resetting the result to None
        /// keeps the dialog open when nothing is selected.
        /// </summary>
        private void OKButt_Click(object sender, EventArgs e) {
            if (lb.SelectedIndex == -1) {
                MsgBox.Show("nothing selected");
                DialogResult = DialogResult.None;
                }
            else
                Close();
            }

        private void SelectFromList_Load(object sender, EventArgs e) {

            }
        }
    }
