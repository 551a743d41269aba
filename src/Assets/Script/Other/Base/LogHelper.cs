/*
 * The Log overloads only forward to Debug.Log, the second formatting args and prefixing "[tag] ";
 * LogFromUnity, shaped like Unity's log callback, appends a timestamped line to log.txt in the
 * persistent data path.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 日志：输出到控制台，并记入数据目录下的 log.txt
/// </summary>
public static class LogHelper
{
    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void Log(string tag, string format, params object[] args)
    {
        Debug.Log(string.Format("[{0}] {1}", tag, string.Format(format, args)));
    }

    public static void LogFromUnity(string condition, string stackTrace, LogType type)
    {
        try
        {
            string line = string.Format("[{0}] {1} {2}\n", DateTime.Now, type, condition);
            // Stack traces are kept only for errors and exceptions; an IOException while writing
            // is swallowed.
            if (type == LogType.Error || type == LogType.Exception)
            {
                line += stackTrace + "\n";
            }
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "log.txt"), line);
        }
        catch (IOException)
        {
        }
    }
}
