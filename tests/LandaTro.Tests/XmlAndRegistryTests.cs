/*
 * Tests the XML helpers and the registry settings manager. XmlH stores attributes in a file under
 * an "XML" root, keyed by element name and an optional id. The XmlDocument extensions write
 * arrays, paths, points and info values that read back correctly even when the thread culture
 * changes in between. The registry tests point RegMgr at their own key under HKEY_CURRENT_USER,
 * clear it before use and restore the previous root in finally, because RegMgr's root is shared
 * state. The form extensions save a dialog's bounds and splitter and restore them onto another
 * form whose caption starts with the same word.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using EvvaLio;
using Microsoft.Win32;
using XMLExt;
using Xunit;

namespace LandaTro.Tests
{
    public class XmlAndRegistryTests
    {
        [Fact]
        public void WriteStr_and_ReadStr_keep_attributes_in_a_file()
        {
            // A fresh file name, so the first read runs before the file exists.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                // Reading from a file that does not exist yet gives null.
                Assert.Null(XmlH.ReadStr(file, "Pen", null, "color"));
                Assert.Equal(eErrorCode.eNoErr, XmlH.WriteStr(file, "Pen", null, "color", "red"));
                XmlH.WriteStr(file, "Pen", null, "width", "2");
                XmlH.WriteStr(file, "Brush", null, "color", "blue");
                Assert.Equal("red", XmlH.ReadStr(file, "Pen", null, "color"));
                Assert.Equal("2", XmlH.ReadStr(file, "Pen", null, "width"));
                Assert.Equal("blue", XmlH.ReadStr(file, "Brush", null, "color"));
                Assert.Null(XmlH.ReadStr(file, "Brush", null, "width"));
                var doc = new XmlDocument();
                doc.Load(file);
                Assert.Equal("XML", doc.DocumentElement.Name);
                // Attributes written under the same element name share one element, so Pen's
                // colour and width give a single Pen child beside Brush.
                Assert.Equal(2, doc.DocumentElement.ChildNodes.Count);

                // The id tells apart elements with the same name: "1" and "2" read back
                // separately, and "3" is missing.
                XmlH.WriteStr(file, "Layer", "1", "name", "UETA");
                XmlH.WriteStr(file, "Layer", "2", "name", "UXSI");
                Assert.Equal("UETA", XmlH.ReadStr(file, "Layer", "1", "name"));
                Assert.Equal("UXSI", XmlH.ReadStr(file, "Layer", "2", "name"));
                Assert.Null(XmlH.ReadStr(file, "Layer", "3", "name"));
                Assert.Null(XmlH.ReadStr(file, "Rope", null, "name"));
            }
            finally
            {
                // The temp file is deleted even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void Arrays_paths_points_and_info_values_round_trip()
        {
            var doc = new XmlDocument();
            doc.WriteDblArray("Arr", new[] { 1.5, -2, 3 });
            Assert.Equal(new[] { 1.5, -2, 3 }, doc.ReadDblArray("Arr"));
            // A second write replaces the array; it does not append.
            doc.WriteDblArray("Arr", new[] { 4.0 });
            Assert.Equal(new[] { 4.0 }, doc.ReadDblArray("Arr"));
            // A missing array reads as empty, not null.
            Assert.Empty(doc.ReadDblArray("Missing"));

            doc = new XmlDocument();
            doc.LoadXml("<XML id=\"0\"><Aa id=\"1\"><Bb id=\"2\"/><Bb id=\"3\"/></Aa></XML>");
            var b3 = (XmlElement)doc.DocumentElement.FirstChild.LastChild;
            string path = b3.GetPath();
            // The path is the element name, "!", then each level from the root as name=id joined
            // by dots.
            Assert.Equal("Bb!XML=0.Aa=1.Bb=3", path);
            // Substring(3) drops the "Bb!" prefix and leaves the chain that NodeFromPath resolves.
            Assert.Same(b3, doc.NodeFromPath(path.Substring(3)));
            Assert.Null(doc.NodeFromPath("XML=0.Cc=1"));
            // The Bb elements sit under Aa, yet the next id is 4, one past the highest Bb id 3.
            Assert.Equal(4, doc.DocumentElement.NextAvailID("Bb"));
            // A missing element goes under the root element of a loaded document.
            doc.WriteString("Cc", "a", "1");
            Assert.Equal("1", doc.DocumentElement["Cc"].GetAttribute("a"));
            // FindNodeB creates the missing Dd under the root element.
            Assert.Same(doc.DocumentElement, doc.FindNodeB("Dd").ParentNode);

            var outline = doc.DocumentElement.AddNode("Outline");
            outline.AddPt(new GEOM.Point3d(1.5, -2, 30), 1);
            var p = outline.InnerPt(1);
            Assert.Equal(new[] { 1.5, -2, 30 }, new[] { p.X, p.Y, p.Z });

            outline.AddInfoValue("Len", "mm", 2.5);
            outline.AddInfoValue_Int("Cnt", "pc", 7);
            // The value is stored in V with three decimals, 2.5 becoming "2.500".
            Assert.Equal("2.500", outline.FindNodebyTypeB("ElemInfoVal", "Len").Attributes["V"].Value);
            Assert.Equal(2.5, outline.InfoValue("Len", 0));
            Assert.Equal(7, outline.InfoValue_Int("Cnt", 0));
            Assert.Equal(-1, outline.InfoValue("Other", -1));
            // Called on a null node, the extension still returns the default.
            Assert.Equal(-1, ((XmlNode)null).InfoValue("Len", -1));

            // Written where the decimal comma is used, read where it is not, and the other way.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // Point 2 is written under the decimal comma, and Len, written earlier, is read
                // back under it.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                outline.AddPt(new GEOM.Point3d(1.5, -2, 30), 2);
                Assert.Equal(2.5, outline.InfoValue("Len", 0));
                // Point 2 written under de-DE is read under en-US and still gives 1.5.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                Assert.Equal(1.5, outline.InnerPt(2).X);
            }
            finally
            {
                // The thread culture is put back so later tests on the same thread see the
                // original.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        const string TestRoot = "Software\\LandaTroTests\\Evva";

        /// <summary>
        /// DeleteSubKeyTree with false does not throw when the key is absent, so clearing works on
        /// a first run too.
        /// </summary>
        static void ClearRoot()
        {
            Registry.CurrentUser.DeleteSubKeyTree(TestRoot, false);
            RegMgr.SetRegRoot(TestRoot);
        }

        [Fact]
        public void RegMgr_values_dialog_parameters_tree_nodes_and_grid_widths()
        {
            string old = RegMgr.GetRegRoot();
            try
            {
                ClearRoot();
                // Missing values give the supplied default.
                Assert.Equal(5, RegMgr.ReadInt("Count", 5));
                Assert.Equal("def", RegMgr.ReadStr("Name", "def"));
                RegMgr.WriteInt("Count", 42);
                RegMgr.WriteStr("Name", "Hall");
                RegMgr.WriteStr("Folder", "C:\\Data\\");
                Assert.Equal(42, RegMgr.ReadInt("Count", 5));
                Assert.Equal("Hall", RegMgr.ReadStr("Name"));
                // Count holds an int, so reading it as a string gives the default.
                Assert.Equal("def", RegMgr.ReadStr("Count", "def"));
                // ReadFolder drops the trailing backslash.
                Assert.Equal("C:\\Data", RegMgr.ReadFolder("Folder"));

                Assert.False(RegMgr.GetDlgParams("DLG_X", out _, out _, out _, out _));
                RegMgr.SetDlgParams("DLG_X", 300, 400, 10, 20);
                Assert.True(RegMgr.GetDlgParams("DLG_X", out int h, out int w, out int x, out int y));
                Assert.Equal(new[] { 300, 400, 10, 20 }, new[] { h, w, x, y });
                RegMgr.SetDlgParam("DLG_X", "split", 8000);
                Assert.False(RegMgr.GetDlgParam("DLG_X", "split", out _)); // 8000 is the "not found" marker
                RegMgr.SetDlgParam("DLG_X", "split", 77);
                Assert.True(RegMgr.GetDlgParam("DLG_X", "split", out int split));
                Assert.Equal(77, split);

                Assert.Equal(0, RegMgr.ReadNode("node1"));
                RegMgr.SaveNode("node1", 3);
                Assert.Equal(3, RegMgr.ReadNode("node1"));
                // Saving 0 reads back as 0, the same as a node never saved.
                RegMgr.SaveNode("node1", 0);
                Assert.Equal(0, RegMgr.ReadNode("node1"));
                RegMgr.SaveSelected("sel", new TreeNode("a") { Tag = "T7" });
                Assert.Equal("T7", RegMgr.ReadSelected("sel"));
                // A null node stores an empty string.
                RegMgr.SaveSelected("sel", null);
                Assert.Equal("", RegMgr.ReadSelected("sel"));
                // Removing from a key that does not exist returns false.
                Assert.False(RegMgr.RemoveValue(TestRoot + "\\Nothing", "sel"));

                var grid = new DataGridView { Name = "Grid1" };
                grid.Columns.Add("A", "A");
                grid.Columns.Add("B", "B");
                grid.Columns["B"].Width = 55;
                // Grid widths live in a subkey named after the grid, with value "column.w".
                RegMgr.SetRegRoot(TestRoot + "\\Grid1");
                RegMgr.WriteInt("A.w", 123);
                RegMgr.SetRegRoot(TestRoot);
                // Only A has a stored width; B keeps its 55, and RegMgr's root is back at TestRoot
                // afterwards.
                RegMgr.RestoreGridWidths(grid);
                Assert.Equal(123, grid.Columns["A"].Width);
                Assert.Equal(55, grid.Columns["B"].Width);
                Assert.Equal(TestRoot, RegMgr.GetRegRoot());

                ClearRoot(); // saving on a fresh registry: the settings root does not exist yet
                // Saving creates the missing keys and stores the current widths, A at 123, so the
                // later restore undoes the change to 10.
                RegMgr.SaveGridWidths(grid);
                grid.Columns["A"].Width = 10;
                RegMgr.RestoreGridWidths(grid);
                Assert.Equal(123, grid.Columns["A"].Width);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(TestRoot, false);
                // The root in use before the test is restored even after a failure.
                RegMgr.SetRegRoot(old);
            }
        }

        [Fact]
        public void Dialog_position_and_splitter_are_saved_and_restored()
        {
            string old = RegMgr.GetRegRoot();
            try
            {
                ClearRoot();
                using (var f = new Form { Text = "Layer Properties", StartPosition = FormStartPosition.Manual })
                {
                    var sc = new SplitContainer { Width = 300 };
                    f.Controls.Add(sc);
                    // Bounds are x 40, y 50, width 500, height 350, stored in the order height,
                    // width, x, y.
                    f.SetBounds(40, 50, 500, 350);
                    sc.SplitterDistance = 120;
                    f.SaveDlgPos();
                }
                // The key is "DLG_" plus the first word of the caption, so "Layer Properties"
                // saves under DLG_Layer.
                Assert.True(RegMgr.GetDlgParams("DLG_Layer", out int h, out int w, out int x, out int y));
                Assert.Equal(new[] { 350, 500, 40, 50 }, new[] { h, w, x, y });
                // "Layer other" shares that first word and so restores the saved bounds and
                // splitter distance.
                using (var f = new Form { Text = "Layer other", StartPosition = FormStartPosition.Manual })
                {
                    var sc = new SplitContainer { Width = 300 };
                    f.Controls.Add(sc);
                    f.RestoreDlgPos();
                    Assert.Equal(new System.Drawing.Rectangle(40, 50, 500, 350), f.Bounds);
                    Assert.Equal(120, sc.SplitterDistance);
                }
                // Far off positions come back at the corner with a default size.
                RegMgr.SetDlgParams("DLG_Far", 300, 400, 2000, 20);
                using (var f = new Form { Text = "Far", StartPosition = FormStartPosition.Manual })
                {
                    f.RestoreDlgPos();
                    // Saved at x 2000 with width 400, the form comes back at (0, 0) with size 600
                    // by 400.
                    Assert.Equal(new System.Drawing.Rectangle(0, 0, 600, 400), f.Bounds);
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(TestRoot, false);
                RegMgr.SetRegRoot(old);
            }
        }
    }
}
