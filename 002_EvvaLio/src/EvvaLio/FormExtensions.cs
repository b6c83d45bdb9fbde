/*
 * Flattens control trees and supplies small visibility and message-box helpers. GetAllControls
 * recurses depth-first and lists each container before its children. It visits TabControl children
 * after all other children, so tab page contents come last. A Form itself is never listed.
 */
namespace EvvaLio
{
  using System.Collections.Generic;
  using System.Windows.Forms;

  public static class FormExtensions
  {
    /// <summary>
    /// Nesting depth kept by GetAllControls2: reset when a Form is passed, raised around each child
    /// loop.
    /// </summary>
    public static int tabs = 0;

    public static List<Control> GetAllControls(this Control container) {
      List<Control> list = new List<Control>();
      if (!(container is Form)) list.Add(container);
      if (container.HasChildren) {
        foreach (Control c in container.Controls) {
          TabControl tc = c as TabControl;
          if (tc == null) {
            List<Control> ctrls = GetAllControls(c);
            list.AddRange(ctrls);
          }
        }
        foreach (Control c in container.Controls) {
          TabControl tc = c as TabControl;
          if (tc != null) {
            List<Control> ctrls = GetAllControls(c);
            list.AddRange(ctrls);
          }
        }
      }
      return list;
    }

    /// <summary>
    /// Direct children keep their own order, but each is expanded through GetAllControls, so deeper
    /// levels still put TabControls last.
    /// </summary>
    public static List<Control> GetAllControls2(this Control container)
    {
      List<Control> list = new List<Control>();
      if (!(container is Form))
        list.Add(container);
      else
      {
        tabs = 0;
      }

      if (container.HasChildren)
      {
        tabs++;
        foreach (Control c in container.Controls)
        {
          List<Control> ctrls = GetAllControls(c);

          list.AddRange(ctrls);
        }
        tabs--;
      }
      return list;
    }

    /// <summary>
    /// Hides every nested control whose Text equals t1 or, if given, t2.
    /// </summary>
    public static void HideText(this Control container, string t1, string t2 = null)
    {
      List<Control> all = GetAllControls(container);
      foreach (Control c in all)
      {
        if (c.Text == t1) c.Visible = false;
        if (t2 != null)
        {
          if (c.Text == t2) c.Visible = false;
        }
      }
    }

    public static void PrintParams(this Form frm)
    {
      string item = string.Format("wi {0} he {1}", frm.Width, frm.Height);
      MessageBox.Show(item); 

    }

    /// <summary>
    /// Unused trailing arguments are null and format as empty text.
    /// </summary>
    public static void DPrint(this string se, object p1, object p2 = null, object p3 = null, object p4 = null)
    {
      MessageBox.Show(string.Format(se, p1, p2, p3, p4));
    }
  }
}
