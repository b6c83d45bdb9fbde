// Replacement for the TracerX logger (no registry serves it), written from the calls in
// EvvaLio.LoggerX: DefaultBinaryFile.Open() opens the log file TracerX.log in the program's
// folder, and every logger writes its lines there, one line each, with the time and its name.
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace TracerX
{
    public class Logger
    {
        public static readonly BinaryFile DefaultBinaryFile = new BinaryFile();

        private readonly string name;

        private Logger(string name)
        {
            this.name = name;
        }

        public static Logger GetLogger(string name)
        {
            return new Logger(name);
        }

        public void InfoFormat(string text)
        {
            DefaultBinaryFile.Write(name, text);
        }

        /// <summary>
        /// Logs the entry of the calling method; disposing the result logs its exit.
        /// </summary>
        public CallEnder InfoCall([CallerMemberName] string method = "")
        {
            InfoFormat(method + " entered");
            return new CallEnder(this, method);
        }

        public class BinaryFile
        {
            private StreamWriter writer;

            public void Open()
            {
                lock (this)
                {
                    if (writer != null)
                        return;
                    string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TracerX.log");
                    writer = new StreamWriter(path, false) { AutoFlush = true };
                }
            }

            internal void Write(string logger, string text)
            {
                lock (this)
                {
                    if (writer == null)
                        throw new InvalidOperationException("The log file is not open: call DefaultBinaryFile.Open() first.");
                    writer.WriteLine("{0:HH:mm:ss.fff} {1} {2}", DateTime.Now, logger, text);
                }
            }
        }
    }

    public class CallEnder : IDisposable
    {
        private readonly Logger logger;
        private readonly string method;

        internal CallEnder(Logger logger, string method)
        {
            this.logger = logger;
            this.method = method;
        }

        public void Dispose()
        {
            logger.InfoFormat(method + " exiting");
        }
    }
}
