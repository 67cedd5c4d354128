/*
 * Appends error lines, each with the local time, to log/error.log under the program's base
 * directory; the folder is created when missing.
 */
using System;
using System.IO;

namespace WechatTool.Util
{
    public class WriteLog
    {
        public static void WriteError(string message)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, "error.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}
