using EvvaLio;
using SVGCREA;
using System.Drawing.Drawing2D;
using System.Reflection.Emit;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Xml.Serialization;
using static System.Net.Mime.MediaTypeNames;

namespace Melmeren
{
    public static class BamTools
    {
        
        /// <summary>
        /// Shared static value, one per process, not thread-specific.
        /// </summary>
        public static int LangNr;

    }
}
