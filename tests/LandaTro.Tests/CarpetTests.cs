using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Xml;
using Xunit;

namespace LandaTro.Tests
{
    /// <summary>
    /// Reads TEC and pxml carpet files, converts TEC to pxml, weighs carpets and looks for carpet
    /// files in a folder.
    /// </summary>
    public class CarpetTests
    {
        [Fact]
        public void ReadTec_reads_header_four_addresses_and_bars_in_offset_order()
        {
            // The file sits in a UXSI folder, and LageIndex below expects 2 from that folder.
            string dir = TestData.NewFolder("UXSI");
            string path = Path.Combine(dir, "UXSI", "A.TEC");
            // Bar lines have five numbers: QuerMas, Offset, Len, then two more. They are given out
            // of order (300, 0, 150) so that the sorting by Offset is checked. Address keys run
            // $n0 to $n7 for address n, so $33 is the third address's PLZAndOrt and $47 the
            // fourth's Mail.
            File.WriteAllLines(path, new[]
            {
                "; header", "$1 P12", "$2 1020", "$3 Halle Nord", "$4 Halle", "$5 250", "$6 12.35", "$7 Wall", "$8 420",
                "$10 Stahlbau GmbH", "$11 Werk 2", "$12 Hauptstr. 5", "$13 12345 Neu Stadt", "$14 D", "$15 0711 1", "$16 0711 2", "$17 a@b.de",
                "$20 Planer", "$33 54321 Dorf", "$47 x@y.de", "",
                "10 300 4000 12 2", "  0   0 4200 14 1", "5 150 4100 12 1",
            });
            var c = new Carpet();
            Assert.True(c.ReadXMLorTEC(path));

            // Lfdnr is the number in "P12"; a TEC file is never Ispxml.
            Assert.Equal(("P12", 12, false), (c.Nr, c.Lfdnr, c.Ispxml));
            Assert.Equal(new[] { "1020", "Halle Nord", "Halle" }, new[] { c.BtData.ProjNr, c.BtData.ProjBez, c.BtData.Proj });
            Assert.Equal((250.0, 12.35), (c.BtData.Thickness, c.BtData.HkoteOK));
            Assert.Equal(("Wall", 420), (c.MelmerenType, c.BandOffset_tec));
            // $10 to $17 fill the first address; PLZ and Ort are also taken apart from $13.
            var a = c.alleAddr[0];
            Assert.Equal(new[] { "Stahlbau GmbH", "Werk 2", "Hauptstr. 5", "12345 Neu Stadt", "12345", "Neu Stadt ", "D", "0711 1", "0711 2", "a@b.de" },
                new[] { a.Name1, a.Name2, a.Strasse, a.PLZAndOrt, a.PLZ, a.Ort, a.Land, a.Tel, a.Fax, a.Mail });
            Assert.Equal(("Planer", "54321 Dorf", "x@y.de"), (c.alleAddr[1].Name1, c.alleAddr[2].PLZAndOrt, c.alleAddr[3].Mail));

            // Bars are sorted by Offset, and each bar keeps its own QuerMas.
            Assert.Equal(new[] { 0, 150, 300 }, c.Bars.Select(b => b.Offset));
            Assert.Equal(new[] { 0, 5, 10 }, c.Bars.Select(b => b.QuerMas));
            // Width 4200 comes from the 4200 mm bar at QuerMas 0; Length 300 is the last Offset.
            Assert.Equal((4200, 300), (c.Width_i, c.Length_i));
            Assert.Equal(2, c.LageIndex());
            int x;
            // The out value is the $8 band offset negated: 420 gives -420.
            Assert.Equal(4200, c.FirstRowMaxLen(out x));
            Assert.Equal(-420, x);

            // Without $1 the file name is the number.
            string plain = Path.Combine(dir, "P7.TEC");
            // With no $1 and no layer folder, Nr is the file name, PosInt is its digits and the
            // layer is 0.
            File.WriteAllLines(plain, new[] { "0 0 1000 12 1" });
            var p = new Carpet();
            Assert.True(p.ReadTec(plain));
            Assert.Equal(("P7", 7, 0), (p.Nr, p.PosInt(), p.LageIndex()));
            // A file in an output folder Red is of its parent's layer.
            Directory.CreateDirectory(Path.Combine(dir, "UXSI", "Red"));
            File.Copy(plain, Path.Combine(dir, "UXSI", "Red", "P7.TEC"));
            p = new Carpet();
            Assert.True(p.ReadTec(Path.Combine(dir, "UXSI", "Red", "P7.TEC")));
            // Red is an output folder, so the layer is read from the folder above it (UXSI = 2).
            Assert.Equal(2, p.LageIndex());

            // A line of another kind makes the file unreadable.
            foreach (string bad in new[] { "0 0 1000 12", "0 0 x 12 1", "$9 nine", "$18 eight", "text" })
            {
                // A valid $1 comes first, so only the bad line can make the read fail.
                File.WriteAllLines(plain, new[] { "$1 P1", bad });
                Assert.False(new Carpet().ReadTec(plain), bad);
            }
            Assert.False(new Carpet().ReadTec(Path.Combine(dir, "missing.TEC")));
            // ReadXMLorTEC reports the failure in exactly one message box, which the helper
            // dismisses.
            Assert.Single(TestData.DismissingBoxes(() => Assert.False(new Carpet().ReadXMLorTEC(plain))));
        }

        /// <summary>
        /// Band X positions in a pxml, taken from each Outline's X, sorted.
        /// </summary>
        static int[] BandXs(string pxml)
        {
            var doc = new XmlDocument();
            doc.Load(pxml);
            return doc.GetElementsByTagName("Outline").Cast<XmlNode>().Select(o => int.Parse(o["X"].InnerText)).OrderBy(v => v).ToArray();
        }

        [Fact]
        public void ConvertOne_writes_a_pxml_that_reads_back_as_the_mirrored_carpet()
        {
            string dir = TestData.NewFolder();
            string tecpath = TestData.Tec(dir, "M1.TEC", "P1", 3500, 20);
            TecConverter.ConvertOne(tecpath);
            string pxmlpath = Path.Combine(dir, "M1.pxml");
            Assert.True(File.Exists(pxmlpath));

            var tec = new Carpet();
            var pxml = new Carpet();
            Assert.True(tec.ReadXMLorTEC(tecpath));
            Assert.True(pxml.ReadXMLorTEC(pxmlpath));
            Assert.True(pxml.Ispxml);
            // Length 2850 is 19 gaps of 150 between the 20 bars.
            Assert.Equal((20, 3500, 2850), (pxml.Bars.Count, pxml.Width_i, pxml.Length_i));
            Assert.Equal(tec.Weight, pxml.Weight, 9);
            Assert.Equal(("P1", "1020", "Halle Nord", "DYN", 250.0), (pxml.Nr, pxml.BtData.ProjNr, pxml.BtData.ProjBez, pxml.MelmerenType, pxml.BtData.Thickness));
            Assert.Equal(("Stahlbau GmbH", "Hauptstr. 5", "12345 Neustadt"), (pxml.alleAddr[0].Name1, pxml.alleAddr[0].Strasse, pxml.alleAddr[0].PLZAndOrt));
            // Mirroring puts a bar's far end at the start: pxml QuerMas = Width - QuerMas - Len.
            for (int i = 0; i < tec.Bars.Count; i++)
                Assert.Equal(tec.Width_i - tec.Bars[i].QuerMas - tec.Bars[i].Len, pxml.Bars[i].QuerMas);

            // Tec bands at X 400, 1950 and 3500 (the last within the bars' 3500): mirrored in pxml.
            Assert.Equal(new[] { 0, 1550, 3100 }, BandXs(pxmlpath));
            // A pxml X grid starts at 0, but a TEC one starts at minus its $8 offset (-400), and
            // its X runs backwards (ConvX(100) = 3400).
            Assert.Equal((0, 0), (pxml.BandOffset_pxml, tec.BandOffset_pxml));
            Assert.Equal(-400, tec.GetXBaseValue());
            Assert.Equal(0, pxml.GetXBaseValue());
            Assert.Equal(3500 - 100f, tec.ConvX(100));
            Assert.Equal(100f, pxml.ConvX(100));

            // The parts compare equal across the two formats.
            Assert.True(tec.BtData.Compare(pxml.BtData, true));
            for (int i = 0; i < 4; i++)
                Assert.True(tec.alleAddr[i].Compare(pxml.alleAddr[i], true));
            for (int i = 0; i < tec.Bars.Count; i++)
                Assert.True(tec.Bars[i].Compare(pxml.Bars[i], true, tec));
            // A real difference is reported.
            pxml.Bars[0].Len++;
            Assert.Equal(new[] { "Fehler" }, TestData.DismissingBoxes(() => Assert.False(tec.Bars[0].Compare(pxml.Bars[0], true, tec))));
        }

        [Fact]
        public void Weight_is_bars_bands_and_spirals_on_the_band_grid()
        {
            string dir = TestData.NewFolder();
            // Two bars of 3000 mm, Ds 10, at Y 0 and 1000; the grid from 400 gives bands at 400 and 1950.
            string path = Path.Combine(dir, "W.TEC");
            File.WriteAllLines(path, new[] { "$8 400", "0 0 3000 10 1", "0 1000 3000 10 1" });
            var c = new Carpet();
            Assert.True(c.ReadXMLorTEC(path));
            // Two bars, each 3 m long with Ds 10 (r² = 25 mm²), at 7850 kg/m³ come to about 3.70
            // kg.
            double bars = 2 * 3.0 * Math.PI * 25 * 1e-6 * 7850;
            // Two bands, each 1 m across the bars from Y 0 to 1000: an 18 x 0.8 mm section plus
            // the spiral weight per metre.
            double bands = 2 * 1.0 * (18 * 0.8 * 1e-6 * 7850 + new BandData().SpiralWeight());
            Assert.Equal(bars, c.BarMass, 9);
            Assert.Equal(bars + bands, c.Weight, 9);
            Assert.Equal("1000", c.RingLen);
            // The last band at 1950 ends 1050 before the 3000 mm bar end.
            Assert.Equal(3000 - 1950, c.BandOffset_pxml);

            // A band line that no bar crosses (1950, between the bars) makes no band.
            File.WriteAllLines(path, new[] { "$8 400", "0 0 1000 10 1", "0 500 1000 10 1", "2000 0 1000 10 1" });
            c = new Carpet();
            Assert.True(c.ReadXMLorTEC(path));
            Assert.Equal(c.BarMass + 0.5 * (18 * 0.8 * 1e-6 * 7850 + new BandData().SpiralWeight()), c.Weight, 9);
            TecConverter.ConvertOne(path);
            // The single band at 400 is mirrored to 3000 - 400.
            Assert.Equal(new[] { 3000 - 400 }, BandXs(Path.Combine(dir, "W.pxml")));
        }

        [Fact]
        public void ConvertAll_converts_the_paths_the_host_leaves_in_MMFTEC1()
        {
            // Without an MMFTEC1 block nothing is converted.
            Assert.Equal(0, TecConverter.ConvertAll());

            string dir = TestData.NewFolder();
            string tec = TestData.Tec(dir, "H1.TEC", "P1", 2000, 4);
            // An unreadable file beside it keeps its earlier pxml and is not listed.
            string bad = TestData.Tec(dir, "H2.TEC", "P2", 2000, 4);
            File.AppendAllText(bad, "no bar\r\n");
            File.WriteAllText(Path.Combine(dir, "H2.pxml"), "earlier");
            // Layout: a count char, then each path preceded by a char holding its length. Each
            // char is written as two UTF-16 bytes.
            string list = (char)2 + "" + (char)tec.Length + tec + (char)bad.Length + bad;
            using (var block = MemoryMappedFile.CreateNew("MMFTEC1", 2 * list.Length))
            {
                using (var acc = block.CreateViewAccessor())
                {
                    for (int i = 0; i < list.Length; i++)
                        acc.Write(2 * i, list[i]);
                }
                // The 2 counts both listed paths, though only H1 converts.
                Assert.Equal(2, TecConverter.ConvertAll());
            }
            // files holds the TEC and pxml paths only for files that converted.
            Assert.Equal(new[] { tec, Path.Combine(dir, "H1.pxml") }, TecConverter.files);
            Assert.True(File.Exists(Path.Combine(dir, "H1.pxml")));
            Assert.Equal("earlier", File.ReadAllText(Path.Combine(dir, "H2.pxml")));
        }

        [Fact]
        public void Find_Tec_Pxml_prefers_tec_then_looks_into_the_layer_folders()
        {
            string dir = TestData.NewFolder("UETA", "2", "other");
            File.WriteAllText(Path.Combine(dir, "a.PXML"), "");
            // A folder with only a pxml gives that pxml, but any TEC hides it.
            Assert.Equal(new[] { "a.PXML" }, UtilB.Find_Tec_Pxml(dir).Select(Path.GetFileName));
            File.WriteAllText(Path.Combine(dir, "b.TEC"), "");
            Assert.Equal(new[] { "b.TEC" }, UtilB.Find_Tec_Pxml(dir).Select(Path.GetFileName));

            string layers = TestData.NewFolder("UETA", "2", "other");
            File.WriteAllText(Path.Combine(layers, "UETA", "u.TEC"), "");
            File.WriteAllText(Path.Combine(layers, "2", "z.PXML"), "");
            File.WriteAllText(Path.Combine(layers, "other", "o.tec"), "");
            // With nothing at the top level, only the UETA and 2 layer folders are searched, so
            // "other" is never searched.
            Assert.Equal(new[] { "u.TEC", "z.PXML" }, UtilB.Find_Tec_Pxml(layers).Select(Path.GetFileName));

            string nothing = TestData.NewFolder("UETA");
            // Null, not an empty list, when nothing is found.
            Assert.Null(UtilB.Find_Tec_Pxml(nothing));
        }
    }
}
