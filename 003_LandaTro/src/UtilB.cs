/*
 * Locates .TEC files, or .PXML files as a fallback, under a folder the user picks or one given by
 * path. Find_Tec_Pxml searches the folder itself, then fixed named subfolders, then each immediate
 * subfolder in turn, stopping at the first stage that yields files. BrowseFolderTec_Pxml wraps
 * this in a folder dialog and remembers the last folder through RegMgr. EnablePxml switches every
 * .PXML fallback on or off.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using EvvaLio;
using System.Runtime.CompilerServices;

namespace LandaTro
{
    // Util ohne projektgebundenem

    public static class UtilB
    {

		static public bool EnablePxml = true;

		/// <summary>
		/// The files of a folder with the extension of pattern ("*.TEC"), matched ignoring case as
		/// Windows does.
		/// </summary>
		static string[] GetFiles(string folder, string pattern)
		{
			// The leading "*" is dropped, so "*.TEC" matches "a.tec" and "b.Tec".
			return Directory.GetFiles(folder).Where(f => Path.GetExtension(f).Equals(pattern.Substring(1), StringComparison.OrdinalIgnoreCase)).ToArray();
		}

		public static List<string> BrowseFolderTec_Pxml(bool check=true)
		{
			// fkt als helferlein



			var dlg = new FolderBrowserDialog();
			dlg.ShowNewFolderButton= false;

			if (RegMgr.lastFolder()!=null)
			dlg.SelectedPath = RegMgr.lastFolder();

			var res = dlg.ShowDialog();
			if (res != DialogResult.OK) return null;

			var lis = Find_Tec_Pxml(dlg.SelectedPath);

			// Null means nothing was found at any stage; the message appears only when check is
			// true.
			if(lis==null)
			{
				if(check)
					MessageBox.Show(string.Format("Gewähltes Verzeichnis hat keine *.tec und keine *.PXML Dateien! ({0})",dlg.SelectedPath));
				return null;
			}

			if (lis.Count() != 0)
				RegMgr.SetlastFolder(dlg.SelectedPath);
			return lis;
		}

		public static List<string> Find_Tec_Pxml(string selectedpath, bool parsechild = true, bool forcepxml = false)
		{

			var lis = new List<string>();

			// The nested calls below pass false, so a missing subfolder yields an empty list
			// rather than an exception from Directory.GetFiles.
			if (parsechild == false)
				if (Directory.Exists(selectedpath) == false) return lis;

			var l = GetFiles(selectedpath, "*.TEC");
			bool found = !l.Length.Equals(0);
			bool pxmlfound = false;
			// .PXML files here count only when the folder has no .TEC files.
			if (!found && EnablePxml)
			{
				l = GetFiles(selectedpath, "*.PXML");
				pxmlfound = !l.Length.Equals(0);
			}

			// Adds .PXML files to the .TEC files found, but they are kept below only if .TEC was
			// found; .PXML files already found are not added again.
			if (forcepxml && !pxmlfound)
			{
				var lp = GetFiles(selectedpath, "*.PXML");
				var l2 = l.ToList();
				for (int i = 0; i < lp.Length; i++)
				{
					l2.Add(lp[i]);
				}
				l = l2.ToArray();
			}

			if (found || pxmlfound)
			{
				for (int i = 0; i < l.Length; i++)
				{
					var ext = Path.GetExtension(l[i]).ToUpper();
					if (ext == ".TEC" || ext== ".PXML")
						lis.Add(l[i]);
				}
				return lis;
			}

			// Nested calls never look past their own folder.
			if (parsechild == false)
				return lis;

			// Results from all eight fixed subfolders are combined, with .TEC preferred over .PXML
			// in each one separately.
			lis.AddRange( Find_Tec_Pxml(selectedpath + "\\UETA", false));
			lis.AddRange(Find_Tec_Pxml(selectedpath + "\\UXSI",false));
			
			lis.AddRange(Find_Tec_Pxml(selectedpath + "\\OXSI", false));
			lis.AddRange(Find_Tec_Pxml(selectedpath + "\\OETA", false));


			lis.AddRange(Find_Tec_Pxml(selectedpath + "\\1", false));
			lis.AddRange(Find_Tec_Pxml(selectedpath + "\\2", false));
			lis.AddRange(Find_Tec_Pxml(selectedpath + "\\3", false));
			lis.AddRange(Find_Tec_Pxml(selectedpath + "\\4", false));

			if (lis.Count() != 0)
				return lis;

			// Otherwise only the first immediate subfolder holding .TEC files is returned; deeper
			// levels are not searched.
			var lisdir = Directory.GetDirectories(selectedpath);
			for (int i = 0; i < lisdir.Count(); i++)
			{
				var l2 = GetFiles(lisdir.ElementAt(i), "*.tec");
				for (int j = 0; j < l2.Length; j++)
				{
					lis.Add(l2[j]);
				}

				if (lis.Count() != 0)
					return lis;
			}

			// pxml-lauf

			if(EnablePxml)
			{ 
			lisdir = Directory.GetDirectories(selectedpath);
			for (int i = 0; i < lisdir.Count(); i++)
			{
				var l2 = GetFiles(lisdir.ElementAt(i), "*.PXML");
				for (int j = 0; j < l2.Length; j++)
				{
					lis.Add(l2[j]);
				}

				if (lis.Count() != 0)
					return lis;
			}
			}
			// The nested calls return an empty list when they find nothing, but the top-level
			// search returns null.
			return null;

		}

	}


}
