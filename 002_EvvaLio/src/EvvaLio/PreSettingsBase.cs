/*
 * Static defaults for file extension, font and UI language, with German as the default.
 */
namespace EvvaLio
{
  public class PreSettingsBase
  {
    public static string my_xmlext = "pfxml";
    public static string font = "Lucida Sans Unicode";
    public static Xlater.eLang langind = Xlater.eLang.eGer ;

    public PreSettingsBase() { }
  }
}
