using System;
using System.IO;

namespace AlroVo
{
    /// <summary>
    /// The project's log: each line is appended with a time stamp to ZalmetroLog.txt in the System
    /// Center folder, which is created when it is missing.
    /// </summary>
    public static class ZalmetroLog
    {
        private static readonly object _lock = new object();

        public static void WriteLine(string text)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Support.SystemCenterInMyDocuments);
                File.AppendAllText(Path.Combine(Support.SystemCenterInMyDocuments, "ZalmetroLog.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
            }
        }
    }
}
