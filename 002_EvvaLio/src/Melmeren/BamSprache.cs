using EvvaLio;
namespace Melmeren
{
  /// <summary>
  /// Language tables: the program holds none, so Trans gives no translation (the empty string),
  /// which callers take as "keep the German text".
  /// </summary>
  public static class BamSprache
  {

    /// <summary>
    /// The languages of Xlater.eLang, in its order, so a list index is a language number.
    /// </summary>
    public static string[] AlleSprachenStr ()
    {
      return new string[] { "Deutsch", "Englisch", "Französisch", "Italienisch", "Niederländisch", "Spanisch", "Portugiesisch", "Unbekannt", "Russisch", "Türkisch" };
    }
    public static string Trans (int nr, string[] senye)
    {
      return "";
    }
    public static string Trans (string p1, int nr, string [] senye)
    {
      return "";
    }
  }

}
