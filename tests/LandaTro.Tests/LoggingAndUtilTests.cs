/*
 * Covers the logging classes, the file locker, the string, number and folder helpers, the bitmap
 * gray conversions, walking through form controls, and the Xlater dialog texts. The log files are
 * read through ReadShared, which lets a logger keep its file open during the check. Each test
 * builds and removes its own temp files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EvvaLio;
using LGGER;
using Xunit;

namespace LandaTro.Tests
{
    public class LoggingAndUtilTests
    {
        /// <summary>
        /// FileShare.ReadWrite lets the file be read while a logger still holds it open for
        /// writing. Both line endings are split, and empty lines are dropped.
        /// </summary>
        static string[] ReadShared(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(fs).ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void LoggerX_writes_nested_blocks_through_TracerX_and_keeps_disabled_ones_quiet()
        {
            // The DebugFun block at the end logs this method's name in upper case, framed by BEGIN
            // and END.
            string Me = nameof(LoggerX_writes_nested_blocks_through_TracerX_and_keeps_disabled_ones_quiet).ToUpper();
            LoggerX.EnableLog("tests");
            try
            {
                LoggerX.BeginFunc("OUTER");
                LoggerX.Log("value {0}", 7);
                // A block begun with false hides its own BEGIN/END and any Log calls inside it,
                // but LogSure still writes, indented like its parent.
                LoggerX.BeginFunc("MUTED", false);
                LoggerX.Log("hidden");
                LoggerX.LogSure("sure {0}", 1);
                LoggerX.EndFunc();
                LoggerX.LogStack();
                // RetInt closes the open OUTER block, which gives the "OUTER END" line, returns
                // its argument and leaves tabs at 0.
                Assert.Equal(1, LoggerX.RetInt(1));
                Assert.Equal(0, LoggerX.tabs);
                using (new DispLogger()) { }
            }
            finally
            {
                LoggerX.DisableLog();
            }
            // After DisableLog, "after" is not written, but the DebugFun begin and end lines still
            // are.
            LoggerX.Log("after");
            using (LoggerX.DebugFun()) { }

            var lines = ReadShared(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TracerX.log"))
                .Select(l => l.Substring(l.IndexOf(" tests ") + 7)).ToList();
            Assert.Equal(new[] { "OUTER BEGIN", "     value 7", "     sure 1", "        **OUTER, ", "OUTER END", Me + " BEGIN", Me + " END" }, lines);
        }

        [Fact]
        public void LoggerM_writes_the_log_and_the_numbered_script_and_SerialLogger_stamps_lines()
        {
            var logger = new LoggerM();
            LoggerM.Log("plain {0}", 1);
            // LogIface writes to the log with a tab and "True", and to TestProg.cs as a numbered
            // script line with lower-case "true".
            LoggerM.LogIface("flag = {0}", true);
            LoggerM.Enable(false);
            // Enable(false) mutes Log, yet LogCb is still written to the log.
            LoggerM.Log("muted");
            LoggerM.LogCb("callback");
            LoggerM.Enable(true);
            LoggerM.CloseIface();

            var log = ReadShared(Path.Combine(Application.StartupPath, "BAMCADlog.txt"));
            const string header = "//*** AUTOMATICALLY CREATED CODE ";
            Assert.Equal(new[] { header, "plain 1", "\tflag = True", "callback", "return true;", "}  // function" }, log);
            var script = ReadShared(Path.Combine(Application.StartupPath, "TestProg.cs"));
            Assert.Equal(new[] { header, "/*  1*/\t\tflag = true", "/*  2*/\treturn true;", "/*  3*/\t}  // function" }, script);

            string path = Path.GetTempFileName();
            var serial = new SerialLogger();
            serial.Open(path);
            serial.Write("Start");
            serial.Close();
            // SerialLogger puts an hh:mm:ss stamp in front of each line, with no separator.
            Assert.Matches(@"^\d\d:\d\d:\d\dStart$", File.ReadAllLines(path).Single());
            File.Delete(path);
        }

        [Fact]
        public void FileLocker_writes_and_releases_its_lock_file()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Assert.True(Util.EnsureFolder(dir));
            string file = Path.Combine(dir, "plan.xml");
            var locker = new FileLocker(file);
            // Creating a FileLocker writes plan.lck next to plan.xml and records the current user
            // as its owner.
            Assert.True(FileLocker.IsLocked(file));
            Assert.True(File.Exists(Path.Combine(dir, "plan.lck")));
            Assert.Equal(Util.GetCurrentFullName(), FileLocker.FileOwner(file));
            Assert.True(locker.EnableSave());
            Assert.False(locker.DenyWrite(true));
            // The second locker finds the lock already taken, so it may not save, DenyWrite is
            // true, and its Release leaves the first locker's lock in place.
            var second = new FileLocker(file); // the file is locked already: not this locker's lock
            Assert.False(second.EnableSave());
            Assert.True(second.DenyWrite(true));
            second.Release();
            Assert.True(FileLocker.IsLocked(file));
            // ChangeLock moves the lock to the new file and frees the old one. Release then
            // removes the last lock file, which leaves the folder empty.
            locker.ChangeLock(Path.Combine(dir, "other.xml"));
            Assert.False(FileLocker.IsLocked(file));
            Assert.True(FileLocker.IsLocked(Path.Combine(dir, "other.xml")));
            locker.Release();
            Assert.Empty(Directory.GetFiles(dir));

            // A locker without a path never allows saving.
            var none = new FileLocker(null);
            Assert.False(none.EnableSave());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Strings_numbers_and_folders()
        {
            string file = Path.GetTempFileName();
            // ä is stored as the single byte 0xE4, followed by CR LF. The expected "März" shows
            // that the helpers read a single-byte code page, not UTF-8. A missing file gives null.
            File.WriteAllBytes(file, new byte[] { (byte)'M', 0xE4, (byte)'r', (byte)'z', 13, 10, (byte)'b' });
            Assert.Equal(new[] { "März", "b" }, file.GetFileLines());
            Assert.Equal("März\r\nb", "".GetTextFromFile(file, false));
            Assert.Null("".GetTextFromFile(file + ".none", false));
            File.Delete(file);

            // StrMid needs both markers and returns null when the end marker is missing. StrCut
            // removes the markers together with the text between them.
            Assert.Equal("val", "key=val;".StrMid("=", ";"));
            Assert.Null("key=val".StrMid("=", ";"));
            Assert.Equal("abcd", "ab[x]cd".StrCut("[", "]"));
            int dpl = 0;
            // StrMidFrom continues from dpl. After the second call dpl is 7, the index of the
            // second ';' in "a=1;b=2;".
            Assert.Equal("1", "a=1;b=2;".StrMidFrom("=", ";", ref dpl));
            Assert.Equal("2", "a=1;b=2;".StrMidFrom("=", ";", ref dpl));
            Assert.Equal(7, dpl);
            // "a.b.c" splits into the class "a", the id "b" and the attribute "c".
            Assert.Equal("a", "a.b.c".XmlClassName(out string id, out string attrib));
            Assert.Equal(("b", "c"), (id, attrib));

            // A comma counts as the decimal mark. GetDoublewC also drops the apostrophe thousands
            // separator, and text that does not parse gives back the default.
            Assert.Equal(3.5, Util.GetDouble("3,5", 0));
            Assert.Equal(1234.5, Util.GetDoublewC("1'234,5", 0));
            Assert.Equal(-1, Util.GetDouble("x", -1));
            Assert.True(Util.IsDouble("2,25"));
            Assert.False(Util.IsInt("2.5"));
            Assert.Equal(9, Util.GetInt("x", 9));
            // Only "1" counts as true; "true" does not.
            Assert.True(Util.GetBool("1"));
            Assert.False(Util.GetBool("true"));
            // One trailing character still matches "AB", two do not.
            Assert.True(Util.IsMatching("AB1", "AB"));
            Assert.False(Util.IsMatching("AB12", "AB"));
            Assert.Equal("07", Util.Int2(7));
            Assert.Equal("1,500", string.Format(System.Globalization.CultureInfo.GetCultureInfo("de-DE"), "{0:0.000}", 1.5));

            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "sub");
            Assert.True(Util.EnsureFolder(dir));
            Assert.True(Directory.Exists(dir));
            Assert.True(Util.CanWriteTo(dir + Path.DirectorySeparatorChar));
            string ro = Path.Combine(dir, "ro.txt");
            // A file that does not exist yet counts as read-only here.
            Assert.True(Util.IsFileReadOnly(ro));
            File.WriteAllText(ro, "x");
            Assert.False(Util.IsFileReadOnly(ro));
            File.SetAttributes(ro, FileAttributes.ReadOnly);
            // RemoveReadOnlyAtt returns true only when it actually cleared the flag.
            Assert.True(Util.RemoveReadOnlyAtt(ro));
            Assert.False(Util.RemoveReadOnlyAtt(ro));
            Directory.Delete(Path.GetDirectoryName(dir), true);
        }

        [Fact]
        public void Images_turn_gray()
        {
            var bmp = new Bitmap(2, 1);
            bmp.SetPixel(0, 0, Color.White);
            bmp.SetPixel(1, 0, Color.FromArgb(100, 50, 20));

            // White becomes fully transparent, and every other colour becomes a flat gray of 200.
            var flat = (Bitmap)bmp.MakeFlatGrayExceptWhite();
            Assert.Equal(0, flat.GetPixel(0, 0).A);
            Assert.Equal(Color.FromArgb(255, 200, 200, 200), flat.GetPixel(1, 0));

            var gray = (Bitmap)bmp.MakeGrayscale();
            var g = gray.GetPixel(1, 0);
            // Gray 100/50/20 comes out near 119 with equal channels, and the range allows for
            // rounding.
            Assert.InRange(g.R, 118, 120);
            Assert.Equal(g.R, g.B);

            // The icon variant turns white into the same flat gray as well.
            var icon = (Bitmap)bmp.MakeFlatGrayIcon();
            Assert.Equal(Color.FromArgb(255, 200, 200, 200), icon.GetPixel(0, 0));
        }

        [Fact]
        public void Form_controls_are_walked_hidden_by_text_and_dialog_texts_translated()
        {
            using (var f = new Form())
            {
                var panel = new Panel();
                var label = new Label { Text = "Name" };
                panel.Controls.Add(label);
                var tabs = new TabControl();
                var page = new TabPage("Seite");
                var ok = new Button { Text = "OK" };
                page.Controls.Add(ok);
                tabs.TabPages.Add(page);
                var box = new TextBox { Text = "OK" };
                f.Controls.Add(tabs);
                f.Controls.Add(panel);
                f.Controls.Add(box);
                // The walk is depth-first, with each container followed by its children, and it
                // does not follow the order the controls were added in.
                Assert.Equal(new Control[] { panel, label, box, tabs, page, ok }, f.GetAllControls());

                // The form is shown first, then HideText hides every control whose text is "OK",
                // including the button nested in a tab page and the TextBox.
                f.Show();
                f.HideText("OK");
                Assert.False(ok.Visible);
                Assert.False(box.Visible);
                Assert.True(label.Visible);
                f.Close();
            }

            // InitVddlgtxt fills the table of English dialog texts with their German texts. A text
            // that is not in the table throws KeyNotFoundException.
            Xlater.InitVddlgtxt();
            Assert.Equal("Abbruch", Xlater.XlVddia("Cancel"));
            Assert.Equal("Nr", Xlater.XlVddia("id"));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => Xlater.XlVddia("Unknown text"));
        }
    }
}
