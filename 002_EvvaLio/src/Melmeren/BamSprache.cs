using EvvaLio;
namespace Melmeren
{
  /// <summary>
  /// Language stub: every Trans overload returns the same fixed text whatever the index or table
  /// passed in.
  /// </summary>
  public static class BamSprache
  {

    public static string[] AlleSprachenStr ()
    {
      return new string[] { "Cupcake", "Cake", "Candy" };
    }
    public static string Trans (int nr, string[] senye)
    {
      return "hello";
    }
    public static string Trans (string p1, int nr, string [] senye)
    {
      return "hello";
    }
  }

}
