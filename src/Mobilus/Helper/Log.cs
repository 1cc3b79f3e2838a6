/*
 * A static log shared by the whole program, where every level method funnels into Write. Write
 * opens the file in append mode on first use, prefixes each line with a timestamp and level, and
 * flushes it straight to the file. A lock guards the single writer so lines from different threads
 * don't interleave. Dispose resets the writer to null, so a later call opens the file again.
 */
using System;
using System.IO;

namespace Mobilus.Helper
{
    //Writes the program's log to mobilus.log in the working directory (<MobilusDir>\bin)
    public class Log
    {
        private static StreamWriter writer;
        private static readonly object padlock = new object();

        public static void Info(string Message) { Write("INFO", Message); }

        public static void Verbose(string Message) { Write("VERBOSE", Message); }

        public static void Debug(string Message) { Write("DEBUG", Message); }

        public static void Exception(string Message) { Write("EXCEPTION", Message); }

        public static void Exception(Exception e)
        {
            Write("EXCEPTION", e.ToString());
        }

        public static void SystemInfo()
        {
            Info("OS Version: " + System.Environment.OSVersion);
            Info("Machine Name: " + System.Environment.MachineName);
            Info("Processors: " + System.Environment.ProcessorCount);
            // WorkingSet is in bytes and dividing by 1024 gives kilobytes, so 52428800 bytes logs
            // as 51200 KB.
            Info("Working Set: " + System.Environment.WorkingSet / 1024 + " KB");
            Info("Working Directory: " + System.Environment.CurrentDirectory);
        }

        private static void Write(string Level, string Message)
        {
            lock (padlock)
            {
                if (writer == null)
                    writer = new StreamWriter("mobilus.log", true);
                writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, Level, Message);
                writer.Flush();
            }
        }

        public static void Dispose()
        {
            lock (padlock)
            {
                if (writer != null)
                    writer.Close();
                writer = null;
            }
        }
    }
}
