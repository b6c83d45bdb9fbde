/*
 * Loads a list of carpet files, sorts the readable carpets by position number and walks them in
 * that order, merging each next carpet into a growing multi-carpet for as long as the limits
 * checked by CombineError allow. Init must run first to fill AllFiles. ProzessFiles then resets
 * per-file state, loads AllEle through BuildElementList and writes a text report beside the first
 * file. Each finished chain is written with WriteAsRed, and the files it absorbed are tagged with
 * a suffix and the output path. CombineCarpets builds the merged carpet: it shifts the inner bars
 * across, appends offset copies of the outer bars and rebuilds the sub-carpet index ranges.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using EvvaLio;
using System.Windows.Forms;
using System.Linq;

namespace LandaTro
{
    // Combines carpets according to the rules

    public static class MultiCarpet
    {
        /// <summary>
        /// Filled only by Init, so it stays null until Init has run once; NewIteration and
        /// BuildElementList would throw on it before that.
        /// </summary>
        private static List<CarpFile> AllFiles = null; //here we keep all sparel files of the selected folder (incl not matic files)
        /// <summary>
        /// Rebuilt by BuildElementList on each run; its order follows AllFiles, not the position
        /// numbers.
        /// </summary>
        private static List<Carpet> AllEle = null; //here we preselet the matic carpets of the selected folder

        /// <summary>
        /// Set only through SetOutputDir after the folder check passes; stays empty otherwise.
        /// </summary>
        private static string RedPath = ""; //here it will be written

        public static string GetOutputDir()
        {
            return RedPath;
        }

        /// <summary>
        /// Read by CombineCarpets to decide whether the inner bars get the extra balancing shift.
        /// </summary>
        private static bool BandIsMoveable = false;
        public static void SetBandIsMoveable(bool ismoveable)
        {
            BandIsMoveable = ismoveable;
        }

        /// <summary>
        /// Keeps the previous directory and returns false, after showing an error, when
        /// Util.EnsureFolder rejects the path.
        /// </summary>
        public static bool SetOutputDir(string diri)
        {
            if (!Util.EnsureFolder(diri))
            {
                MsgBox.ShowFErr("'{0}' is an invalid directory (wrong access rights?) ", diri);
                return false;
            }
            RedPath = diri;
            return true;
        }

        /// <summary>
        /// Clears the suffix and output path left on every file by an earlier ProzessFiles run, so
        /// marks from a previous combination do not carry over.
        /// </summary>
        private static void NewIteration()
        {
            foreach (CarpFile cf in AllFiles)
            {
                cf.SetSuffix("");
                cf.SetRedPath("");
            }
        }

        /// <summary>
        /// Any missing path empties both lists and returns false, so a partly loaded list is never
        /// kept; an empty list succeeds with no files.
        /// </summary>
        public static bool Init(List<string> files)
        {
            if (AllEle == null)
            {
                AllEle = new List<Carpet>();
                AllFiles = new List<CarpFile>();
            }
            else
            {
                AllEle.Clear();
                AllFiles.Clear();
            }

            foreach (string cf in files) //explizit sparel files 
            {
                if (!File.Exists(cf))
                {
                    AllEle.Clear();
                    AllFiles.Clear();
                    return false;
                }
                else
                {
                    CarpFile carpFile = new CarpFile(cf);
                    AllFiles.Add(carpFile);
                }
            }

            return true;
        }

        public static List<CarpFile> GetCarpetFiles()
        {
            return AllFiles;
        }

        /// <summary>
        /// Linear search for the first carpet whose Lfdnr equals EleNr; returns null when none
        /// matches.
        /// </summary>
        private static Carpet FindEle(int EleNr)
        {
            for (int i = 0; i < AllEle.Count; i++)
            {
                if (AllEle[i].Lfdnr == EleNr)
                    return AllEle[i];
            }
            return null;
        }

        /// <summary>
        /// Example: Nums {30, 10, 20} with after 0 gives index 1, then after 10 gives 2, after 20
        /// gives 0, after 30 gives -1. Ties keep the first index, since the comparison is strict.
        /// </summary>
        private static int NxtIndx(List<int> Nums, int after) //finds the index of the lowest position number above 'after'
        {
            int rp = -1;
            int min = int.MaxValue;
            for (int i = 0; i < Nums.Count; i++)
            {
                if (Nums[i] < min && Nums[i] > after)
                {
                    min = Nums[i];
                    rp = i;
                }
            }
            return rp;
        }

        /// <summary>
        /// Slack used by both CombineError and CombineCarpets, so the fit check and the placement
        /// treat a small negative left start the same way.
        /// </summary>
        private static int TolerancebyCover = 10;

        /// <summary>
        /// Returns null when inner_Bot can go under outer_Top, otherwise a message naming the first
        /// limit broken. Checks run in order: layer, carpet count, weight per metre, length, bar
        /// count, width.
        /// </summary>
        private static string CombineError(Carpet inner_Bot, Carpet outer_Top, double maxlen, int maxkgm, int maxpc, int maxelepc)
        {

            if (inner_Bot.LageIndex() != outer_Top.LageIndex())
                return "Different reinforcement layers";
            double wt = inner_Bot.Weight + outer_Top.Weight;
            // Lengths are in mm; integer division truncates to whole metres, e.g. 4200 + 5600 +
            // 300 = 10100 gives 10.
            int ln = (inner_Bot.Length_i + outer_Top.Length_i + 300) / 1000;
            int pc = inner_Bot.Bars.Count + outer_Top.Bars.Count;

            int top_unit_flanke;
            outer_Top.FirstRowMaxLen(out top_unit_flanke);

            int iw = inner_Bot.Width_i;
            int cv = 1;
            iw -= cv;

            // The outer carpet may already be a multi-carpet, so its SubCarps count is the number
            // of carpets nested so far; a single carpet has none and counts as one.
            if (Math.Max(outer_Top.SubCarps.Count, 1) >= maxelepc)
                return string.Format("maximal {0} carpets in multicarpet  ", maxelepc);
            // Example: weights 600 and 400 kg on an outer width of 12500 mm give 1000 * 1000 /
            // 12500 = 80 kg/m.
            double kgm = wt * 1000.0 / outer_Top.Width_i;
            if (kgm > maxkgm)
                return string.Format("combined weight would be {0:0} kg/m (max is {1} kg/m)", kgm, maxkgm);
            if (ln > maxlen)
                return string.Format("combined length would be {0}", ln);
            if (pc > maxpc)
                return string.Format("combined bar count would be {0}", pc);

            Stab3d outer_range = outer_Top.AppendingRange();
            // A start within TolerancebyCover below zero is clamped to 0; a larger negative start
            // is moved up by 1550, matching the placement in CombineCarpets.
            int leftbandstart = inner_Bot.GetXBaseValue() - outer_range.QuerMas;

            if (leftbandstart < 0)
            {
                if (leftbandstart > -TolerancebyCover)
                    leftbandstart = 0;
                else
                    leftbandstart += 1550;
            }

            // Fails when the inner width plus its left start, less the tolerance, exceeds the
            // outer appending range, e.g. 5000 + 1450 - 10 against a range of 6000.
            if (inner_Bot.Width_i + leftbandstart - TolerancebyCover > outer_range.Len)
                return string.Format("Relevant range for carpet {0} from: X={1}..{2} len = {3} inner width: {4} + ({5}) Inner carpet must be smaller than outher!",
                    outer_Top.CombiPosTxt(), outer_range.QuerMas, outer_range.QuerMas + outer_range.Len, outer_range.Len, inner_Bot.Width_i, leftbandstart);

            if (inner_Bot.Width_i - TolerancebyCover > outer_range.Len)
                return string.Format("Relevant range for carpet {0} from: X={1}..{2} len = {3} inner width: {4}",
                    outer_Top.CombiPosTxt(), outer_range.QuerMas, outer_range.QuerMas + outer_range.Len, outer_range.Len, inner_Bot.Width_i);
            
            return null;
        }
        /// <summary>
        /// Returns true only if at least one pair was combined; false for load errors, fewer than
        /// two carpets, no write rights, duplicate positions or no possible combination.
        /// </summary>
        public static bool ProzessFiles()
        {
            // Gives the registry reads below a root key when none has been set yet.
            if (RegMgr.GetRegRoot() == "unknown")
                RegMgr.SetRegRoot(@"Software\MELMEREN\Red");
            NewIteration();
            if (!BuildElementList(true))
                return false;

            if (AllEle.Count < 2)
            {
                MsgBox.ShowFErr(XL.T("Es müssen zum Kombinieren mindestens 2 Dateien geben!"));
                return false;
            }

            // Both the report and the temp file go into the folder of the first loaded carpet, so
            // that folder must be writable.
            if (!Util.CanWriteTo(AllEle[0].OrigPath))
            {
                MsgBox.ShowFErr(XL.T("Keine Schreibrechte in das Verzeichnis!"));
                return false;
            }

            bool IsPosPossible = false;
            string posinfo = "";
            List<int> numlist = new List<int>();
            bool pxml = AllEle[0].Ispxml;
            // Rejects the run on the first repeated position number, so the ascending walk below
            // can assume distinct numbers.
            foreach (Carpet cp in AllEle)//put all position numbers into a list
            {
                int pos = cp.PosInt();
                posinfo += string.Format("\nP:{0} width: {1} \toffset {2} \tfirstbarle {3} \tlastbarle {4}", pos, cp.Width_i, cp.BandOffset_tec, cp.Bars[0].Len, cp.Bars.Last().Len);

                foreach (int np in numlist)
                {
                    if (np == pos)
                    {
                        MsgBox.ShowFErr(XL.T("Elementposition in der Liste doppelt vergeben!"));
                        if(pos == -1) MsgBox.ShowFErr("BAMTECRED ({0})", pos);
                        else MsgBox.ShowFErr("Nr: {0}", pos);
                        return false;
                    }
                }

                numlist.Add(cp.PosInt());
            }

            // Starting from 0 means carpets with a position of 0 or below, such as -1, never enter
            // poslist and are left out of the combination.
            int lastsearch = 0;
            posinfo = "";
            List<int> poslist = new List<int>();
            while (true)//sort the carpets
            {
                int np = NxtIndx(numlist, lastsearch);
                if (np == -1)
                    break;
                lastsearch = numlist[np];
                posinfo += string.Format("\n{0} Nr = {1}", np, numlist[np]);
                poslist.Add(numlist[np]);
            }

            string txtpath = Path.GetDirectoryName(AllEle[0].OrigPath) + "\\Combination_report.txt";
            string tmppath = Path.GetDirectoryName(AllEle[0].OrigPath) + "\\filer.tmp";

            // The report uses the Windows-1250 code page, not UTF-8.
            Encoding enc = Encoding.GetEncoding("Windows-1250");
            StreamWriter sw = new StreamWriter(txtpath, false, enc);
            int maxkgm = RegMgr.ReadInt("MaxMassm", 100);
            // Bar and carpet count limits only come from the registry when IsTesting is 1;
            // otherwise the fixed defaults 10000 and 100 apply.
            int maxpc = 10000;
            
            int maxelepc = 100;
            double maxlen = Util.GetDouble(RegMgr.ReadStr("MaxLen", ""), 50.0);
            sw.WriteLine("Maximal weigth/m: {0} kg/m", maxkgm);
            sw.WriteLine("Maximal weigth (for 15m width): {0} kg", maxkgm * 15);
            sw.WriteLine("Maximal length: {0} m", maxlen);
            if (RegMgr.ReadInt("IsTesting", 0) == 1)
            {
                maxpc = RegMgr.ReadInt("MaxPc", 200);
                maxelepc = RegMgr.ReadInt("MaxPcEle", 20);
                sw.WriteLine("Maximal bar count: {0} pcs", maxpc);
                sw.WriteLine("Maximal Element count: {0} pcs", maxelepc);
            }
            sw.WriteLine("{0} files in selected directory:", poslist.Count);
            foreach (int np in poslist)
            {
                Carpet cp = FindEle(np);
                string infile = string.Format("Nr:{0} File:{1} L:{2} mm B:{3} mm offs:{4} weight:{5:0} kg", cp.PosInt()
                                                , cp.OrigPath, cp.Length_i, cp.Width_i, cp.Ispxml ? cp.BandOffset_pxml : cp.BandOffset_tec, cp.Weight);
                sw.WriteLine(infile);
            }

            // upper_outer holds the growing multi-carpet. On a failed combine it is handed to
            // finishedChain for writing and the failed inner carpet becomes the new outer one.
            Carpet finishedChain = null,
                   upper_outer = FindEle(poslist[0]);

            string subpostfix = "";

            List<CarpFile> newfiles = new List<CarpFile>();

            // Each carpet is tried once, in ascending position order, as the inner part under the
            // current chain; a chain is only ever extended by the next carpet in that order.
            for (int np = 1; np < poslist.Count; np++)//all carpet numbers
            {
                Carpet lower_inner = FindEle(poslist[np]);
                string text = string.Format("Try to combine {0}(topmost/outher) with {1}(bottom/inner)...", upper_outer.CombiPosTxt(), lower_inner.PosInt());

                // Argument order matters: CombineError takes the inner carpet first and the outer
                // one second.
                string error = CombineError(lower_inner, upper_outer, maxlen, maxkgm, maxpc, maxelepc);

                {
                    Carpet newele = null;
                    if (error != null)
                    {
                        text += string.Format(" Fail >> {0}", error);
                        // The chain that could not take this carpet is queued for writing below,
                        // and this carpet starts a new chain on its own.
                        finishedChain = upper_outer;
                        upper_outer = lower_inner;
                    }
                    else
                    {
                        text += " is possible ";
                        IsPosPossible = true;
                        newele = CombineCarpets(lower_inner, upper_outer, tmppath);
                        // The suffix grows by one position text per merged carpet and is used for
                        // the written file name, then reset once that chain is written.
                        subpostfix += "_" + lower_inner.PosTxt();
                        upper_outer.GetRedFilewPath(subpostfix, false);

                        CarpFile newcpup, newcplow;
                        int ifc;
                        ifc = upper_outer.indexToList;
                        // indexToList ties a carpet to its AllFiles slot; merged carpets may carry
                        // -1 and are then not tagged.
                        if (ifc != -1)
                        {
                            newcpup = AllFiles[ifc];
                            newfiles.Add(newcpup);
                            // A still-single top carpet is marked as the RED file; one that is
                            // already a multi-carpet, and every inner carpet, is marked as merged.
                            if (upper_outer.SubCarps.Count == 0)
                                newcpup.SetSuffix(" (RED)");
                            else
                                newcpup.SetSuffix(" (-)");
                        }


                        ifc = lower_inner.indexToList;
                        if (ifc != -1)
                        {
                            newcplow = AllFiles[ifc];
                            newfiles.Add(newcplow);
                            newcplow.SetSuffix(" (-)");
                        }

                        upper_outer = newele;

                    }

                    sw.WriteLine(text);
                    // Writing happens after the log line so the report shows the failed attempt
                    // before the file it caused to be written.
                    if (finishedChain != null)
                    {
                        string redFile = finishedChain.WriteAsRed(subpostfix);
                        sw.WriteLine("Write {0} to file {1} Integrated elements: {2}", finishedChain.CombiPosTxt(), redFile, newfiles.Count);

                        // Only files that joined the chain since the last write are pointed at the
                        // new output, then the list is cleared for the next chain.
                        foreach (CarpFile newkcp in newfiles)
                            newkcp.SetRedPath(finishedChain.GetRedFilewPath(subpostfix, false));
                        newfiles.Clear();

                        finishedChain = null;
                        subpostfix = "";
                    }
                }
            }
            // The last chain is never closed by a failure inside the loop, so it is written here
            // with whatever suffix it has built up.
            string infile2 = upper_outer.WriteAsRed(subpostfix); //write top carpet to file

            sw.WriteLine("Write {0} to file {1} subcps {2}", upper_outer.CombiPosTxt(), infile2, newfiles.Count);
            foreach (CarpFile newkcp in newfiles)
                newkcp.SetRedPath(upper_outer.GetRedFilewPath(subpostfix, false));

            sw.Close();
            // The temp file passed to each merged Carpet is removed only after every chain has
            // been written.
            File.Delete(tmppath);
            if (!IsPosPossible)
            {
                MsgBox.ShowF(XL.T("Es konnte kein Teppich kombiniert werden!"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// With deldir set, each file's existing output directory is deleted first; a failed delete
        /// is only shown and loading goes on.
        /// </summary>
        private static bool BuildElementList(bool deldir)//load 
        {
            AllEle.Clear();
            for (int i = 0; i < AllFiles.Count; i++)
            {
                CarpFile cf = AllFiles[i];
                Carpet cp = new Carpet();
                if (deldir) // delete the directory of interlacing carpets (from redexe)
                {
                    string redpath = cf.GetRedDirectory();
                    if (Directory.Exists(redpath))
                    {
                        string text;
                        try
                        {
                            Directory.Delete(redpath, true);
                        }
                        catch (Exception e)
                        {
                            text = XL.T("Ordner lässt sich nicht löschen!");
                            text += e.Message;
                            MessageBox.Show(text);
                        }
                    }
                }

                cf.SetCarpet(cp);
                cp.indexToList = i;
                // One unreadable file stops the load with AllEle partly filled; ReadXMLorTEC has
                // reported it, and ProzessFiles then combines nothing.
                if (!cp.ReadXMLorTEC(cf.FilewPath())) return false;

                AllEle.Add(cp);
            }

            return true;
        }

        #region CarpetFunctions
        /// <summary>
        /// Builds a new carpet from inner and outer and returns it; the inputs are read, and
        /// outer's bars are copied rather than moved.
        /// </summary>
        private static Carpet CombineCarpets(Carpet inner,Carpet outer, string filerpath)
        {
            Carpet res = new Carpet(inner, outer, filerpath);
            // Outer bars go after the inner ones along Offset, 300 past the last inner bar.
            int outerOffset = inner.Bars.Last().Offset + 300;
            int shift_rm_o = outer.GetXBaseValue() - inner.GetXBaseValue();
            Stab3d outer_range = outer.AppendingRange();

            
            // Same start rule as CombineError; a large negative start also makes the inner shift
            // begin at 1550.
            int leftbandstart = inner.GetXBaseValue() - outer_range.QuerMas;
            int d0left = 0;
            if (leftbandstart < 0)
            {
                if (leftbandstart > -TolerancebyCover)
                    leftbandstart = 0;
                else
                {
                    d0left = 1550;
                    leftbandstart += 1550;
                }
            }
            // bars_left is the part of the outer range left to the right of the inner carpet.
            int bars_left = outer_range.Len - inner.Width_i - leftbandstart;
            // Moves the inner part right in steps of 1550 while more than one step remains on the
            // right. Example: range 12000, width 5000, start 0 gives shifts of 1550 and 3100, then
            // stops with 3900 left on the right, a balance of -800.
            while (bars_left - 1550 > leftbandstart)
            {
                d0left += 1550;
                bars_left -= 1550;
                leftbandstart += 1550;
            }
            int bands_balance = leftbandstart - bars_left;
            
           
            int shift_rm_i = res.MaxBarShiftFromCenter();   //max quermass shift (this happens only in inner part)
            // When enabled, d0left is reduced by the smaller of the largest bar shift and half the
            // balance; a negative balance therefore increases it.
            if (BandIsMoveable)                             // the bands can be moved
                    d0left -= Math.Min(shift_rm_i, bands_balance/2); //shift whole inner part by 50% residual bands

            foreach (Stab3d inner_stab in res.Bars)
            {
                inner_stab.QuerMas+= d0left;
            }
            foreach (Stab3d inner_stab in inner.Bars)
            {
                if (inner_stab.QuerMas < 0)
                    MsgBox.ShowF("Error negative quermass!");
            }
            // Outer bars are copied and moved by outerOffset along the carpet and by the x-base
            // difference across it, so they keep their place relative to the outer carpet.
            foreach (Stab3d outer_stab in outer.Bars)
            {
                Stab3d newBar = new Stab3d(outer_stab);
                newBar.Offset += outerOffset;
                newBar.QuerMas += shift_rm_o;
                res.Bars.Add(newBar);
            }

            // Adds an entry for the inner carpet starting at index 0 only when the new carpet has
            // no sub-carpets yet.
            if (res.SubCarps.Count == 0)
            {
                SubCarpet newsc = new SubCarpet(res, inner);
                newsc.SetFirstIndex(0);
                res.SubCarps.Add(newsc);
            }
            int ib1 = inner.Bars.Count;
            // Outer entries start at inner's bar count, where the appended outer bars begin; a
            // multi-carpet outer keeps all its sub-carpets, each moved by that count.
            if (outer.SubCarps.Count == 0)
            {
                SubCarpet newsc = new SubCarpet(res, outer);
                newsc.SetFirstIndex(ib1);
                res.SubCarps.Add(newsc);
            }
            else
            {
                foreach (SubCarpet sc in outer.SubCarps)
                {
                    SubCarpet newsc = new SubCarpet(res, sc);
                    newsc.AddFirstIndex(ib1);
                    res.SubCarps.Add(newsc);
                }
            }
            // The last indexes, width, length and bands are recomputed only after all bars and
            // sub-carpets are in place.
            res.SetLastIndexes();
            res.Recalc_Wi_Le();
            res.RecalcBands(false);
            // Adding 0.5 before the cast rounds a non-negative total to the nearest kilogram, e.g.
            // 812.6 becomes 813.
            res.Weight = (int)(res.BarMass + res.BandMass_pxml + res.SpiralMass_pxml+0.5);

            return res;
        }

        #endregion

    }
}
