/*
 * A trace listener that appends trace output to a UTF-8 log file. It creates the directory if
 * needed and falls back to a name ending in the process id when the file cannot be opened. A
 * running character count is kept, and once it passes maxLen the oldest fifth of the file's text
 * is dropped and the file is reopened for appending. All writer access is serialized on
 * syncHandle; LogData and trimming close and reopen the writer inside that lock. The
 * LogTraceListenerFlush switch decides whether each write is flushed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Utilities
{
    /// <summary>Special trace listener that forwards trace information to a file.</summary>
    public class LogTraceListener : TraceListener
    {
        readonly object syncHandle = new object();
        readonly string logFilePath;
        private TextWriter logWriter;
        private readonly int maxLen;
        /// <summary>
        /// Counts characters written, but starts from the existing file's byte length, so with
        /// multibyte UTF-8 text it is approximate.
        /// </summary>
        private long size;

        /// <summary>
        /// A BooleanSwitch read from the application's diagnostics configuration; when it is off,
        /// writes stay buffered until Flush or Close.
        /// </summary>
        static readonly BooleanSwitch flushSwitch = new BooleanSwitch("LogTraceListenerFlush", "Autoflush toggle");

        public LogTraceListener(string logFilePath, int maxLen)
        {
            this.logFilePath = logFilePath;
            this.maxLen = maxLen;
            
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(logFilePath)) && !Directory.Exists(Path.GetDirectoryName(logFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
            }
            
            // Example: if "log.txt" cannot be opened, "log.txt.<pid>" is tried. Only IOException
            // is caught, so other failures, such as access denied, propagate from the constructor.
            if (!OpenLogFile(logFilePath))
            {
                this.logFilePath = logFilePath + "." + Process.GetCurrentProcess().Id;
                if (!OpenLogFile(this.logFilePath))
                {
                    throw new ApplicationException("Cannot create log file: " + this.logFilePath);
                }
            }
        }

        bool OpenLogFile(string logFilePath)
        {
            // Resetting size before each attempt means the fallback file starts its own count.
            size = 0;
            try
            {
                if (File.Exists(logFilePath))
                {
                    size = new FileInfo(logFilePath).Length;
                }

                logWriter = new StreamWriter(logFilePath, true, Encoding.UTF8);
            }
            catch (IOException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The Full Path of the file currently being logged to.
        /// </summary>
        public string LogFilePath
        {
            get { return logFilePath; }
        }

        /// <summary>
        /// Gets the data currently contained in the log file.
        /// </summary>
        public string LogData
        {
            get
            {
                lock (syncHandle)
                {
                    // After Close the writer is null, so "" is returned rather than the file
                    // contents.
                    if (logWriter == null)
                    {
                        return "";
                    }
                    
                    // Closing flushes buffered text and releases the file before it is read whole.
                    logWriter.Close();
                    
                    var logData = File.ReadAllText(logFilePath, Encoding.UTF8);
            
                    // re-open
                    logWriter = new StreamWriter(logFilePath, true, Encoding.UTF8);
            
                    return logData;
                }
            }
        }

        /// <summary>
        /// Closes the log file.
        /// </summary>
        public override void Close()
        {
            base.Close();
            lock (syncHandle)
            {
                if (logWriter == null)
                {
                    return;
                }
                
                logWriter.Close();
                // Nulling the writer makes every later write, flush and read a no-op; nothing
                // reopens it.
                logWriter = null;
            }
        }

        /// <summary>
        /// Implements Flush().
        /// </summary>
        public override void Flush()
        {
            base.Flush();
            lock (syncHandle)
            {
                if (logWriter == null)
                {
                    return;
                }
                
                logWriter.Flush();
            }
        }

        /// <summary>
        /// implements Write(), write the message to the file
        /// </summary>
        /// <param name="message">message to write to the log</param>
        public override void Write(string message)
        {
            lock (syncHandle)
            {
                if (logWriter == null)
                {
                    return;
                }
                
                logWriter.Write(message);
                // Monitor locks are reentrant, so CheckLength and Flush can take syncHandle again
                // while it is held here.
                size += message == null ? 0 : message.Length;
                CheckLength();
                
                if (flushSwitch.Enabled)
                {
                    Flush();
                }
            }
        }

        /// <summary>
        /// implements WriteLine(), writes the message plus newline to the file
        /// </summary>
        /// <param name="message">message to write to the log</param>
        public override void WriteLine(string message)
        {
            lock (syncHandle)
            {
                if (logWriter == null)
                {
                    return;
                }
                
                logWriter.WriteLine(message);
                // The two extra characters assume a two-character line ending.
                size += message == null ? 2 : message.Length + 2;
                CheckLength();
                
                if (flushSwitch.Enabled)
                {
                    Flush();
                }
            }
        }

        /// <summary>
        /// Reports the trace event
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // Local time with an hour offset prefixes each event. The prefix and the message are
            // written in two separately locked calls.
            Write(string.Format("[{0}] - {1}: ", DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszz"), eventType));
            WriteLine(string.Format(format, args));
        }

        void CheckLength()
        {
            lock (syncHandle)
            {
                if (logWriter == null)
                {
                    return;
                }
                
                // Example: maxLen 1000 and size 1005 means 201 characters are removed from the
                // start, leaving 804, which becomes the new size. The cut can fall mid-line.
                if (size > maxLen)
                {
                    logWriter.Close();
                    
                    var s = new StringBuilder(File.ReadAllText(logFilePath, Encoding.UTF8));
                    s.Remove(0, s.Length / 5);
                    File.WriteAllText(logFilePath, s.ToString(), Encoding.UTF8);
                    
                    size = s.Length;
                    
                    logWriter = new StreamWriter(logFilePath, true, Encoding.UTF8);
                }
            }
        }
    }
}
