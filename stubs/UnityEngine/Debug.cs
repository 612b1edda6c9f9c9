// Stand-in for UnityEngine.Debug and LogType: writes to the console and to the Application.RegisterLogCallback handler.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			// The stack trace comes from Environment.StackTrace, in .NET's format and with this
			// class's own frames, not in the form Unity gives to log callbacks.
			Write(LogType.Log, message == null ? "Null" : message.ToString(), Environment.StackTrace);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message == null ? "Null" : message.ToString(), Environment.StackTrace);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message == null ? "Null" : message.ToString(), Environment.StackTrace);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
		}

		static bool inHandler;

		static void Write(LogType type, string message, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			if (type == LogType.Exception)
			{
				Console.WriteLine(prefix + stackTrace);
			}
			else
			{
				Console.WriteLine(prefix + message);
			}
			Application.LogCallback handler = Application.logHandler;
			if (handler == null)
			{
				return;
			}
			if (EngineHost.OnMainThread)
			{
				// A message logged by the handler itself goes to the console only, not to the handler again.
				if (inHandler)
				{
					return;
				}
				inHandler = true;
				try
				{
					handler(message, stackTrace, type);
				}
				catch (Exception e)
				{
					Console.WriteLine("[Exception] log callback: " + e);
				}
				finally
				{
					inHandler = false;
				}
			}
			else
			{
				EngineHost.Post(delegate
				{
					if (Application.logHandler != null)
					{
						Application.logHandler(message, stackTrace, type);
					}
				});
			}
		}
	}
}
