using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvvaLio;
using Microsoft.Win32;

namespace LandaTro.Tests
{
    static class TestData
    {
        public static string NewFolder(params string[] sub)
        {
            string dir = Path.Combine(Path.GetTempPath(), "landatro_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string folder in sub)
                Directory.CreateDirectory(Path.Combine(dir, folder));
            return dir;
        }

        /// <summary>
        /// A tec carpet of bars 150 mm apart, every second one 10 mm shorter and 10 mm in, with the
        /// first band at X 400. The header carries only what the pxml format carries too.
        /// </summary>
        public static string Tec(string folder, string file, string nr, int width, int bars, int ds = 12)
        {
            var lines = new List<string> { "; test carpet", "$1 " + nr, "$2 1020", "$3 Halle Nord", "$5 250", "$7 DYN", "$8 400",
                "$10 Stahlbau GmbH", "$12 Hauptstr. 5", "$13 12345 Neustadt" };
            for (int i = 0; i < bars; i++)
                lines.Add(string.Format("{0} {1} {2} {3} 1", i % 2 * 10, i * 150, width - i % 2 * 10, ds));
            string path = Path.Combine(folder, file);
            File.WriteAllLines(path, lines);
            return path;
        }

        public const string RegRoot = "Software\\LandaTroTests\\Settings";

        /// <summary>
        /// Points the program's settings at an empty key of the tests' own.
        /// </summary>
        public static void ClearSettings()
        {
            Registry.CurrentUser.DeleteSubKeyTree(RegRoot, false);
            RegMgr.SetRegRoot(RegRoot);
            RegMgr.WriteInt("LayoutIndex", 0);
        }

        /// <summary>
        /// Runs action and closes every message box it shows; returns the captions of the boxes.
        /// </summary>
        public static List<string> DismissingBoxes(Action action)
        {
            var captions = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    captions.Add(f.Text);
                    f.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return captions;
        }
    }
}
