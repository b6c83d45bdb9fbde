/*
 * Holds one process-wide static integer, LangNr, in a static class.
 */
namespace Melmeren
{
    public static class BamTools
    {
        
        public static int LangNr;

    }
}
