using System;
using System.IO;

namespace HWClientInstall
{
    public class DebugLog
    {
        private static string _rootPath;

        public static void WriteDebugLog(string str, int lev = 0)
        {
            WriteLog("DebugLog.log", str);
        }

        public static void WriteExceptionLog(string str, int lev = 0)
        {
            WriteLog("ExceptionLog.log", str);
        }

        /// <summary>
        /// Appends a timestamped line and a blank line to the log file next to the running
        /// executable. The folder is looked up once and then cached. Any error is swallowed, so
        /// logging never throws to the caller.
        /// </summary>
        private static void WriteLog(string logFileName, string str)
        {
            try
            {
                if (_rootPath == null)
                {
                   if(null!=System.Diagnostics.Process.GetCurrentProcess().MainModule)
                   {
                       DirectoryInfo directoryInfo= System.IO.Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                       _rootPath = directoryInfo.FullName;
                   }

                }
                if (_rootPath != null && _rootPath != "")
                {
                    DateTime now = System.DateTime.Now;
                    string strToday = now.ToString("yyyy-MM-dd HH:mm:ss fff");
                    // ReSharper disable once AssignNullToNotNullAttribute
                    System.IO.StreamWriter w = new System.IO.StreamWriter(Path.Combine(_rootPath, logFileName), true);
                    w.WriteLine($"[{strToday}] {str}");
                    w.WriteLine();
                    w.Flush();
                    w.Close();
                }
                
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }           
        }
    }
}
