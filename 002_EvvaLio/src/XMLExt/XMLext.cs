/*
 * Helpers for building and reading XML: elements are found by tag name among all descendants,
 * numeric info values are stored as ElemInfoVal elements with Type, V and U attributes, and points
 * are stored as child elements named P{n}X, P{n}Y and P{n}Z. AddNode records the element it
 * created in the shared LastEle field, which the comment helpers use when passed null. Numbers are
 * written in invariant format and read back with en-US first.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using GEOM;
namespace XMLExt
{
  public static class XmlExt
  {
    /// <summary>
    /// Collapses each run of spaces into one space and keeps every other character. A single
    /// leading or trailing space stays. For example, "a   b " becomes "a b ".
    /// </summary>
    public static string TrimSpacesBetweenString (this string s)
    {
      string res = "";
      bool tbs = false;
      for (int i = 0; i < s.Length; i++)
      {
        if (s[i] == ' ')
        {
          if (tbs) continue;
          tbs = true;
        }
        else
          tbs = false;

        res += s[i].ToString ();
      }
      return res;
    }

    /// <summary>
    /// parent must be an XmlDocument or XmlElement. Among all descendants named classname, it
    /// returns the nth one. When nth is past the end, it returns the first one instead, so with two
    /// matches, nth = 5 gives item 0.
    /// </summary>
    public static XmlNode FindNodeB (this XmlNode parent, string classname, int nth=0, bool create = true)
    {
      XmlDocument doc = parent as XmlDocument;
      XmlElement el = parent as XmlElement;
      XmlDocument ownd = doc; if (doc == null) ownd = el.OwnerDocument;

      XmlNodeList lis = doc != null ? doc.GetElementsByTagName (classname) : el.GetElementsByTagName (classname);
      if (lis.Count != 0)
      {
        if (lis.Count > nth) return lis.Item (nth);
        else
          return lis.Item (0);
      }
      //NOT FOUND
      else
      {
        // With create set, a missing element is made with no attributes and appended under the
        // document's root element, or under parent.
        if (!create) return null;
      }
      XmlElement nde = ownd.CreateElement (classname);
     
      if (doc != null)
        (doc.DocumentElement ?? (XmlNode)doc).AppendChild (nde);
      else el.AppendChild (nde);
      return nde;
    }

    /// <summary>
    /// Reads V of the ElemInfoVal child whose Type equals key; the value is parsed as AddInfoValue
    /// writes it, in en-US or invariant format.
    /// </summary>
    public static double InfoValue (this XmlNode parent, string key, double defval)
    {
      if (parent == null) return defval;
      XmlNode nod = XmlH.FindNodebyTypeB (parent, "ElemInfoVal", key);
      if (nod == null) return defval;
      XmlAttribute att = nod.Attributes["V"];
      if (att == null) return defval;
      return att.Value.TParsedblEn (defval);
    }
    /// <summary>
    /// Same lookup and parsing as InfoValue.
    /// </summary>
    public static double InfoValue_DblEn (this XmlNode parent, string key, double defval)
    {
      if (parent == null) return defval;
      XmlNode nod = XmlH.FindNodebyTypeB (parent, "ElemInfoVal", key);
      if (nod == null) return defval;
      XmlAttribute att = nod.Attributes["V"];
      if (att == null) return defval;
      return att.Value.TParsedblEn (defval);
    }
    public static int InfoValue_Int (this XmlNode parent, string key, int defval)
    {
      if (parent == null) return defval;
      XmlNode nod = XmlH.FindNodebyTypeB (parent, "ElemInfoVal", key);
      if (nod == null) return defval;
      XmlAttribute att = nod.Attributes["V"];
      if (att == null) return defval;
      // int.Parse uses the current culture and throws on text that is not an integer; no default
      // is used here.
      return int.Parse (att.Value);
    }


    /// <summary>
    /// Returns every descendant with the tag name, at any depth, in document order.
    /// </summary>
    public static XmlNodeList NodeListB (this XmlNode parent, string classname)
    {
      XmlDocument doc = parent as XmlDocument;
      XmlElement el = parent as XmlElement;
      XmlDocument ownd = doc; if (doc == null) ownd = el.OwnerDocument;
      XmlNodeList lis = doc != null ? doc.GetElementsByTagName (classname) : el.GetElementsByTagName (classname);
      return lis;
    }

    public static XmlNode FindMountPart (this XmlNode parent, string Elemname)
    {

      // Returns the first Outline element that has a Name descendant whose text equals Elemname,
      // or null when none has one. FindNodeB is called with create left on, so an Outline without
      // a Name gets an empty Name element added during the search.
      XmlNodeList lis = parent.NodeListB ("Outline");
      for (int i = 0; i < lis.Count; i++)
      {
        XmlNode ele = lis.Item (i) as XmlNode;
        XmlNode name = ele.FindNodeB ("Name");
        if (name == null) continue;
        if (name.InnerText == Elemname) return ele;
      }
      return null;
    }



    //SET AND GET outlines and points
    //add a point to a node, with key ptindx
    public static void AddPt (this XmlNode parent, GEOM.Point3d pt, int ptindx)
    {
      // Each coordinate becomes its own element in the default namespace. For ptindx 2, these are
      // P2X, P2Y and P2Z, with invariant text such as "1.5".
      parent.AddNode ("P" + ptindx.ToString () + "X", pt.X.ToString (CultureInfo.InvariantCulture));
      parent.AddNode ("P" + ptindx.ToString () + "Y", pt.Y.ToString (CultureInfo.InvariantCulture));
      parent.AddNode ("P" + ptindx.ToString () + "Z", pt.Z.ToString (CultureInfo.InvariantCulture));
    }
    //the xml node parent MUST contain a
    //point node with key ptinx
    public static GEOM.Point3d InnerPt (this XmlNode parent, int ptinx)
    {
      Point3d p = new GEOM.Point3d (0, 0, 0);

      // InnerTxt goes through FindNodeB with create on, so a missing coordinate element is added
      // empty. Its empty text parses to the default 0.
      string rec = parent.InnerTxt ("P" + ptinx.ToString () + "X", "");
      p.X = rec.TParsedblEn ();
      rec = parent.InnerTxt ("P" + ptinx.ToString () + "Y", "");
      p.Y = rec.TParsedblEn ();
      rec = parent.InnerTxt ("P" + ptinx.ToString () + "Z", "");
      p.Z = rec.TParsedblEn ();
      return p;
    }

    public static string InnerTxt (this XmlNode parent, string classname, string defval = "")
    {
      if (parent == null) return defval;
      // Because create is left on, pt is only null when parent is null; a missing element is
      // created and its empty text is returned.
      XmlNode pt = parent.FindNodeB (classname);
      if (pt == null) return defval;
      string rec = pt.InnerText;
      return rec;
    }
    public static XmlElement AddNode (this XmlNode parent, string Name, string innertx = null, string namesp = "http://vendor.example/VendorXML/Version1")
    {
      XmlDocument doc = parent as XmlDocument;
      if (doc == null) doc = parent.OwnerDocument;

      // The element always gets an empty prefix in namesp, so its Name equals Name and the
      // tag-name lookups above find it.
      XmlElement ele = doc.CreateElement (string.Empty, Name, namesp);
      if (innertx != null)
        ele.InnerText = innertx;
      parent.AppendChild (ele);
      // Every call overwrites this shared field, which the comment helpers read.
      LastEle = ele;
      return ele;
    }

    /// <summary>
    /// This is the last element created by AddNode, and it is shared across all documents. It stays
    /// null until the first AddNode call.
    /// </summary>
    public static XmlElement LastEle = null;

    public static XmlComment AddCommentBefore (this XmlElement before, string comme)
    {
      // With null, the comment goes next to the element made by the latest AddNode call, so
      // AddNode must run first.
      if (before == null) before = LastEle;
      XmlDocument doc = before.ParentNode as XmlDocument;
      if (doc == null) doc = before.ParentNode.OwnerDocument;
      XmlComment com = doc.CreateComment (comme);
      before.ParentNode.InsertBefore (com, before);
      return com;
    }
    public static XmlComment AddCommentAfter (this XmlElement before, string comme)
    {
      // The same null rule as AddCommentBefore applies: the comment is placed after the element
      // from the latest AddNode call.
      if (before == null) before = LastEle;
      XmlDocument doc = before.ParentNode as XmlDocument;
      if (doc == null) doc = before.ParentNode.OwnerDocument;
      XmlComment com = doc.CreateComment (comme);
      before.ParentNode.InsertAfter (com, before);
      return com;
    }

    public static XmlElement AddInfoValue (this XmlNode parent, string key, string unit, double value)
    {
      XmlElement ele = parent.AddNode ("ElemInfoVal", null, "http://vendor.example/VendorXML/Version1");
      XmlH.AddAttrib (ele, "Type", key);
      // The value is rounded to three decimals in invariant format, so 1.23456 is stored as
      // "1.235" and InfoValue reads back 1.235.
      string valdbl = value.ToString ("0.000", CultureInfo.InvariantCulture);
      XmlH.AddAttrib (ele, "V", valdbl);
      XmlH.AddAttrib (ele, "U", unit);
      return ele;
    }
    public static XmlElement AddInfoValue_Int (this XmlNode parent, string key, string unit, int value)
    {
      XmlElement ele = parent.AddNode ("ElemInfoVal", null, "http://vendor.example/VendorXML/Version1");
      XmlH.AddAttrib (ele, "Type", key);
      XmlH.AddAttrib (ele, "V", value.ToString ());
      XmlH.AddAttrib (ele, "U", unit);
      return ele;
    }

    /// <summary>
    /// Tries the current culture, then en-US, then invariant. The first one that parses wins, so
    /// under a culture with a comma decimal separator, "3,5" reads as 3.5 at the first step.
    /// NumberStyles.Any also accepts group separators, so the chosen culture decides how "." and
    /// "," are read.
    /// </summary>
    public static double TParsedbl (this string value, double defaultValue = 0.0)
    {
      double d;

      if (!double.TryParse (value, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
        if (!double.TryParse (value, NumberStyles.Any, CultureInfo.GetCultureInfo ("en-US"), out d))
          if (!double.TryParse (value, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
          {
            d = defaultValue;
          }
      return d;
    }
    // always US culture
    public static double TParsedblEn (this string value, double defaultValue = 0.0)
    {
      double d;

      // The current culture is skipped, so text written in invariant format reads the same on any
      // machine. Text that neither culture parses gives defaultValue.
      if (!double.TryParse (value, NumberStyles.Any, CultureInfo.GetCultureInfo ("en-US"), out d))
        if (!double.TryParse (value, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
        {
          d = defaultValue;
        }
      return d;
    }
  }
}
