/*
 * Stores settings in XML attributes and maps between XML elements and TreeView nodes. Elements are
 * found by tag name among all descendants, optionally by an id attribute, and can be created when
 * missing. Number arrays are kept as attributes v0, v1 and so on, and are counted up to the first
 * gap. GetPath builds a dotted path such as "Class=id.Class=id" with a two-letter prefix; tree
 * nodes carry such paths in their Tag, and NodeFromPath and GetChild resolve them step by step.
 * The file helpers ReadStr and WriteStr load the file, and WriteStr also saves it, on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using EvvaLio;
namespace XMLExt
{
  public static class XmlH
  {

    public static eErrorCode CopyXML (string xmlsource, string xmldest)
    {
      // Any exception from File.Copy is logged and reported as eFileCopyError. An existing
      // destination file is overwritten.
      try
      {
        System.IO.File.Copy (xmlsource, xmldest, true);
      }
      catch
      {
        LoggerX.Log ("FILECOPY ERROR");
        return eErrorCode.eFileCopyError;
      }
      return eErrorCode.eNoErr;
    }
    public static void WriteString (this XmlDocument doc, XmlNode node, string attname, string attvalue)
    {
      XmlAttribute attr = doc.CreateAttribute (attname);
      attr.Value =attvalue;
      // XmlAttributeCollection.Append replaces an existing attribute of the same name, so calling
      // this again overwrites the value.
      node.Attributes.Append (attr);
    }
    public static void WriteString (this XmlDocument doc, string classname, string attname, string attvalue)
    {
      // With create on, a missing element is added under the document's root element before the
      // attribute is written.
      XmlNode node = doc.FindNode (classname, null, true);
      doc.WriteString (node, attname, attvalue);
    }

    /// <summary>
    /// Returns null when the file is missing, when no element matches, or when the attribute is
    /// absent. With id_mayNULL null, the first element of the class is used.
    /// </summary>
    public static string ReadStr (string xmlfile, string classname, string id_mayNULL, string attname)
    {
      XmlDocument doc = new XmlDocument ();
      bool exis = System.IO.File.Exists (xmlfile);
      if (!exis)
        return null;
      doc.Load (xmlfile);
      XmlNode node = doc.FindNode (classname, id_mayNULL, false);
      if (node == null)
        return null;
      return node.Str (attname);
    }
    public static eErrorCode WriteStr (string xmlfile, string classname, string id, string attname, string value)
    {
      XmlDocument doc = new XmlDocument ();
      bool exist = System.IO.File.Exists (xmlfile);
      if (exist)
        doc.Load (xmlfile);
      XmlNode root = null;
      if (exist)
        root = doc.FindNode ("XML", null);
      else
      {
        XmlDeclaration xmldecl;
        XmlElement root2 = doc.DocumentElement;
        xmldecl = doc.CreateXmlDeclaration ("1.0", "UTF-8", null);
        doc.InsertBefore (xmldecl, root2);
        root = doc.CreateElement (string.Empty, "XML", string.Empty);
        doc.AppendChild (root);
      }
      XmlNode node = root.FindNode (classname, id, true);
      // AppendChild first removes the node from where it was, so the matching element always ends
      // up as the last direct child of root, even if it was found deeper.
      root.AppendChild (node);
      doc.WriteString (node, attname, value);
      doc.Save (xmlfile);
      // Load and Save exceptions are not caught, so a returned result is always eNoErr.
      return eErrorCode.eNoErr;
    }

    public static void WriteDblArray (this XmlDocument doc, string arrayname, double[] values)
    {
      // The array element is created if missing. Values are written with the current culture,
      // which is the same culture nthDbl parses with.
      XmlNode node = doc.FindNode (arrayname, null);
      for (int i = 0; i < values.Length; i++)
      {
        string valueAttrib = string.Format ("v{0}", i);
        doc.WriteString (node, valueAttrib, values[i].ToString ());
      }
      // Values of an earlier, longer array are removed.
      for (int i = values.Length; node.Attributes[string.Format ("v{0}", i)] != null; i++)
        node.Attributes.RemoveNamedItem (string.Format ("v{0}", i));
    }
    public static double[] ReadDblArray (this XmlDocument doc, string key)
    {
      // A missing element gives null, which Count turns into 0, so the result is an empty array.
      XmlNode node = doc.FindNode (key, null, false);
      int count = node.Count ();
      double[] res = new double[count];
      if (res == null)
        System.Windows.Forms.MessageBox.Show ("assertion error in getdblarray");
      for (int i = 0; i < count; i++) res[i] = node.nthDbl (i);
      return res;
    }
    public static XmlNode FindSingleNode (this XmlNode eli, string key)
    {
      XmlDocument doc = eli as XmlDocument;
      XmlElement ele = eli as XmlElement;
      // key is an XPath expression evaluated from eli, which must be an XmlDocument or XmlElement.
      XmlNodeList lis = doc != null ? doc.SelectNodes (key) : ele.SelectNodes (key);
      // A result is returned only when exactly one node matches; both no match and several matches
      // give null.
      if (lis.Count != 1) return null;
      return lis[0];
    }


    public static string Str (this XmlDocument doc, string key, string id, string attname)
    {
      XmlNode parent = doc.FindNode (key, id, false);
      if (parent == null)
        return null;
      return parent.Str (attname);
    }
    public static string Str (this XmlDocument doc, string key, string attname)
    {
      XmlNode parent = doc.FindSingleNode (key);
      if (parent == null) return null;
      return parent.Str (attname);
    }

    public static string Str (this XmlNode nod, string attname, string defaultval = null)
    {
      if (nod == null) return defaultval;
      XmlAttribute att = nod.Attributes[attname];
      if (att == null)
        return defaultval;
      return att.Value;
    }
    public static int Int (this XmlNode nod, string attname, int defval = 0)
    {
      if (nod == null) return defval;
      string s = nod.Str (attname);
      if (s == null)
        return defval;
      int i;
      // A missing attribute or text that is not an integer, such as "1.5", gives defval.
      if (!int.TryParse (s, out i))
        return defval;
      return i;
    }



    public static System.Drawing.Color Clr (this XmlNode nod, string attname)
    {
      // A null node or a missing attribute gives white.
      if (nod == null) return Color.FromArgb (255, 255, 255);
      string s = nod.Str (attname);
      if (s == null)
        return Color.FromArgb (255, 255, 255);
      // ColorTranslator.FromHtml reads HTML colour text such as "#FF0000" or a colour name.
      Color c = System.Drawing.ColorTranslator.FromHtml (s);
      return c;
    }

    public static bool Bool (this XmlNode nod, string attname, bool defval = false)
    {
      if (nod == null)
        return defval;
      string s = nod.Str (attname);
      if (s == null)
        return defval;
      int i;
      // Only the integer 1 is true. "0" and "2" give false, and text such as "true" that is not an
      // integer gives defval.
      if (!int.TryParse (s, out i))
        return defval;
      return i == 1;
    }


    public static double Dbl (this XmlNode nod, string attname, double defval = 0.0)
    {
      if (nod == null) return defval;
      string s = nod.Str (attname);
      if (s == null)
        return defval;
      return Util.GetDoublewC (s, defval);
    }

    /// <summary>
    /// These readers never create the element. A missing element, id or attribute gives 0, false,
    /// 0.0 or white.
    /// </summary>
    public static int ReadInt (this XmlDocument doc, string key, string attname, string id = null)
    {
      XmlNode node = doc.FindNode (key, id, false);
      return node.Int (attname);
    }
    public static bool ReadBool (this XmlDocument doc, string key, string attname, string id = null)
    {
      XmlNode node = doc.FindNode (key, id, false);
      return node.Bool (attname);
    }
    public static double ReadDbl (this XmlDocument doc, string key, string attname, string id = null)
    {
      XmlNode node = doc.FindNode (key, id, false);
      return node.Dbl (attname);
    }
    public static System.Drawing.Color ReadClr (this XmlDocument doc, string key, string attname, string id = null)
    {
      XmlNode node = doc.FindNode (key, id, false);
      return node.Clr (attname);
    }
    /// <summary>
    /// Counts the attributes v0, v1 and so on up to the first missing one. With v0, v1 and v3
    /// present, it returns 2. If all of v0 to v99 exist, the loop ends and 0 is returned.
    /// </summary>
    public static int Count (this XmlNode nod)
    {
      if (nod == null) return 0;
      for (int i = 0; i < 100; i++)
      {
        string valueAttrib = string.Format ("v{0:d}", i);
        {
          XmlAttribute att = nod.Attributes[valueAttrib];
          if (att == null)
            return i;
        }
      }
      return 0;
    }

    public static string nthStr (this XmlNode nod, int index)
    {
      // A null node gives "", but a missing attribute gives null.
      if (nod == null)
        return "";
      string astr = string.Format ("v{0:d}", index);
      XmlAttribute att = nod.Attributes[astr];
      if (att == null)
        return null;
      return att.Value;
    }

    public static double nthDbl (this XmlNode nod, int index)
    {
      if (nod == null) return 0.0;

      string text = nod.nthStr (index);
      if (text == null)
        return 0.0;
      double dd;
      // Parsing uses the current culture. Missing or unreadable values give 0.0.
      if (!double.TryParse (text, out dd))
        return 0.0;
      return dd;
    }

    public static void Print (this XmlDocument doc)
    {
      // GetElementsByTagName on the document lists the root element itself first, so head is
      // normally the root element. Only its direct children are listed, one line per attribute, in
      // the form Name.id.attribute = value.
      XmlNode head = doc.FindNode (doc.DocumentElement.Name, null, false);
      if (head == null) return;
      string all = "";
      foreach (XmlNode nod in head.ChildNodes)
      {
        if (nod.Attributes == null) continue;  // comments and text have no attributes
        string pref = nod.Name;
        XmlAttribute id = nod.Attributes["id"];
        if (id != null) pref = pref + "." + id.Value;
        XmlAttributeCollection atts = nod.Attributes;
        foreach (XmlAttribute att in atts)
        {
          if (att.Name == "id") continue;

          string cp = pref + "." + att.Name;
          all += string.Format ("{0} = {1} \n", cp, att.Value);
        }
      }
      MessageBox.Show (all);
    }
    public static int ResetArray (this XmlDocument doc, string key, List<double> dli)
    {
      // FindNode creates the element when it is missing.
      XmlNode node = doc.FindNode (key, null);
      if (node == null)
        return 0;
      // RemoveAll also drops an id attribute, so the element can no longer be found by id
      // afterwards.
      node.Attributes.RemoveAll ();
      int cnt = 0;
      foreach (double dbl in dli)
      {
        // The values are written as v0, v1 and so on in list order with the current culture. The
        // returned count equals dli.Count.
        string valueAttrib = string.Format ("v{0}", cnt++);
        XmlAttribute att = doc.CreateAttribute (valueAttrib);
        att.Value = dbl.ToString ();
        node.Attributes.Append (att);
      }
      return cnt;
    }
    /// <summary>
    /// Resolves the first dot-separated segment of tg and leaves the rest in tg, or null after the
    /// last segment. An empty tg returns root unchanged. For "Config=1.Item=3", Config with id 1 is
    /// found and tg becomes "Item=3".
    /// </summary>
    public static XmlNode GetChild (this XmlNode root, ref string tg)
    {
      if (tg == "") return root;
      int stp = tg.IndexOf ('.', 0);
      string thiscl = tg;
      string next = null;

      if (stp != -1)
      {
        thiscl = tg.Substring (0, stp);
        next = tg.Substring (stp + 1);
      }
      XmlNode child = null;
      stp = thiscl.IndexOf ('=', 0); //split classname from id
      if (stp != -1)
      {
        string classname = thiscl.Substring (0, stp);
        string id_value = thiscl.Substring (stp + 1);
        // A "Class=id" segment matches by id among all descendants, not only direct children, and
        // never creates an element.
        child = root.FindNode (classname, id_value, false);
      }
      else
        child = root.FindSingleNode (thiscl);
      tg = next;
      return child;
    }
    public static int ChildIndex (this TreeNode nod)
    {
      int cnt = 0;
      // nod must have a parent tree node. The result is 0 when nod is not among its parent's
      // nodes.
      foreach (TreeNode tn in nod.Parent.Nodes)
      {
        if (tn == nod)
          return cnt;
        cnt++;
      }
      return 0;
    }
    public static string GetPathSub (this XmlElement element)
    {
      // The element must carry an id attribute.
      return element.Name + "=" + element.Attributes["id"].Value;
    }
    public static string GetPath (this XmlElement element)
    {
      // Every ancestor element up to the root element also needs an id. For Item with id 3 under
      // Config with id 1, the result is "It!Config=1.Item=3", and NodeFromTreeNode strips this
      // three-character prefix again.
      XmlElement curr = element;
      string ret = curr.GetPathSub ();
      while (true)
      {
        curr = curr.ParentNode as XmlElement;
        if (curr == null)
          break;
        ret = curr.GetPathSub () + "." + ret;
      }
      ret = element.Name.Substring (0, 2) + "!" + ret;

      return ret;
    }
    public static int NextAvailID (this XmlNode parent, string classname)
    {
      // parent must be an XmlElement. Every descendant of the class with an id counts, and ids
      // must be integers or int.Parse throws. With no ids, the result is 1; with ids 2 and 7, it
      // is 8.
      XmlNodeList lis = (parent as XmlElement).GetElementsByTagName (classname);
      int maxid = 0;
      for (int i = 0; i < lis.Count; i++)
      {
        XmlNode nod = lis.Item (i) as XmlNode;
        XmlAttribute idattr = nod.Attributes["id"];
        if (idattr != null)
          maxid = Math.Max (maxid, int.Parse (idattr.Value));
      }
      return maxid + 1;
    }
    public static XmlNode AddAttrib (this XmlNode nod, string attribname, string attvalue)
    {
      // OwnerDocument is null for a document, so nod must be a node inside one. An existing
      // attribute of the same name is replaced.
      XmlAttribute attr = nod.OwnerDocument.CreateAttribute (attribname);
      attr.Value = attvalue;
      nod.Attributes.Append (attr);
      return nod;
    }
    public static XmlNode NodeFromPath (this XmlDocument doc, string xmlroot)
    {
      XmlNode curr = doc;
      XmlNode chi = null;
      string rest = xmlroot;
      int count = 0;
      // Stops at the first segment that finds nothing, which returns null, or after the last
      // segment, which returns that node. An empty path returns the document: GetChild returns
      // curr with rest still "", and the second pass ends on chi == curr.
      while (true)
      {
        chi = curr.GetChild (ref rest);
        if (chi == curr && count != 0) break;
        if (chi == null) break;
        if (rest == null) break;
        count++;
        curr = chi;
      }
      return chi;
    }

    /// <summary>
    /// Depth-first search that returns the first node at the given depth, with 0 for the top level.
    /// The result is null when no branch reaches that depth.
    /// </summary>
    public static TreeNode FirstNode (this TreeView tw, int depth, TreeNodeCollection tns = null)
    {
      if (tns == null) tns = tw.Nodes;
      foreach (TreeNode tn in tns)
      {
        if (depth == 0)
          return tn;
        TreeNode res = tw.FirstNode (depth - 1, tn.Nodes);
        if (res != null) return res;
      }
      return null;
    }
    static public TreeNode SelectByTag (this TreeView tw, string selector, TreeNodeCollection nodes = null)
    {
      if (nodes == null)
        nodes = tw.Nodes;
      foreach (TreeNode tn in nodes)
      {
        // Nodes are visited in pre-order, and every visited node needs a non-null Tag. The first
        // match also becomes the selected node.
        if (tn.Tag.ToString () == selector)
        {
          tw.SelectedNode = tn;
          return tn;
        }
        TreeNode res = tw.SelectByTag (selector, tn.Nodes);
        if (res != null) return res;
      }
      return null;
    }

    public static void PrintNode (this XmlNode tn, string label = null)
    {
      XmlElement te = tn as XmlElement;
      if (te == null)
      {
        MessageBox.Show ("node is not xmlelement");
        return;
      }
      string all = label != null ? label : "";
      foreach (XmlAttribute xa in te.Attributes)
      {
        all += string.Format ("\n{0} = {1}", xa.Name, xa.Value);
      }
      MessageBox.Show (all);
    }
    public static TreeNode GetParentNode (this TreeView tw, int depth, TreeNode tn = null)
    {
      // With tn null, the selected node is used and must exist. The walk goes upward; when tn is
      // already above depth, it passes the top node and returns null.
      if (tn == null) tn = tw.SelectedNode;
      while (true)
      {
        if (tn.NodeLevel () == depth)
          return tn;
        tn = tn.Parent;
        if (tn == null) return null;
      }
    }
    //if tn is null, choose the selected node
    public static TreeNode GetFirstChildNode (this TreeView tw, int depth, TreeNode tn = null)
    {
      if (tn == null)
        tn = tw.SelectedNode;

      // Searches tn's subtree depth-first, tn included, and returns the first node at the given
      // level.
      if (tn.NodeLevel () == depth)
        return tn;
      if (tn.Nodes == null)
        return null;
      foreach (TreeNode tnc in tn.Nodes)
      {
        TreeNode res = tw.GetFirstChildNode (depth, tnc);
        if (res != null) return res;
      }
      return null;
    }

    public static XmlNode NodeFromTreeNode (this XmlDocument doc, TreeNode tn)
    {
      // Tags carry the path from GetPath, and Substring(3) removes its two letters and "!" before
      // the path is resolved.
      return doc.NodeFromPath (tn.Tag.ToString ().Substring (3));
    }
    /// <summary>
    /// Searches descendants at any depth, not just direct children; with create set, a missing
    /// element is appended directly under parent, or under the root element of a document that
    /// has one, with the id when one is given.
    /// </summary>
    public static XmlNode FindNode (this XmlNode parent, string classname, string id_mayNull, bool create = true)
    {
      XmlDocument doc = parent as XmlDocument;
      XmlElement el = parent as XmlElement;
      XmlDocument ownd = doc; if (doc == null) ownd = el.OwnerDocument;

      XmlNodeList lis = doc != null ? doc.GetElementsByTagName (classname) : el.GetElementsByTagName (classname);
      // Without an id, the first element in document order is returned. With an id, elements
      // lacking an id attribute are skipped. When no id matches, control falls through to
      // creation, so asking for id "4" when only "1" and "2" exist adds a new element with id 4 if
      // create is set.
      if (lis.Count != 0)
      {
        if (id_mayNull != null)
        {
          for (int i = 0; i < lis.Count; i++)
          {
            XmlElement eli = lis.Item (i) as XmlElement;
            XmlAttribute idat = eli.Attributes["id"];
            if (idat == null) continue;
            if (idat.Value == id_mayNull) return eli;
          }
        }
        else return lis.Item (0);

      }
      //NOT FOUND
      if (!create) return null;
      XmlElement nde = ownd.CreateElement (classname);
      if (id_mayNull != null)
      {
        XmlAttribute att = ownd.CreateAttribute ("id");
        att.Value = id_mayNull;
        nde.Attributes.Append (att);
      }
      if (doc != null)
        (doc.DocumentElement ?? (XmlNode)doc).AppendChild (nde);
      else el.AppendChild (nde);
      return nde;
    }

    public static XmlNode FindNodebyTypeB (this XmlNode parent, string classname, string Typename)
    {
      // Returns the first descendant of the class whose Type attribute equals Typename, or null
      // when there is none.
      XmlNodeList lis = parent.NodeListB (classname);
      for (int i = 0; i < lis.Count; i++)
      {
        XmlNode eli = lis.Item (i) as XmlNode;
        XmlAttribute idat = eli.Attributes["Type"];
        if (idat == null) continue;
        if (idat.Value == Typename) return eli;
      }
      return null;
    }

    public static int NodeLevel (this TreeNode tn)
    {
      // Counts parent links recursively, so a top-level node is 0 and its children are 1.
      if (tn.Parent == null) return 0;
      return tn.Parent.NodeLevel () + 1;
    }
  }
}
