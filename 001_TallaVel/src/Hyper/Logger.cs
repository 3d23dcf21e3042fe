/*
 * Appends timestamped lines to one log file per day under Dir, filtered by a numeric level and
 * gated by Enabled. Each write opens that day's file, adds a thread name prefix from ThreadNames
 * when one is registered, writes the line and closes the file again. All of this runs under one
 * lock, so lines from different threads never interleave. About once a day the same locked path
 * also deletes .log files that have not been accessed for 14 days.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Collections;
using Microsoft.VirtualServer.Interop;

namespace Hyper
{
    public static class Log
    {
        /// <summary>
        /// Off by default, so nothing is written until a caller sets it to true.
        /// </summary>
        public static bool Enabled = false;
        private static object WriteLock = new object();
        public static Hashtable ThreadNames = new Hashtable();
        public static string Dir = "";
        /// <summary>
        /// Highest level still written; with the default of 5, every level from 1 to 5 passes.
        /// </summary>
        public static int Level = 5;
        private static DateTime LastCleanDate = DateTime.MinValue;

        public static void Add(string message)
        {
            Add(message, 5);
        }

        /// Level - 1, really bad errors
        ///         2.
        ///         3.
        ///         4.
        ///         5. Normal logging
        public static void Add( string message, int MessageLevel )
        {
            // Lower numbers are more severe: with Level set to 3, a message at level 2 is written
            // and one at level 5 is dropped.
            if (MessageLevel > Log.Level)
                return;

            if (Enabled == false)
                return;

            lock (WriteLock)
            {
                DateTime Time = DateTime.Now;

                // LastCleanDate starts at MinValue, so the first write always cleans, and after
                // that cleaning happens at most once per 24 hours.
                if (LastCleanDate.AddDays(1) < Time)
                {
                    CleanOldLogs();
                    LastCleanDate = Time;
                }

                string filename = Path.Combine(Log.Dir, String.Format("{0:yyyy}-{0:MM}-{0:dd}.log", Time));
                StreamWriter stream = new StreamWriter(filename, true, ASCIIEncoding.ASCII);

                string ThreadName;
                ThreadName = (string)(Log.ThreadNames[System.Threading.Thread.CurrentThread]);
                if (ThreadName != null)
                    message = "[" + ThreadName + "] " + message;

                message = String.Format("{0:hh}:{0:mm}:{0:ss} ", Time) + message;

                stream.WriteLine(message);

                stream.Close();
            }
        }

        private static void CleanOldLogs()
        {
            string[] Files = Directory.GetFiles( Dir, "*.log" );
            foreach( string File in Files )
            {
                if( System.IO.File.GetLastAccessTime( File ).AddDays( 14 ) < DateTime.Now )
                    System.IO.File.Delete( File );
            }
        }
    }
}
