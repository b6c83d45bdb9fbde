/*
 * Static helpers for paths, number parsing, file checks, dialogs and process launching in a
 * Windows Forms app. Parsing first turns commas into dots (CommaToDot, or the inline loop in
 * GetDoublewC) and then calls TryParseNumber, so "3,5" reads as 3.5 whatever the current culture
 * is. OpenFileDlg and BrowseFolderDlg read and store their last used directory through RegMgr, so
 * the next dialog opens where the user left off. GetCurrentFullName supplies the text that
 * FileLocker writes into lock files.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace EvvaLio
{
    /// <summary>
    /// Some additional basic helpers
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The directory path where the running binary is located
        /// </summary>
        /// <returns> function returns a string </returns>
        public static string GetExePath()
        {
            // Location is the full path of the executing assembly's file, and GetDirectoryName
            // strips the file name.
            string xname = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string xpath = Path.GetDirectoryName(xname);
            return xpath;
        }

        public static string GetCurrentFullName()
        {
            string dn = Environment.UserDomainName;
            // Only the user name is lower-cased, e.g. domain "DOM" and user "Max" give "DOM_max".
            string un = Environment.UserName.ToLower();
            return dn + "_" + un;
        }

        public static string Int2(int v)
        {
            string result = "";
            // Pads single digits, e.g. 7 gives "07", while 10 or more stays unchanged.
            if (v < 10)
                result += "0";
            return result + v.ToString();
        }

        public static string GetLogFileName(string prefix)
        {
            DateTime now = DateTime.Now;
            // The stamp has no year, e.g. 3 July 14:05:09 gives "0703_140509", so two calls in the
            // same second produce the same name.
            string stamp = string.Format("{0}{1}_{2}{3}{4}", Int2(now.Month), Int2(now.Day), Int2(now.Hour), Int2(now.Minute), Int2(now.Second));
            // E.g. prefix "run" gives "<exe dir>\run_0703_140509.log".
            string logname = GetExePath() + "\\" + prefix + "_" + stamp + ".log";
            return logname;
        }

        private static bool TryParseNumber(string text, out double value)
        {
            // Callers have already turned commas into dots, so "." is the decimal point here; the
            // invariant culture is tried only if en-US fails.
            if (double.TryParse(text, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out value))
                return true;
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        private static string CommaToDot(string valuein)
        {
            string clean = "";
            // A null input gives "", which fails to parse, so GetDouble returns its default;
            // "1.234,5" becomes "1.234.5", which also fails.
            if (valuein != null)
            {
                foreach (char c in valuein)
                {
                    if (c == ',')
                        clean += ".";
                    else
                        clean += c.ToString();
                }
            }
            return clean;
        }

        /// <summary>
        /// Like GetDouble, but also drops apostrophes used as thousands separators
        /// </summary>
        public static double GetDoublewC(string valuein, double defaultValue)
        {
            string clean = "";
            if (valuein != null)
            {
                foreach (char c in valuein)
                {
                    // Apostrophes are dropped before the comma swap, e.g. "1'234,5" becomes
                    // "1234.5", which parses as 1234.5.
                    if (c == '\'')
                        continue;
                    if (c == ',')
                        clean += ".";
                    else
                        clean += c.ToString();
                }
            }
            double result;
            if (!TryParseNumber(clean, out result))
                result = defaultValue;
            return result;
        }

        public static bool IsInt(string value)
        {
            int dummy;
            return int.TryParse(value, out dummy);
        }

        public static bool IsDouble(string valuein)
        {
            double dummy;
            return TryParseNumber(CommaToDot(valuein), out dummy);
        }

        public static string Double2Str(double val)
        {
            // Always three decimals, e.g. 2.5 gives "2.500"; in a comma culture this prints
            // "2,500", which GetDouble reads back as 2.5 because of CommaToDot.
            return string.Format("{0:0.000}", val);
        }

        public static double GetDouble(string valuein, double defaultValue)
        {
            double result;
            if (!TryParseNumber(CommaToDot(valuein), out result))
                result = defaultValue;
            return result;
        }

        public static bool IsMatching(string input, string key, int numberchars = 1)
        {
            // The input must be the key plus exactly numberchars more characters, e.g. with key
            // "Pos" and 1: "Pos3" is true, "Pos12" false.
            if (input.Length != key.Length + numberchars)
                return false;
            return input.Substring(0, key.Length) == key;
        }

        public static int GetInt(string value, int defaultValue)
        {
            int result;
            if (!int.TryParse(value, out result))
                result = defaultValue;
            return result;
        }

        public static bool GetBool(string value)
        {
            // Only text parsing to 1 is true; "true" fails to parse, falls back to 0, and gives
            // false.
            return GetInt(value, 0) == 1;
        }

        public static bool RemoveReadOnlyAtt(string path)
        {
            FileAttributes attr = File.GetAttributes(path);
            // The return value tells whether the attribute was actually cleared.
            if (!attr.HasFlag(FileAttributes.ReadOnly))
                return false;
            File.SetAttributes(path, attr & ~FileAttributes.ReadOnly);
            return true;
        }

        public static bool IsFileReadOnly(string path)
        {
            // A missing file counts as read-only.
            if (!File.Exists(path))
                return true;
            FileInfo fi = new FileInfo(path);
            return fi.IsReadOnly;
        }

        public static bool CanWriteTo(string path)
        {
            // The probe name is appended directly, so path needs a trailing separator: "C:\data\"
            // probes "C:\data\temp.txt". Only UnauthorizedAccessException maps to false; other IO
            // errors propagate.
            string probe = path + "temp.txt";
            try
            {
                File.Create(probe).Close();
                File.Delete(probe);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        public static bool EnsureFolder(string path)
        {
            // Any exception during creation gives false instead of propagating.
            if (Directory.Exists(path))
                return true;
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static string OpenFileDlg(string filter, string title, string Projroot, string ForcedDir = null)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.AddExtension = true;
            dlg.Filter = filter;
            // The RegMgr directory wins over Projroot unless it is null, and ForcedDir overrides
            // both.
            dlg.InitialDirectory = RegMgr.lastDir() ?? Projroot;
            if (ForcedDir != null)
                dlg.InitialDirectory = ForcedDir;
            dlg.Title = title;
            if (dlg.ShowDialog() != DialogResult.OK)
                return null;
            // The chosen directory is remembered only when no ForcedDir was given.
            if (ForcedDir == null)
                RegMgr.SetlastDir(Path.GetDirectoryName(dlg.FileName));
            return dlg.FileName;
        }

        public static string BrowseFolderDlg(string filter, bool check = true)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = false;
            if (RegMgr.lastFolder() != null)
                dlg.SelectedPath = RegMgr.lastFolder();
            if (dlg.ShowDialog() != DialogResult.OK)
                return null;
            // The parameter filter is a search pattern such as "*.xml"; with check false, an empty
            // folder is still accepted.
            string[] files = Directory.GetFiles(dlg.SelectedPath, filter);
            if (files.Length == 0 && check)
            {
                MessageBox.Show(string.Format("Gewähltes Verzeichnis hat keine {0} Dateien! ({1})", filter, dlg.SelectedPath));
                return null;
            }
            // The folder is remembered only after it has passed the check.
            RegMgr.SetlastFolder(dlg.SelectedPath);
            return dlg.SelectedPath;
        }

        public static string SaveFileDlg(string filter, string title, string Projroot, string ForcedDir = null, string Forcedfilename = null)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.AddExtension = true;
            dlg.Filter = filter;
            dlg.InitialDirectory = RegMgr.lastDir() ?? Projroot;
            if (ForcedDir != null)
                dlg.InitialDirectory = ForcedDir;
            dlg.Title = title;
            if (Forcedfilename != null)
                dlg.FileName = Forcedfilename;
            if (dlg.ShowDialog() != DialogResult.OK)
                return null;
            // Unlike OpenFileDlg, the chosen directory is not stored in RegMgr.
            return dlg.FileName;
        }

        public static bool HasFlag(int props, int flag)
        {
            // True only when every bit of flag is set, e.g. props 6 with flag 2 is true, with flag
            // 3 false; flag 0 is always true.
            return (props & flag) == flag;
        }

        public static bool LaunchApp(string exefile, string optionalpath = null)
        {
            // Looks beside the running application first and falls back to optionalpath only when
            // the file is missing there.
            string exe = Application.StartupPath + "\\" + exefile;
            if (!File.Exists(exe))
            {
                if (optionalpath != null)
                {
                    exe = optionalpath + "\\" + exefile;
                    if (!File.Exists(exe))
                    {
                        MsgBox.ShowF("Cannot find {0} neither at '{1}' nor at the given optional directory!", exefile, Application.StartupPath);
                        return false;
                    }
                }
                else
                {
                    MsgBox.ShowF("Cannot find {0} at {1}!", exefile, Application.StartupPath);
                    return false;
                }
            }
            bool started = false;
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = exe;
                // Any exception from Start is swallowed, and the method then returns false.
                psi.UseShellExecute = true;
                Process proc = new Process();
                proc.StartInfo = psi;
                proc.Start();
                started = true;
            }
            catch (Exception)
            {
            }
            return started;
        }

        public static double Deg2Rad(double deg)
        {
            // E.g. 180 gives Math.PI.
            return deg * Math.PI / 180.0;
        }

        public static bool LaunchExplorer(string filename)
        {
            bool started = false;
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "explorer";
                // Builds the argument /select,"filename", which opens the folder with the file selected.
                psi.Arguments = string.Format("/select,\"{0}\"", filename);
                psi.UseShellExecute = true;
                Process proc = new Process();
                proc.StartInfo = psi;
                proc.Start();
                started = true;
            }
            catch (Exception)
            {
            }
            return started;
        }
    }

}
