/*
 * Converts a batch of files whose paths are read from a named shared memory block. For each path
 * it reads the input file into a Carpet, runs the band steps and writes an XML file next to it.
 * The static list collects each converted input path followed by its output path, and it is
 * cleared at the start of each batch.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Windows.Forms;

namespace LandaTro
{
    public class TecConverter
    {
        /// <summary>
        /// files that have been converted
        /// </summary>
        public static List<string> files = new List<string>();

        public static void ConvertOne(string tecpath)
        {

            // Drops the last three characters and appends "pxml", so "c:\x\a.tec" becomes
            // "c:\x\a.pxml".
            string pxmlpath = tecpath.Substring(0, tecpath.Length - 3);
            pxmlpath += "pxml";

            Carpet cp = new Carpet();
            // An unreadable file is left out, so no pxml is written or listed for it.
            if (!cp.ReadTec(tecpath))
                return;
            cp.BuildTecBands();
            cp.CalcOtherBandOffset();
            cp.RecalcBands(false);
            cp.WritePXML(pxmlpath);

            // Paths are added in pairs, input first and output second.
            files.Add(tecpath);
            files.Add(pxmlpath);

        }

        public static int ConvertAll()
        {
            files.Clear();
            MemoryMappedFile mmf = null;
            try
            {
                mmf = MemoryMappedFile.OpenExisting("MMFTEC1");
            }
            catch (Exception)
            {

            }
            // When the shared block cannot be opened, nothing is converted and the list stays
            // empty.
            if (mmf == null) return 0;
            MemoryMappedViewAccessor acc = null;
            try
            {
                acc = mmf.CreateViewAccessor();
                int offset = 0;
                // The layout is a count of paths, then for each path its length followed by its
                // characters. Each value is one 2-byte UTF-16 char, so the offset always moves in
                // steps of 2.
                char numtecs = acc.ReadChar(offset);
                offset += 2;
                for (int i = 0; i < numtecs; i++)
                {
                    char numchars = acc.ReadChar(offset);
                    offset += 2;
                    string tecpath = "";
                    for (int j = 0; j < numchars; j++)
                    {
                        char achar = acc.ReadChar(offset);
                        offset += 2;
                        tecpath += achar;
                    }
                    ConvertOne(tecpath);
                }
                // The count read from memory is returned, including files that ConvertOne skipped.
                return numtecs;
            }
            finally
            {
                // Also reached when a conversion throws.
                acc?.Dispose();
                mmf.Dispose();
            }
        }

    }
}
