namespace EvvaLio {
    /// <summary>
    /// Internal class that declares no members.
    /// </summary>
    internal class PdfTable {  // nn utilizzata!
        }
    }
