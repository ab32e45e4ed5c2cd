/*
 * Appends one timestamped line per call to a daily file under ScaleLog beside the program, adding
 * the exception's text when one is given; any failure while building or writing the line is caught
 * and dropped.
 */
using System;
using System.IO;

namespace CalculateWeightScale
{
    /// <summary>
    /// Text log of the scale drivers: one file a day, ScaleLog/yyyyMMdd.log beside the program.
    /// </summary>
    public static class Log
    {
        private static readonly object locker = new object();

        public static void WriteLog(string title, string message = "", Exception ex = null)
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScaleLog");
                Directory.CreateDirectory(dir);
                string line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + title + " " + message + (ex == null ? "" : " " + ex);
                // The shared lock keeps lines from concurrent callers from interleaving or
                // clashing on the same day's file.
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
