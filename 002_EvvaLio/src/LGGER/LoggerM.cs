/*
 * Writes diagnostic text to a log file beside the application and, separately, a numbered
 * code-like transcript to a second file. Constructing a LoggerM enables logging and opens both
 * files. It stores the writer and the instance in static fields, so the static logging methods
 * depend on one instance having been created first. The Log overloads check Enabled and format
 * through string.Format before LogGen writes and flushes each line. LogIfaceNoTab also echoes its
 * text to the main log, then escapes and numbers it for the second file.
 */
namespace LGGER {
    using System;
    using System.IO;
    using System.Windows.Forms;

    public class LoggerM {
        /// <summary>
        /// Enable runs before Init so that the header written by InitIface is not dropped by the
        /// Enabled check in LogIfaceNoTab.
        /// </summary>
        public LoggerM() {
            Enable(true);
            Init();
		}

		private static StreamWriter logfile;
        public void Init() {
            // Each writer replaces any existing file of that name in Application.StartupPath.
            // Because logfile and gl_logger are static, creating another LoggerM redirects all
            // static logging to the new writers.
            logfile = new StreamWriter(Application.StartupPath + "\\BAMCADlog.txt");
            logfileIface = new StreamWriter(Application.StartupPath + "\\TestProg.cs");
            gl_logger = this;
            InitIface();
        }

        static LoggerM gl_logger = null;

        public static void Reset() {
        }

        ~LoggerM() {
            if (logfile is null)
                return;
        }

        /// <summary>
        /// Returns silently for a null format; a placeholder in format with no matching entry in
        /// argsRest makes string.Format throw. Unlike Log, this ignores Enabled.
        /// </summary>
        public static void LogGen(string format, params object[] argsRest) {
            if (format is null) return;
            string msg = string.Format(format, argsRest);
            LogGen(msg);
        }

        /// <summary>
        /// Flushing after every line keeps the file current; logfile must already have been opened
        /// by Init.
        /// </summary>
        private static void LogGen(string msg) {
            logfile.WriteLine(msg);
            logfile.Flush();
        }

        public static bool Enabled = false;

        public static void Enable(bool enable = true) {
            Enabled = enable;
        }

        #region LogInterface

        static int linenr = 1;
        StreamWriter logfileIface = null;

        public void InitIface() {
            LogIfaceNoTab(@"//*** AUTOMATICALLY CREATED CODE ", true);
        }

        /// <summary>
        /// Appends the closing lines of a method body to the transcript; both get numbers because
        /// neither starts with //.
        /// </summary>
        public static void CloseIface() {
            LogIfaceNoTab(@"return true;", true);
            LogIfaceNoTab(@"}  // function", true);
        }

        public static void Log(string format, params object[] argsRest) {
            if (!Enabled) return;
            if (format is null) return;
            string msg = string.Format(format, argsRest);
            Log(msg);
        }

        public static void Log(int type, string format, params object[] argsRest) {
            if (!Enabled) return;
            if (format is null) return;
            string msg = string.Format(format, argsRest);
            LogGen(msg);
        }

        public static void Log(string msg) {
            if (!Enabled) return;
            LogGen(msg);
        }

        public static void LogLayer( string msg, params object[] argsRest) {
            if (!Enabled) return;
            LogGen( msg, argsRest);
        }

        public static void LogTree( string msg, params object[] argsRest) {
            if (!Enabled) return;
            LogGen(msg, argsRest);
        }

        public static void LogCheck( string msg, params object[] argsRest) {
            if (!Enabled) return;
            LogGen(msg, argsRest);
        }

        public static void LogIfaceNoTab(string msg,  bool addnr = true) {
            if (!Enabled) return;

            LogGen(msg);

            string m2 = msg.TrimStart(new char[] { ' ', '\t' });
            // Comment lines (starting with // after leading blanks or tabs) and empty lines get no
            // number, so linenr counts only code lines.
            if (m2.Length > 1) if (m2[0] == '/' && m2[1] == '/') addnr = false;
            if (m2.Length == 0) addnr = false;

            // Backslashes are doubled and True/False become true/false; e.g. C:\a is written as
            // C:\\a.
            msg = msg.Replace(@"\", @"\\");
            msg = msg.Replace(@"False", @"false");
            msg = msg.Replace(@"True", @"true");

            string msg2 = msg;
            if (addnr) msg2 = string.Format("/*{0,3}*/\t{1}", linenr++, msg);
            // With no instance the transcript write is skipped, though linenr has already
            // advanced.
            if (gl_logger is null) return;

            gl_logger.logfileIface.Write(msg2 + "\r\n");
            gl_logger.logfileIface.Flush();
        }

        public static void LogIface(string format, params object[] argsRest) {
            LogIface(string.Format(format, argsRest));
        }

        /// <summary>
        /// A null message writes an empty, unnumbered line. Otherwise the message gets a leading
        /// tab, which LogIfaceNoTab trims again before checking for //.
        /// </summary>
        public static void LogIface(string msg) {
            if (msg is null) {
                LogIfaceNoTab("", false);
                return;
            }

            string m2 = "\t" + msg;
            LogIfaceNoTab(m2, true);
        }

         #endregion LogInterface

        /// <summary>
        /// Writes whether or not logging is enabled.
        /// </summary>
        public static void LogCb(string msg) {
            LogGen(msg);
        }


    }

}
