/*
 * String and file helpers: reading text files as Windows-1252 or UTF-8, splitting dotted names,
 * and cutting substrings between separator strings. StrMid is the core substring search and StrCut
 * builds on it. StrMidFrom is a variant that resumes from a position the caller keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace EvvaLio {
public static class strExt { // file strExt.cs 
    /// <summary>
    /// Returns null if the file is missing. Otherwise the bytes are read as Windows-1252, converted
    /// to UTF-8 and decoded, so the value passed in as UTF8String plays no part in the result.
    /// </summary>
    public static string GetTextFromFile(this string UTF8String, string path, bool fileIsUtf8) {
        if (!File.Exists(path)) return null;

        if (fileIsUtf8) // if header is correct, no need
            return File.ReadAllText(path, Encoding.UTF8);

        byte[] bytes = File.ReadAllBytes(path);  // if this file was utf-8 without header ! better utf-8 without header!
        byte[] convertedBytes = Encoding.Convert(
            Encoding.GetEncoding(1252),
            Encoding.UTF8,
            bytes);

        UTF8String = Encoding.UTF8.GetString(convertedBytes);
        return UTF8String;
    }


    /// <summary>
    /// Example: "a.b.c" gives class "a", id "b", attrib "c". "a.b" gives class "a", attrib "b", id
    /// null. "a" gives attrib "a" with the rest null. Everything after the second dot, further dots
    /// included, goes to attrib.
    /// </summary>
    public static string XmlClassName(this string m_xmlobject, out string id, out string attrib) {  // simile a strmid
        string cla;
        if (m_xmlobject == null) {attrib = id = cla = null; return cla; }
        int i = m_xmlobject.IndexOf('.', 0);
        if (i == -1) { attrib = m_xmlobject; id = cla = null; return cla; }  // ex. GFXLineWidth
        int i2 = m_xmlobject.IndexOf('.', i + 1);
        if (i2 == -1) { attrib = m_xmlobject.Substring(i + 1); id = null; return m_xmlobject.Substring(0, i); }  // xml.header1.classname
        cla = m_xmlobject.Substring(0, i);
        attrib = m_xmlobject.Substring(i2 + 1);
        id = m_xmlobject.Substring(i + 1, i2-i-1);
        return cla;

    }
    # region string ext


    /// <summary>
    /// Windows-1252 is only the fallback. If the reader detects a byte order mark, it uses that
    /// mark's encoding instead.
    /// </summary>
    public static List<string> GetFileLines(this string path, Encoding enc = null) {
        if (enc == null) enc = Encoding.GetEncoding(1252);   //Windows-1252
        List<string> ret = new List<string>();
        using (FileStream fs = File.OpenRead(path))
        using (var reader = new StreamReader(fs, enc, true, 128)) {
            string line;
            while ((line = reader.ReadLine()) != null) {
                ret.Add(line);
                }
            }
        return ret;

        }

    /// <summary>
    /// Example: "ab[x]cd" with "[" and "]" gives "abcd". If either separator is missing, msg comes
    /// back unchanged.
    /// </summary>
    public static string StrCut(this string msg, string sep1, string sep2)  // cut string from sep1 to sep2 included
    {
        string remstr = StrMid(msg, null, sep1);
        if (remstr == null) return msg;
        string strdelete = StrMid(msg, remstr, null);
        string strdelete2 = StrMid(strdelete, sep2, null);
        if (strdelete2 == null) return msg;
        remstr += strdelete2;
        return remstr;
    }

    public static string StrMid(this string msg, string sep1, string sep2) {
        int startdex = 0;
        int beg;
        string firstsub=null;
        if (sep1 != null) {
            beg = msg.IndexOf(sep1);
            if (beg == -1) return (null);
            startdex = beg + sep1.Length;
            firstsub = msg.Substring(startdex);
            }
        else {
            firstsub = msg;
            }
        if (sep2 == null) return msg.Substring(startdex);
        // If sep2 is absent, IndexOf gives -1, so diff is -1 and null is returned. Example:
        // "a[b]c" with "[" and "]" gives startdex 2, end 3, result "b".
        int end = firstsub.IndexOf(sep2) + startdex;
        int diff = end - startdex;
        if (diff == -1) return null;
        return msg.Substring(startdex, diff);
    }

    public static void Msg(this string msg) {
        string mes = "$" + msg;
        System.Windows.Forms.MessageBox.Show(mes);  // non va con tracerx dichiarato

        }
    public static string StrMidFrom(this string msg, string sep1, string sep2, ref int dpl) {
        int startdex = 0;
        int beg;
        string firstsub;
        if (sep1 != null) {
            beg = msg.IndexOf(sep1, dpl);
            if (beg == -1) return (null);
            startdex = beg + sep1.Length;
            firstsub = msg.Substring(startdex);
            }
        else {
            firstsub = msg;
            }
        if (sep2 == null) return msg.Substring(startdex);
        int end = firstsub.IndexOf(sep2) + startdex;
        int diff = end - startdex;
        if (diff == -1) return null;
        // dpl moves to the index of sep2 only on a full match, so repeated calls step through
        // successive occurrences.
        dpl = end;
        return msg.Substring(startdex, diff);
    }   

    #endregion

    }
}
