/*
 * Runs one command from the command line: "red" turns the carpets of a folder into RED files,
 * "label" writes the labels of the given files into a PDF, and "settings" opens the settings
 * dialog. Main sets the registry root first, because Run reads LangIndex and Label reads
 * LayoutIndex through RegMgr. The exit code is 0 on success, 1 on failure and 2 when the command
 * or its argument count is not recognised, which also prints the usage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using EvvaLio;
using Melmeren;

namespace LandaTro
{
    /// <summary>
    /// The program's start: one typed command a run.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The registry key of all the program's settings.
        /// </summary>
        public const string RegRoot = "Software\\MELMEREN\\Label";

        [STAThread]
        static int Main(string[] args)
        {
            // This has to come before Run, which reads every setting under this root.
            RegMgr.SetRegRoot(RegRoot);
            return Run(args);
        }

        /// <summary>
        /// Runs one command under the registry root already set: 0 on success, 1 on failure, 2
        /// for a command it does not know.
        /// </summary>
        public static int Run(string[] args)
        {
            BamTools.LangNr = RegMgr.ReadInt("LangIndex", 0);
            string command = args.Length > 0 ? args[0] : "";
            // "red" takes no folder or one; with none, Red lets the user browse for it. Any other
            // argument count falls through to the usage text.
            if (command == "red" && args.Length <= 2)
                return Red(args.Length == 2 ? args[1] : null);
            // Everything after the PDF path is taken as an input file, so "label out.pdf a.tec"
            // gives one file.
            if (command == "label" && args.Length >= 3)
                return Label(args[1], new List<string>(args).GetRange(2, args.Length - 2));
            if (command == "settings" && args.Length == 1)
            {
                Application.EnableVisualStyles();
                new SettingsDialog().ShowDialog();
                return 0;
            }
            Console.WriteLine("usage: LandaTro red [folder]                combine the carpets of a folder into RED files");
            Console.WriteLine("       LandaTro label <out.pdf> <file>...   print the labels of .tec and .pxml files");
            Console.WriteLine("       LandaTro settings                    edit the settings");
            return 2;
        }

        static int Red(string folder)
        {
            if (folder != null && !Directory.Exists(folder))
            {
                Console.WriteLine("'{0}' is no folder", folder);
                return 1;
            }
            // A null folder opens the browse dialog. A given folder is made absolute before it is
            // searched.
            List<string> files = folder == null ? UtilB.BrowseFolderTec_Pxml() : UtilB.Find_Tec_Pxml(Path.GetFullPath(folder));
            // A null list and a failed Init both end with the same message and exit code 1.
            if (files == null || !MultiCarpet.Init(files))
            {
                Console.WriteLine("no .TEC or .PXML files found");
                return 1;
            }
            bool combined = MultiCarpet.ProzessFiles();
            // These lines are printed before the result is checked, so they also appear when
            // combining fails.
            foreach (CarpFile cf in MultiCarpet.GetCarpetFiles())
                Console.WriteLine("{0}\t{1}", cf, cf.RedFilewPath());
            return combined ? 0 : 1;
        }

        static int Label(string pdf, List<string> files)
        {
            LabelMaker labels = new LabelMaker(pdf);
            if (labels.IsFileError())
                return 1;
            LabelMaker.eLayout layout = (LabelMaker.eLayout)RegMgr.ReadInt("LayoutIndex", 0);
            for (int n = 0; n < files.Count; n++)
            {
                // The A6 layout takes one label per call. The other layouts take a slot that
                // cycles 0 to 3: the fifth file, n = 4, gets slot 0 again.
                int error = layout == LabelMaker.eLayout.eA6 ? labels.AddLabel(files[n]) : labels.AddLabelTalvozo(files[n], n % 4);
                // The first file that fails ends the run before CreatePdf is called.
                if (error != 0)
                    return 1;
            }
            try
            {
                return labels.CreatePdf() == 0 ? 0 : 1;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Mono runs the file itself instead of handing it to the PDF reader: xdg-open does
                // that, and waits while the reader has it open.
                string why;
                try
                {
                    Process open = Process.Start("xdg-open", "\"" + pdf + "\"");
                    // A reader that is still open after 5 seconds counts as success. Only an
                    // xdg-open that has ended with a nonzero code is reported.
                    if (!open.WaitForExit(5000) || open.ExitCode == 0)
                        return 0;
                    why = "xdg-open exited with " + open.ExitCode;
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    why = e.Message;
                }
                Console.WriteLine("{0} is written, but no PDF reader opened it: {1}", pdf, why);
                return 1;
            }
        }
    }
}
