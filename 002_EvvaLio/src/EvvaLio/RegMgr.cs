/*
 * Keeps per-user UI state under HKEY_CURRENT_USER: form size and position, widths of visible grid
 * columns, tree node values and selection, last-used folders, and plain int and string values.
 * Paths are built at call time from the shared static reg_root, so SetRegRoot should run first;
 * otherwise values land under the "unknown" subkey. The grid methods append the grid name to
 * reg_root for the loop and put the old root back afterward. Reads check with IsKeyExist first and
 * fall back to defaults. Stopwatch measures elapsed seconds from Environment.TickCount.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;

namespace EvvaLio
{
	public static class RegMgr
	{
		/// <summary>
		/// Every method reads this root. While a grid save or restore is running it briefly holds
		/// the grid's subkey, so any other call made in between uses that subkey.
		/// </summary>
		public static string reg_root = "unknown";

		public static void SetRegRoot(string s)
		{
			reg_root = s;
		}

		public static void SaveDlgPos(Form frm, string tx = null)
		{
			// A maximized form is saved with height 0, which RestoreDlgPos reads as the signal to
			// maximize instead of sizing.
			bool b = frm.WindowState == FormWindowState.Maximized;
			// The subkey is "DLG_" plus tx, or the form caption when tx is null, so save and
			// restore must pass the same tx.
			string s = "DLG_" + (tx ?? frm.Text);
			SetDlgParams(s, b ? 0 : frm.Height, frm.Width, frm.Location.X, frm.Location.Y);
		}

		// size and position
		public static void RestoreDlgPos(Form frm, string tx = null)
		{
			string s = "DLG_" + (tx ?? frm.Text);
			int h, w, x, y;
			if (GetDlgParams(s, out h, out w, out x, out y))
			{
				if (h == 0)
					frm.WindowState = FormWindowState.Maximized;
				else
				{
					// If either coordinate is negative, both are reset, e.g. (-8, 120) becomes (0,
					// 0).
					if (x < 0 || y < 0)
						x = y = 0;
					// A position beyond 1500 or 800, e.g. x = 1700, also resets the size to 600 by
					// 400.
					if (x > 1500 || y > 800)
					{
						x = y = 0; h = 400; w = 600;
					}
					// Minimum sizes apply only when tx is "Main": a saved height of 150 becomes
					// 400 and a width of 300 becomes 600.
					if (tx == "Main")
					{
						if (h < 200) h = 400;
						if (w < 400) w = 600;
					}
					string txt = string.Format("{0}: x {1} y {2} wi {3} he {4}", s, x, y, w, h);
					Point ptn = new Point();
					ptn.X = x; ptn.Y = y;
					frm.Height = h;
					frm.Width = w;
					frm.Location = ptn;
				}
			}
		}


		public static void SaveGridWidths(DataGridView grid)
		{
			string s1, s;
			IsKeyExist("SOFTWARE\\DORVEVIA", "LicMan", true);
			// Makes sure the grid's subkey exists under the current root before the root is
			// switched to it.
			IsKeyExist(reg_root, grid.Name, true);
			s1 = reg_root;
			// Each column width is written under the grid subkey as "<column name>.w".
			SetRegRoot(reg_root + "\\" + grid.Name);
			foreach (DataGridViewColumn col in grid.Columns)
			{
				if (!col.Visible) continue;
				s = col.Name + ".w";
				WriteInt(s, col.Width);
			}
			SetRegRoot(s1);
		}

		public static void RestoreGridWidths(DataGridView grid)
		{
			string s1, s;
			s1 = reg_root;
			SetRegRoot(reg_root + "\\" + grid.Name);
			foreach (DataGridViewColumn col in grid.Columns)
			{
				if (!col.Visible) continue;
				s = col.Name + ".w";
				// A width of 0 means nothing was stored, so the column keeps its current width.
				int wid = ReadInt(s, 0);
				if (wid == 0)
					continue;
				col.Width = wid;
			}
			SetRegRoot(s1);
		}

		public static string GetRegRoot()
		{
			return reg_root;
		}

		public static string lastDir()
		{
			// Returns null when the value is missing.
			return (string)Registry.GetValue(@"HKEY_CURRENT_USER\" + reg_root, "lastDir", null);
		}
		public static void SetlastDir(string dir)
		{
			Registry.SetValue(@"HKEY_CURRENT_USER\" + reg_root, "lastDir", dir);
		}

		public static string lastFolder()
		{
			return (string)Registry.GetValue(@"HKEY_CURRENT_USER\" + reg_root, "lastFolder", null);
		}
		public static void SetlastFolder(string dir)
		{
			Registry.SetValue(@"HKEY_CURRENT_USER\" + reg_root, "lastFolder", dir);
		}

		public static void WriteInt(string key, int val)
		{
			Registry.SetValue(@"HKEY_CURRENT_USER\" + reg_root, key, val);
		}
		public static void WriteStr(string key, string val)
		{
			Registry.SetValue(@"HKEY_CURRENT_USER\" + reg_root, key, val);
		}

		public static int ReadInt(string key, int defval = 0)
		{
			// With a null key, IsKeyExist checks reg_root itself and never creates it.
			if (!IsKeyExist(reg_root, null, false))
				return defval;
			return (int)Registry.GetValue(@"HKEY_CURRENT_USER\" + reg_root, key, defval);
		}
		public static string ReadStr(string key, string defval = "")
		{
			if (!IsKeyExist(reg_root, null, false))
				return defval;
			Object val;
			// The default is a non-string 0, so a missing value fails the as-cast below and yields
			// defval.
			val = Registry.GetValue(@"HKEY_CURRENT_USER\" + reg_root, key, 0);
			if (val == null)
				return defval;
			string sval = val as string;
			if (sval == null)
				return defval;
			return sval;
		}
		public static string ReadFolder(string key, string defval = "")
		{
			string s = ReadStr(key, defval);
			int n = s.Length;
			if (n == 0)
				return defval;
			// Removes one trailing backslash, e.g. "C:\data\" becomes "C:\data".
			if (s[n - 1] == '\\')
				s = s.Substring(0, n - 1);
			return s;
		}


		public static void SetDlgParams(string dlgname, int he, int wi, int x, int y)
		{
			string path = "HKEY_CURRENT_USER\\" + reg_root + "\\" + dlgname;
			Registry.SetValue(path, "Height", he);
			Registry.SetValue(path, "Width", wi);
			Registry.SetValue(path, "PosX", x);
			Registry.SetValue(path, "PosY", y);
		}

		public static void SetDlgParam(string dlgname, string key, int val)
		{
			string path = "HKEY_CURRENT_USER\\" + reg_root + "\\" + dlgname;
			Registry.SetValue(path, key, val);
		}

		public static bool RemoveValue(string path, string keyname)
		{
			// The path is relative to HKEY_CURRENT_USER. DeleteValue throws for a missing value,
			// which is why callers check for it first.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true);
			if (key == null)
			{
				return false;
			}
			key.DeleteValue(keyname);
			key.Close();
			return true;
		}



		// Returns true if key already exists.
		public static bool IsKeyExist(string regnode_underHKCU, string key, bool create)
		{
			// When key is null, the node itself is checked and creation is turned off.
			string path = regnode_underHKCU;
			if (key != null)
				path += "\\" + key;
			else
				create = false;
			RegistryKey newKey = Registry.CurrentUser.OpenSubKey(path, false);
			if (newKey == null)
			{   // not found ...
				if (!create)
					return false;

				// Creates the parent and then the child. The method still returns false, so the
				// result means "existed before this call".
				RegistryKey rk = Registry.CurrentUser.CreateSubKey(regnode_underHKCU);
				rk.CreateSubKey(key);
				rk.Close();

				return false;
			}
			newKey.Close();
			return true;
		}


		public static void SaveNode(string nodetag, int value)
		{
			string dlgname = "Tree";
			string path = "HKEY_CURRENT_USER\\" + reg_root + "\\" + dlgname;
			IsKeyExist(reg_root, dlgname, true);
			// A value of 0 deletes the entry. The 5000 default is a sentinel that detects whether
			// the value exists, so RemoveValue is only called on an existing value.
			if (value == 0)
			{
				int val = (int)Registry.GetValue(path, nodetag, 5000);
				if (val != 5000)
					RemoveValue(reg_root + "\\" + dlgname, nodetag);
				return;
			}
			Registry.SetValue(path, nodetag, value);
		}

		public static void SaveSelected(string key, TreeNode nod)
		{
			string dlgname = "Tree";
			string path = "HKEY_CURRENT_USER\\" + reg_root + "\\" + dlgname;
			if (nod == null)
			{  // no selection, delete potential entry ..
				// "hello" is a sentinel default that lets the code delete only when a value is
				// actually stored.
				string s = (string)Registry.GetValue(path, key, "hello");
				if (s != "hello")
					RemoveValue(reg_root + "\\" + dlgname, key);
			}
			else
				Registry.SetValue(path, key, nod.Tag.ToString());
		}

		// returns empty string if no Tag saved in registry
		public static string ReadSelected(string key)
		{
			if (!IsKeyExist(reg_root, "Tree", false))
				return "";
			string dlgname = "Tree";
			string path = "HKEY_CURRENT_USER\\" + reg_root + "\\" + dlgname;
			return (string)Registry.GetValue(path, key, "");
		}

		public static int ReadNode(string key)
		{
			if (!IsKeyExist(reg_root, "Tree", false))
				return 0;
			string dlgname = "Tree";
			string path = "HKEY_CURRENT_USER\\" + reg_root + "\\" + dlgname;
			// Returns 0 when the value is missing.
			return (int)Registry.GetValue(path, key, 0);
		}

		// size and position
		public static bool GetDlgParams(string dlgname, out int he, out int wi, out int x, out int y)
		{
			x = y = 0;
			wi = 0;
			// 8000 marks "not found". A stored height of exactly 8000 is also reported as missing.
			he = 8000;
			if (!IsKeyExist(reg_root, dlgname, false))
				return false;     // not found!
			string path = "HKEY_CURRENT_USER\\" + reg_root + "\\" + dlgname;
			try
			{
				he = (int)Registry.GetValue(path, "Height", 8000);
			}
			catch (Exception exc)
			{
				// If the cast fails, he keeps 8000, so the method returns false after the message.
				MessageBox.Show("An error has occurred: " + exc.Message);
			}
			if (he == 8000)
				return false; // error, not found!
			wi = (int)Registry.GetValue(path, "Width", 0);
			x = (int)Registry.GetValue(path, "PosX", 0);
			y = (int)Registry.GetValue(path, "PosY", 0);
			return true;
		}
		// single value
		public static bool GetDlgParam(string dlgname, string key, out int val)
		{
			val = 8000;
			if (!IsKeyExist(reg_root, dlgname, false))
				return false;     // not found!
			string path = "HKEY_CURRENT_USER\\" + reg_root + "\\" + dlgname;
			try
			{
				// Same sentinel scheme as GetDlgParams: 8000, whether defaulted or left after an
				// exception, gives false.
				val = (int)Registry.GetValue(path, key, 8000);
			}
			catch (Exception exc)
			{
				MessageBox.Show("An error has occurred: " + exc.Message);
			}
			if (val == 8000)
				return false; // error, not found!
			return true;
		}
	}

	public class Stopwatch
	{
		private int time_start;
		public Stopwatch()
		{
			time_start = Environment.TickCount;
		}

		public double ellapsed()
		{
			int ticks = Environment.TickCount;
			// TickCount is in milliseconds, so 2500 ticks gives 2.5 seconds.
			return (ticks - time_start) / 1000.0;
		}

		public void ShowEllapsed(string msg, bool restart = false)
		{
			// A string ignores the %s format, so the text reads like "load:2.5000".
			MessageBox.Show(string.Format("{0:%s}:{1:F4}", msg, ellapsed()));
			// Restarting happens after the reading, so the next interval starts from now.
			if (restart)
				time_start = Environment.TickCount;
		}

		public string EllapsedTxt(string msg, bool restart = false)
		{
			string txt = string.Format("{0:%s}:{1:F4}", msg, ellapsed());
			if (restart)
				time_start = Environment.TickCount;
			return txt;
		}
	}


}
