/*
 * Saves and restores a form's size, position and the splitter distance of its first top-level
 * SplitContainer through RegMgr, under a key built by FormRegKey. SaveDlgPos and RestoreDlgPos
 * must be given the same tx so that both use one key.
 */
namespace EvvaLio
{
  using System.Drawing;
  using System.Windows.Forms;

  public static class ControlExt
  {
    /// <summary>
    /// The key is "DLG_" plus tx, or "DLG_" plus the form caption up to its first space: "Points
    /// Editor" gives "DLG_Points".
    /// </summary>
    public static string FormRegKey(this Form frm, string tx)
    {
      if (tx != null) return "DLG_" + tx;
      string name = frm.Text;
      for (int i = 0; i < name.Length; i++)
      {
        if (name[i] == ' ')
        {
          name = name.Substring(0, i);
          break;
        }
      }
      return "DLG_" + name;
    }
    public static void SaveDlgPos(this Form frm, string tx = null)
    {
      bool maximized = frm.WindowState == FormWindowState.Maximized;
      string key = frm.FormRegKey(tx);
      // A height of 0 marks a maximized window, and RestoreDlgPos maximizes the form when it reads
      // it.
      RegMgr.SetDlgParams(key, maximized ? 0 : frm.Height,
        frm.Width, frm.Location.X, frm.Location.Y);
      foreach (Control c in frm.Controls)
      {
        SplitContainer sc = c as SplitContainer;
        if (sc != null)
        {
          RegMgr.SetDlgParam(key, "split", sc.SplitterDistance);
          break;
        }
      }
    }

    public static void RestoreDlgPos(this Form frm, string tx = null)
    {
      string key = frm.FormRegKey(tx);
      int h, w, x, y;
      if (RegMgr.GetDlgParams(key, out h, out w, out x, out y))
      {
        if (h == 0)
          frm.WindowState = FormWindowState.Maximized;
        else
        {
          if (x < 0 || y < 0) x = y = 0;
          // Positions beyond 1500 or 800 reset to the origin at 600x400, so x=1600, y=100 gives
          // 0,0.
          if (x > 1500 || y > 800)
          {
            x = y = 0;
            h = 400;
            w = 600;
          }
          // Only tx "Main" gets minimum sizes, so a stored height of 150 becomes 400.
          if (tx == "Main")
          {
            if (h < 200) h = 400;
            if (w < 400) w = 600;
          }
          Point loc = new Point(x, y);
          frm.Height = h;
          frm.Width = w;
          frm.Location = loc;
        }
        int splitterdist;
        if (RegMgr.GetDlgParam(key, "split", out splitterdist))
        {
          foreach (Control c in frm.Controls)
          {
            SplitContainer sc = c as SplitContainer;
            if (sc != null)
            {
              sc.SplitterDistance = splitterdist;
              break;
            }
          }
        }
      }
    }
  }
}
