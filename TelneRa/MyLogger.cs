using System;
using System.IO;

namespace TelneRa
{
    /// <summary>
    /// 日志：带时间的行写入程序目录下的TelneRa.log
    /// </summary>
    public class MyLogger
    {
        private static readonly object m_Lock = new object();
        private static readonly string LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelneRa.log");

        public void Info(string message)
        {
            Write("INFO", message, null);
        }

        public void Warn(string message)
        {
            Write("WARN", message, null);
        }

        public void Warn(string message, Exception ex)
        {
            Write("WARN", message, ex);
        }

        public void Error(string message, Exception ex)
        {
            Write("ERROR", message, ex);
        }

        private void Write(string level, string message, Exception ex)
        {
            lock (m_Lock)
            {
                File.AppendAllText(LogPath, string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}{4}", DateTime.Now, level, message, ex == null ? "" : " " + ex, Environment.NewLine));
            }
        }
    }
}
