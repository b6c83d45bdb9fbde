/*
 * Loads and saves the values of a settings dialog's controls through RegMgr, keyed by each
 * control's Name. LoadFromReg walks the whole control tree into per-type lists, translates the
 * dialog through XL.Dlg, then fills each control from stored values. SaveToReg writes back from
 * those same lists, so LoadFromReg must run first. A Tag of "i" stores a text box or combo box as
 * an integer (parsed text or selected index); otherwise it is stored as text. Check boxes are
 * stored as 1 or 0.
 */
using Melmeren;
using EvvaLio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LandaTro
{
    public class SettingsForm : Form
    {
		List<CheckBox> Cbs;
		/// <summary>
		/// These lists stay null until LoadFromReg builds them, and SaveToReg checks Tbs to detect
		/// that.
		/// </summary>
		List<TextBox> Tbs;
		List<ComboBox> Combos;
		List<Label> Labels;
		/// <summary>
		/// The combo named LangIndex is kept apart: it is filled with the language list and always
		/// loaded as an index.
		/// </summary>
		ComboBox LangCombo=null;

		void FindControls(Control dg)
		{
			foreach (Control c in dg.Controls)
			{
				CheckBox cb = c as CheckBox;
				TextBox tb = c as TextBox;
				ComboBox combo = c as ComboBox;
				Label label = c as Label;
				if (combo != null)
				{
					if(combo.Name== "LangIndex")
						LangCombo = combo;
					else
						Combos.Add(combo);
				}

				if (cb != null)
				{
					Cbs.Add(cb);
				}
				if (tb != null)
				{
					Tbs.Add(tb);
				}
				if (label != null)
				{
					// Only labels tagged "s" are persisted; other labels keep their captions.
					if (label.Tag!=null && label.Tag.ToString() == "s")
						Labels.Add(label);
				}

				// Any control with children is searched, whatever its type, so controls nested in
				// containers are found too.
				if (c.HasChildren)
					FindControls(c);
			}
		}

		internal bool IsInt(Control tb)
		{
			if (tb.Tag == null)
				return false;

			return tb.Tag.ToString() == "i";
		}

		public void LoadFromReg()
		{

			Cbs = new List<CheckBox>();
			Tbs = new List<TextBox>();
			Combos = new List<ComboBox>();
			Labels = new List<Label>();

			FindControls(this);
			// Translation runs before values are loaded, so stored texts written into labels and
			// text boxes afterwards stay as stored.
			XL.Dlg(this);

			if(LangCombo != null)
			{
				string[] langs = BamSprache.AlleSprachenStr();
				for (int i = 0; i < langs.Count(); i++)
				{
					LangCombo.Items.Add(langs[i]);
				}
				// Items are added first, because the stored index refers to this list.
				SetInteger(LangCombo);
			}

			foreach (CheckBox cb in Cbs)
			{
				SetInteger(cb);

			}
			foreach (ComboBox combo in Combos)
			{
				if(IsInt(combo))
					SetInteger(combo);
				else
					SetString(combo);
			}
			foreach (TextBox tb in Tbs)
			{
				if (IsInt(tb))
					SetInteger(tb);
				else
					SetString(tb);
			}
			foreach (Label label in Labels)
			{
				SetString(label);
			}
		}

		public void SaveToReg(bool closedlg=true)
		{
			if (Tbs == null)
			{
				MessageBox.Show("Settingsform error: call LoadFromReg in your ..._load before you call SaveToReg()!");
				return;
			}

			List<Control> ctrlis = new List<Control>();
			ctrlis.AddRange(Cbs);
			ctrlis.AddRange(Tbs);
			ctrlis.AddRange(Combos);
			ctrlis.AddRange(Labels);
			if (LangCombo != null)
				ctrlis.Add(LangCombo);

			foreach (Control cl in ctrlis)
			{
				string name = cl.Name;
				ComboBox combo = cl as ComboBox;
				if (combo != null)
				{
					if (IsInt(combo))
						RegMgr.WriteInt(name, combo.SelectedIndex);
					else					
						RegMgr.WriteStr(name, combo.Text);
					continue;
				}

				CheckBox cb = cl as CheckBox;
				if (cb != null)
				{
					RegMgr.WriteInt(name, cb.Checked ? 1 : 0);
					continue;
				}
				
				TextBox t = cl as TextBox;
				if (t != null)
				{
					if (IsInt(t))
						RegMgr.WriteInt(name, SafeInt(t));
					else
						RegMgr.WriteStr(name, t.Text);
				}

				Label label = cl as Label;
				if (label != null)
				{
					RegMgr.WriteStr(name, label.Text);
				}

			}

			if (closedlg)
				Close();

		}

		/// <summary>
		/// Text that is not a whole number, such as "12a" or an empty box, counts as 0.
		/// </summary>
		int SafeInt(TextBox tb)
		{
			int i;
			if (int.TryParse(tb.Text, out i) == true)
				return i;
			return 0;
		}
		public void SetInteger(Control ct)
		{

			int n = RegMgr.ReadInt(ct.Name, 0);

			ComboBox combo = ct as ComboBox;
			if (combo != null)
			{
				combo.SelectedIndex = n;
			}

			CheckBox cb = ct as CheckBox;
			if (cb != null)
			{
				// Any stored value other than 1 leaves the box unchecked.
				cb.Checked = (n == 1);
			}

			TextBox tb=ct as TextBox;
			if (tb != null)
			{
				// For a text box the read is repeated with its current parsed text, not 0, as the
				// second argument.
				n = RegMgr.ReadInt(ct.Name, SafeInt(tb));
				tb.Text = n.ToString();
			}
		}

		public void SetString(Control ct)
		{
			string s = RegMgr.ReadStr(ct.Name, ct.Text);

			TextBox tb = ct as TextBox;
			ComboBox combo = ct as ComboBox;
			Label label=ct as Label;


			if (tb!=null)
			{
				tb.Text = s;
			}

			if (combo != null)
			{
				combo.Text = s;
				// When the stored text matches no item, the first item is selected instead.
				if(combo.SelectedIndex==-1)
					combo.SelectedIndex = 0;  // letzter index hat nicht auf text gepasst?
			}

			if (label != null)
			{
				label.Text = s;
			}


		}
	}
}
