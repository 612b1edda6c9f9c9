/*
 * Keeps a plain-text log file under Application.persistentDataPath in static state. Initialize
 * creates the file, truncating any previous one, and writes a start line. AppLog appends to it
 * only between Initialize and Release, and never in the editor. Release writes an end line and
 * closes the file, while every AppLog call also prints to the Unity console.
 */
using UnityEngine;
using System.IO;


public class AppLogReport
{
    public static string LogFilename = "AppLog.log"; // 本地日志文件名
    public static bool isLogNormalMessage = false; // 是否显示Normal消息

    public static string filename;

    static StreamWriter fileWriter;


    /// <summary>
    /// 程序启动时初始化日志文件
    /// </summary>
    public static void Initialize()
    {
        filename = Application.persistentDataPath + "/" + LogFilename;
        fileWriter = File.CreateText(filename);// 保存文件；
        fileWriter.WriteLine("Start Log @ {0}", System.DateTime.Now.ToString());// 记录并换行；
        fileWriter.Flush();


        Debug.Log("~~Initialize");
    }

    public static void AppLog(string condition, string stackTrace, LogType type)
    {
		// 写本机log文件，会极大影响性能
        if (fileWriter != null && !Application.isEditor)
        {

            // Errors are written without flushing, so they can stay buffered until the next
            // exception or Release; exceptions add the stack trace and flush; other types are
            // written only when isLogNormalMessage is true.
            if (type == LogType.Error)
            {
                fileWriter.WriteLine(condition);
                fileWriter.WriteLine("\n");
            }
            else if (type == LogType.Exception)
            {
                fileWriter.WriteLine(condition);
                fileWriter.Write(stackTrace);
                fileWriter.WriteLine("\n");
                fileWriter.Flush();
            }
            else if (isLogNormalMessage == true)
            {
                fileWriter.WriteLine(condition);
            }
        }

        Debug.Log("~~AppLog");
        try
        {
            // Only errors and exceptions produce a formatted console line; for other types strLog
            // stays empty and only "~~AppLog" is printed.
            string strLog = string.Empty;
            if (type == LogType.Error)
            {
                strLog = string.Format("[{0}]", condition);
            }
            else if (type == LogType.Exception)
            {
                strLog = string.Format("[{0}]\n{1}", condition, stackTrace);
            }

            if (strLog != string.Empty)
            {
                Debug.Log("~~" + strLog);
            }
        }
        catch
        {
            Debug.Log("[~~~]");
        }
    }

    public static void Release()
    {
        if (fileWriter != null)
        {
            fileWriter.WriteLine("End Log @ {0}", System.DateTime.Now.ToString());
            fileWriter.Close();
            fileWriter = null;
        }
    }
}
