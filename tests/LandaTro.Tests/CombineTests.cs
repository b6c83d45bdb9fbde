/*
 * Covers how carpet TEC files are combined into RED files. Each test first clears the stored
 * settings, which every test shares, then writes carpets into a fresh folder with TestData. It
 * starts a run either through MultiCarpet.Init on the files found followed by ProzessFiles, or
 * through Program.Run with "red". It then reads back the Red subfolder, the per-folder
 * Combination_report.txt and the carpet entries that MultiCarpet holds. Init has to come before
 * ProzessFiles and GetCarpetFiles, because they work on the list it was given.
 */
using System;
using System.IO;
using System.Linq;
using EvvaLio;
using Xunit;

namespace LandaTro.Tests
{
    public class CombineTests
    {
        /// <summary>
        /// The run writes one report per carpet folder, and the tests search its lines for the "is
        /// possible" or "Fail &gt;&gt; " entries.
        /// </summary>
        static string[] Report(string dir) => File.ReadAllLines(Path.Combine(dir, "Combination_report.txt"));

        [Fact]
        public void ProzessFiles_rolls_three_fitting_carpets_into_one_RED_file()
        {
            TestData.ClearSettings();
            string dir = TestData.NewFolder();
            // Each next carpet is narrower and has fewer bars than the one before it (3000/20,
            // 2800/18, 2600/16), so each one can sit inside the previous one.
            TestData.Tec(dir, "1.TEC", "P1", 3000, 20);
            TestData.Tec(dir, "2.TEC", "P2", 2800, 18);
            TestData.Tec(dir, "3.TEC", "P3", 2600, 16);

            Assert.True(MultiCarpet.Init(UtilB.Find_Tec_Pxml(dir)));
            Assert.True(MultiCarpet.ProzessFiles());

            // The RED file is named after the first file's base name followed by the other
            // carpets' numbers: "1" + "_P2" + "_P3".
            string red = Path.Combine(dir, "Red", "1_P2_P3.TEC");
            var files = MultiCarpet.GetCarpetFiles().OrderBy(f => f.FilewPath()).ToList();
            // "(RED)" marks the file whose name the combined file takes, and "(-)" marks the
            // absorbed ones.
            Assert.Equal(new[] { "1.TEC (RED)", "2.TEC (-)", "3.TEC (-)" }, files.Select(f => f.ToString()));
            // All three entries share one RED path; the Replace lets the comparison work whatever
            // separator RedFilewPath uses.
            Assert.All(files, f => Assert.Equal(Path.GetFullPath(red), Path.GetFullPath(f.RedFilewPath().Replace('\\', '/'))));
            Assert.Contains(Report(dir), l => l.Contains("Try to combine P2+P1(topmost/outher) with 3(bottom/inner)... is possible"));

            var combined = new Carpet();
            Assert.True(combined.ReadXMLorTEC(red));
            // The expected 54 bars are 16 + 18 + 20, and the combined carpet keeps the outer
            // carpet's number, P1. Traced from the offsets, the bar pitch is 150 mm: P3 runs
            // 0..2250 (15 gaps), P2 starts 300 later at 2550 and ends at 5100 (17 gaps), and P1
            // runs from 5400 to 8250 (19 gaps).
            Assert.Equal((54, "RED", "P1"), (combined.Bars.Count, combined.MelmerenType, combined.Nr));
            // Inner carpets first; each next one 300 mm after the last bar of the one before.
            Assert.Equal(new[] { 0, 2250, 2550, 5100, 5400, 8250 },
                new[] { combined.Bars[0].Offset, combined.Bars[15].Offset, combined.Bars[16].Offset, combined.Bars[33].Offset, combined.Bars[34].Offset, combined.Bars[53].Offset });
            // The combined width is the outer carpet's 3000, not the sum of the widths.
            Assert.Equal(3000, combined.Width_i);
        }

        [Fact]
        public void Sub_carpets_give_back_the_carpets_they_were_made_of()
        {
            TestData.ClearSettings();
            string dir = TestData.NewFolder();
            TestData.Tec(dir, "1.TEC", "P1", 3000, 20);
            TestData.Tec(dir, "2.TEC", "P2", 2800, 18);
            Assert.True(MultiCarpet.Init(UtilB.Find_Tec_Pxml(dir)));
            Assert.True(MultiCarpet.ProzessFiles());
            var combined = new Carpet();
            Assert.True(combined.ReadXMLorTEC(Path.Combine(dir, "Red", "1_P2.TEC")));
            var two = new Carpet();
            Assert.True(two.ReadXMLorTEC(Path.Combine(dir, "2.TEC")));

            // The second argument of SetBarIndexes is an exclusive end. Bars 0..17 are the inner
            // P2, so its length is 17 × 150 = 2550, and its weight is the original file's BarMass
            // truncated to an int.
            var sub = new SubCarpet(combined, "P2");
            sub.SetBarIndexes(0, 18);
            sub.GetDims(out int wi, out int le, out int kg);
            Assert.Equal((2800, 2550), (wi, le));
            Assert.Equal((int)two.BarMass, kg);
            Assert.True(kg > 40);

            var outer = new SubCarpet(combined, "P1");
            outer.SetBarIndexes(18, 38);
            // GetCarpet rebases the bars so the first offset is 0, giving a length of 19 × 150 =
            // 2850. Its Weight is the sum of the three masses, truncated.
            Carpet one = outer.GetCarpet();
            Assert.Equal((20, 0, 3000, 2850), (one.Bars.Count, one.Bars[0].Offset, one.Width_i, one.Length_i));
            Assert.Equal((int)(one.BarMass + one.BandMass_pxml + one.SpiralMass_pxml), one.Weight);
            // GetExtent keeps the combined offsets: P1 starts at 2550 + 300 = 2850 and ends at
            // 2850 + 2850 = 5700.
            var ext = outer.GetExtent(0, 1, 1);
            Assert.Equal((0f, 3000f, 2850f, 5700f), (ext.MinX, ext.MaxX, ext.MinY, ext.MaxY));
        }

        [Fact]
        public void Red_on_a_relative_folder_combines_lower_case_tec_files_per_layer()
        {
            TestData.ClearSettings();
            // The two subfolders act as reinforcement layers, and carpets combine only within one
            // folder.
            string dir = TestData.NewFolder("UETA", "UXSI");
            TestData.Tec(Path.Combine(dir, "UXSI"), "1.tec", "P1", 3000, 20);
            TestData.Tec(Path.Combine(dir, "UXSI"), "2.tec", "P2", 2800, 18);
            TestData.Tec(Path.Combine(dir, "UETA"), "3.tec", "P3", 2600, 16);
            string cwd = Environment.CurrentDirectory;
            // The run is given a relative folder name, so the working directory has to be its
            // parent. It is process-wide, so the finally block restores it.
            Environment.CurrentDirectory = Path.GetDirectoryName(dir);
            try
            {
                // DismissingBoxes returns the message boxes shown during the call, so an empty
                // result means the run finished with no box and returned 0.
                Assert.Empty(TestData.DismissingBoxes(() => Assert.Equal(0, Program.Run(new[] { "red", Path.GetFileName(dir) }))));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
            Assert.True(File.Exists(Path.Combine(dir, "UXSI", "Red", "1_P2.tec")));
            Assert.True(File.Exists(Path.Combine(dir, "UETA", "Red", "3.tec")));
            // Carpet 3 is alone in UETA, so it is written uncombined, and UETA's own report gives
            // the reason.
            Assert.Contains(Report(Path.Combine(dir, "UETA")), l => l.Contains("Different reinforcement layers"));
        }

        [Fact]
        public void An_unreadable_file_stops_the_red_run()
        {
            TestData.ClearSettings();
            string dir = TestData.NewFolder();
            string one = TestData.Tec(dir, "1.TEC", "P1", 3000, 20);
            string two = TestData.Tec(dir, "2.TEC", "P2", 2800, 18);
            string bad = Path.Combine(dir, "3.TEC");
            // This text is not a carpet, so reading this file fails.
            File.WriteAllText(bad, "no carpet");

            Assert.True(MultiCarpet.Init(new System.Collections.Generic.List<string> { one, two, bad }));
            // ProzessFiles returns false and shows at least one box, and no Red folder is created.
            Assert.NotEmpty(TestData.DismissingBoxes(() => Assert.False(MultiCarpet.ProzessFiles())));
            Assert.False(Directory.Exists(Path.Combine(dir, "Red")));
        }

        [Theory]
        [InlineData("layer", "Different reinforcement layers")]
        [InlineData("weight", "combined weight would be")]
        [InlineData("width", "Inner carpet must be smaller than outher!")]
        public void A_carpet_that_does_not_fit_is_reported_and_written_on_its_own(string rule, string reason)
        {
            TestData.ClearSettings();
            string dir = TestData.NewFolder("UETA", "UXSI");
            string first = Path.Combine(dir, "UETA");
            TestData.Tec(first, "1.TEC", "P1", 3000, 20);
            TestData.Tec(first, "2.TEC", "P2", 2800, 18);
            // 1 and 2 weigh 37 kg/m together, with 3 they would weigh 51 kg/m.
            if (rule == "weight")
                RegMgr.WriteInt("MaxMassm", 45);
            // The rule decides how carpet 3 fails. For "layer" it goes to the other folder, for
            // "width" it is 2900 wide, which is wider than P2's 2800, and for "weight" the lowered
            // MaxMassm of 45 rejects it.
            TestData.Tec(rule == "layer" ? Path.Combine(dir, "UXSI") : first, "3.TEC", "P3", rule == "width" ? 2900 : 2600, 16);

            Assert.True(MultiCarpet.Init(UtilB.Find_Tec_Pxml(dir)));
            Assert.True(MultiCarpet.ProzessFiles());

            // The fail line has to carry the reason that matches the rule.
            Assert.Contains(Report(first), l => l.Contains("with 3(bottom/inner)... Fail >> ") && l.Contains(reason));
            Assert.True(File.Exists(Path.Combine(first, "Red", "1_P2.TEC")));
            Assert.True(File.Exists(Path.Combine(rule == "layer" ? Path.Combine(dir, "UXSI") : first, "Red", "3.TEC")));
            var three = MultiCarpet.GetCarpetFiles().Single(f => f.FilewPath().EndsWith("3.TEC"));
            // A carpet written on its own shows neither the "(RED)" nor the "(-)" suffix.
            Assert.Equal("3.TEC", three.ToString());
        }
    }
}
