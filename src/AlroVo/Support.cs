using System;
using System.IO;

namespace AlroVo
{
    /// <summary>
    /// Where the System Center keeps its files: a folder under the user's documents folder.
    /// </summary>
    public static class Support
    {
        public static string SystemCenterInMyDocuments
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SystemCenter"); }
        }

        public static string RangelogFile
        {
            get { return Path.Combine(SystemCenterInMyDocuments, "rangelog.txt"); }
        }
    }
}
