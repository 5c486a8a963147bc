/*
 * Appends one line to the file at path: the current time as yyyy-MM-dd HH:mm:ss, then the message,
 * with no separator between them.
 */
using System;
using System.IO;

namespace SSQ_TB
{
    /// <summary>
    /// 错误日志：每次追加一行，时间后接出错信息
    /// </summary>
    public class Error
    {
        public void WriteErro(string path, string message)
        {
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + message + Environment.NewLine);
        }
    }
}
