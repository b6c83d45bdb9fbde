/*
 * Indented trace logging over a TracerX Logger, plus a plain timestamped text-file writer. LoggerX
 * keeps its state in static fields, so it is process-wide: Logg being null turns every LoggerX
 * call into a no-op, and EnableLog must run first. BeginFunc and EndFunc must be paired. They push
 * and pop a name and the previous enabled flag on two parallel stacks, and move the indent so
 * nested calls print indented. DispLogger wraps that pair in a using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TracerX;
using System.IO;


namespace EvvaLio {
    /// <summary>
    /// Constructing one writes the caller's name, upper-cased, as a BEGIN line, and disposing
    /// writes the matching END, so `using (new DispLogger())` brackets a method.
    /// </summary>
    public class DispLogger : IDisposable {
        public DispLogger([System.Runtime.CompilerServices.CallerMemberName] string callerName = "")
        {
            LoggerX.BeginFunc2(callerName); 
        }
        public void Dispose()
        {
            LoggerX.EndFunc();
        }
    }
    public class CallEnder : IDisposable {
        public void Dispose() {
        }
    }
    public class LoggerX {
        public static object Logg = null;
        public static int tabs = 0;
        public static Stack<string> fnams = new Stack<string>();
        public static Stack<bool> funcstate = new Stack<bool>();  // enabled or not
        public static bool ena = true;
        public static TracerX.CallEnder DebugFun() {
            if (Logg == null)
                return null;
            Logger l = (Logg as Logger);
            TracerX.CallEnder insubfun = l.InfoCall();
            return insubfun;
            }
        /// <summary>
        /// Opens the TracerX default binary file and binds the named logger only while logging is
        /// off. A second call while enabled changes nothing.
        /// </summary>
        public static void EnableLog(string loggername) {         
            if (Logg == null) { 
                Logger.DefaultBinaryFile.Open();
                Logg = Logger.GetLogger(loggername);
            }
            }
        public static void DisableLog()
        {
            Logg = null;    
        }

        /// <summary>
        /// Example: with tabs = 2 and addfsep, the result is ten spaces followed by "**".
        /// </summary>
        public static string AddTabs(bool addfsep=false) {
            string add = "";
            for (int i = 0; i < tabs; i++) add += "     ";
            if (addfsep) {
                for (int i = 0; i < tabs; i++) add += "*";
                }
            return add;

            }
        public static void BeginFunc2([System.Runtime.CompilerServices.CallerMemberName] string callerName = "") {
            BeginFunc(callerName.ToUpper(), true);
            }

        /// <summary>
        /// The previous flag is saved even when enabled is false, so a disabled function silences
        /// Log inside it and the caller's state returns at EndFunc. The indent grows only for
        /// enabled functions.
        /// </summary>
        public static void BeginFunc(string funcname, bool enabled=true) {
            if (Logg == null) return;
            funcstate.Push(ena);
            fnams.Push(funcname);
            ena = enabled;
            if (ena) {
                string s = AddTabs(true) + funcname + " BEGIN";
                InfoFormat(s);
                tabs++;
                }
            }
        public static void InfoFormat(string s) {
            if (Logg == null)
                return;
            (Logg as Logger).InfoFormat(s);
        }


        /// <summary>
        /// Must follow a BeginFunc, because Pop on an empty stack throws InvalidOperationException.
        /// The indent is undone only if the ending function was enabled, mirroring BeginFunc,
        /// before the saved flag is restored.
        /// </summary>
        public static void EndFunc() {
            if (Logg == null)
                return;
            bool _ena = funcstate.Pop();
            string funcname = fnams.Pop();
            if (ena) {
                 tabs--;
                string s = AddTabs(true) + funcname + " END";
                InfoFormat(s);
                }
            ena = _ena;
            }
        public static void Log(string format, params object[] argsRest) {
            if (Logg == null)
                return;
            // Log is skipped inside a disabled function. LogSure writes regardless.
            if (!ena) return;
            string s = AddTabs(false);
            s += string.Format(format, argsRest);
            InfoFormat(s);
            }

        public static void LogStack() {
            if (Logg == null)
                return;
            String s = AddTabs(false) + "   **";
            // make a copy reversed
            List<string> li = new List<string>();
            // Popping lists names from innermost to outermost. The list is then reversed and
            // pushed back, so the stack ends in its original order.
            while (fnams.Count() != 0) {
                string fun = fnams.Pop();
                s += fun + ", ";
                li.Add(fun);
                }
            li.Reverse();
            foreach( string nam in li) fnams.Push(nam);
            InfoFormat(s);
            }

        public static void LogSure(string format, params object[] argsRest) {
            if (Logg == null)
                return;
            string s = AddTabs(false);
            s += string.Format(format, argsRest);
            InfoFormat(s);
        }

        /// <summary>
        /// Lets a method write `return LoggerX.RetInt(x);`, which closes its trace bracket as it
        /// returns.
        /// </summary>
        public static int RetInt(int retval ) {
            EndFunc();
            return retval;
            }
        public static void Retvoid() {
            EndFunc();
        }

        public static bool Retbool(bool retval) {
            EndFunc();
            return retval;
            }

        public static float Retfloat(float retval) {
            EndFunc();
            return retval;
            }

        

    }
    public class SerialLogger {
        System.IO.StreamWriter stream;
        DateTime openingtime = new DateTime();
        /// <summary>
        /// StreamWriter(path) overwrites an existing file. The other members need Open to have run
        /// first, or stream is null.
        /// </summary>
        public void Open(string path) {   //es. path MachineProg.log
            stream = new System.IO.StreamWriter(path);
            openingtime = DateTime.Now;
            }
        public void Flush() {
            stream.Flush();
        }
        public int OpenedSinceMins() {
            return (int)(DateTime.Now - openingtime).TotalMinutes;
            }
        public void Write(string str) {
            // The time is not separated from the text, e.g. "14:05:09started".
            string s = DateTime.Now.ToString("HH:mm:ss");
            s += str;
            stream.WriteLine(s);
            }
        public void Close() {
            stream.Close();
            }
    }
}
