/*
 * Sends log lines, keyed by a channel ID, to a file for that channel or to a default file.
 * logSettingDict holds each channel's enable flag and priority filter. logOutputInfoDict holds
 * each channel's file name and its writer, which is opened on first use. File output is on only in
 * the Windows player or editor, while CRITICAL lines also reach the Unity error log on any
 * platform. Both entry types are structs, so every update copies the entry out, changes it and
 * writes it back into the dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

/// <summary>
/// The output target of one channel: a file name, plus a writer that stays null until the first
/// write to it.
/// </summary>
struct DebugWriterInfo
{
    public string debugFileName;
    public StreamWriter streamWriter;

    public DebugWriterInfo(string fileName)
    {
        debugFileName = fileName;
        streamWriter = null;
    }

    public void UpdateFileName(string fileName)
    {
        debugFileName = fileName;
    }
    public void UpdateStreamWriter(StreamWriter stream)
    {
        streamWriter = stream;
    }
}

/// <summary>
/// The filter of one channel: when it is disabled, every line is dropped, and when enabled,
/// IsEnable tests the priority against it.
/// </summary>
struct LogSetting
{
    public bool isEnable;
    public LogPriority priority;

    public LogSetting(bool enable, LogPriority prior)
    {
        isEnable = enable;
        priority = prior;
    }

    public void UpdateSetting(bool enable, LogPriority prior)
    {
        isEnable = enable;
        priority = prior;
    }
}

public class DebugLogger : Singleton<DebugLogger>
{
    Dictionary<string, LogSetting> logSettingDict;
    Dictionary<string, DebugWriterInfo > logOutputInfoDict;

    bool isOutputLog;
    FileStream fileStream;
    StreamWriter defaultStreamWriter;

    private DebugLogger()
    {
        logSettingDict = new Dictionary<string, LogSetting>();
        logOutputInfoDict = new Dictionary<string, DebugWriterInfo>();

        RuntimePlatform curPlatform = Application.platform;
        switch (curPlatform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                isOutputLog = true;
                // The default writer is opened once here, and every channel with no registered
                // file name shares it.
                defaultStreamWriter = createAndInitFileStream("./debugLog.txt");
                defaultStreamWriter.WriteLine(string.Format("{1}", DateTime.Now.ToLongTimeString(), "---------Unity DebugLogger Start-------"));
                break;
            default:
                // No writer exists on other platforms, so the writing path has to check
                // isOutputLog before it uses a stream.
                isOutputLog = false;
                break;
        }
    }

    /// <summary>
    /// The finalizer closes the default writer and each per-channel writer that was actually
    /// opened.
    /// </summary>
    ~DebugLogger()
    {
        if (isOutputLog)
        {
            defaultStreamWriter.Dispose();
            defaultStreamWriter.Close();
        }
        foreach(var Element in logOutputInfoDict)
        {
            if(Element.Value.streamWriter != null)
                Element.Value.streamWriter.Close();
        }
    }
    
    StreamWriter createAndInitFileStream(string filePath)
    {
        // Opening with OpenOrCreate and closing right away leaves the file in place, and the
        // StreamWriter then appends to it as ASCII.
        fileStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write);
        fileStream.Close();
        StreamWriter ret_stream = new StreamWriter(filePath,true, System.Text.Encoding.ASCII);
        return ret_stream;
    }

    public void SetDebugFileName(string logID, string setFileName)
    {
        if (logOutputInfoDict.ContainsKey(logID))
        {
            // A new name closes the old writer and clears it, so the next write opens the new
            // file. The same name keeps the open writer.
            if (logOutputInfoDict[logID].debugFileName != setFileName)
            {
                if (logOutputInfoDict[logID].streamWriter != null)
                {
                    logOutputInfoDict[logID].streamWriter.Close();
                }
                DebugWriterInfo writerInfo = logOutputInfoDict[logID];
                writerInfo.UpdateFileName(setFileName);
                writerInfo.UpdateStreamWriter(null);
                logOutputInfoDict[logID] = writerInfo;
            }
        }
        else
        {
            DebugWriterInfo ret_info = new DebugWriterInfo(setFileName);
            logOutputInfoDict.Add(logID, ret_info);

            // A channel first seen here is enabled at ALL, unless settings for it were already
            // stored.
            if (!logSettingDict.ContainsKey(logID))
            {
                LogSetting set = new LogSetting(true, LogPriority.ALL);
                logSettingDict.Add(logID, set);
            }
        }
    }

    /// <summary>
    /// Adds or overwrites the channel's filter, and works the same whether or not SetDebugFileName
    /// was called first.
    /// </summary>
    public void SetOutputLogSetting(string logID, bool enable, LogPriority priority)
    {
        if (logSettingDict.ContainsKey(logID))
        {
            LogSetting set = logSettingDict[logID];
            set.UpdateSetting(enable, priority);
            logSettingDict[logID] = set;
        }
        else
        {
            LogSetting set = new LogSetting(enable, priority);
            logSettingDict.Add(logID, set);
        }
    }

    /// <summary>
    /// An unknown channel is registered as enabled at ALL and passes. A known one passes when all
    /// bits of prior are in its mask, or when prior compares greater than the mask.
    /// The server reply handlers log from worker threads, so the channel table is taken under its lock.
    /// </summary>
    bool IsEnable(string logID, LogPriority prior)
    {
        LogSetting setting;
        lock (logSettingDict)
        {
            if (!logSettingDict.TryGetValue(logID, out setting))
            {
                LogSetting set = new LogSetting(true, LogPriority.ALL);
                logSettingDict.Add(logID, set);
                return true;
            }
        }

        if(!setting.isEnable)
        {
            return false;
        }

        LogPriority p = setting.priority;

        if((p & prior) == prior)
        {
            return true;
        }

        // This test compares the enum's underlying values as numbers, not as bits.
        if(prior > p)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// A channel with no registered file falls back to the default writer. A registered one opens
    /// its file on first use and stores the writer back into the dictionary.
    /// </summary>
    StreamWriter GetStreamWriterOfLogID(string logID)
    {
        if (logOutputInfoDict.ContainsKey(logID))
        {
            if (logOutputInfoDict[logID].streamWriter == null)
            {
                DebugWriterInfo writerInfo = logOutputInfoDict[logID];
                writerInfo.UpdateStreamWriter(createAndInitFileStream(logOutputInfoDict[logID].debugFileName));

                logOutputInfoDict[logID] = writerInfo;
            }

            return logOutputInfoDict[logID].streamWriter;
        }
        else
        {
            return defaultStreamWriter;
        }
    }

    void WriteDetailedLog(string logID, LogPriority priority, string logLine, string author)
    {
        if(!IsEnable(logID, priority))
        {
            return;
        }
        // CRITICAL lines reach the Unity console even when file output is off.
        if(priority == LogPriority.CRITICAL)
        {
            Debug.LogError(string.Format("[{1}][{2}][{4}]:{3}",
            DateTime.Now.ToLongTimeString(), logID, author, logLine, priority));
        }
        if (isOutputLog)
        {
            StreamWriter stream = GetStreamWriterOfLogID(logID);
            stream.WriteLine(string.Format("[{1}][{2}][{4}]:{3}",
            DateTime.Now.ToLongTimeString(), logID, author, logLine, priority));
            // The line is flushed at once, so the file stays up to date without waiting for the
            // finalizer.
            stream.Flush();
        }
    }
    
    public void WriteLog(string LogID, LogPriority priority, string logLine, string author)
    {
        WriteDetailedLog(LogID, priority, logLine, author);
    }

    /// <summary>
    /// Tags the line with the author "Default".
    /// </summary>
    public void WriteLog(string LogID, LogPriority priority, string logLine)
    {
        WriteDetailedLog(LogID, priority, logLine, "Default");
    }
}
