using System.Windows.Forms;

namespace EvvaLio
{
  /// <summary>
  /// Message boxes with composite format texts.
  /// </summary>
  public static class MsgBox
  {
    public static void Show(string text)
    {
      MessageBox.Show(text);
    }

    public static void ShowF(string format, params object[] args)
    {
      MessageBox.Show(string.Format(format, args));
    }

    /// <summary>
    /// Shows an error box and returns false, so a check can end with "return MsgBox.ShowFErr(...)".
    /// </summary>
    public static bool ShowFErr(string format, params object[] args)
    {
      MessageBox.Show(string.Format(format, args), "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
      return false;
    }
  }
}
