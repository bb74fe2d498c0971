// Stand-in for UnityEngine.Debug (Unity engine): one line per message on standard output, also raised as Host.Logged.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Write(Text(message));
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Write("Error: " + Text(message));
		}

		// Type, message and the frame that threw.
		public static void LogException(Exception exception)
		{
			string trace = exception.StackTrace;
			string where = string.IsNullOrEmpty(trace) ? "" : " (" + trace.Split('\n')[0].Trim() + ")";
			Write("Exception: " + exception.GetType().Name + ": " + exception.Message + where);
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		static void Write(string line)
		{
			Console.Out.WriteLine(line);
			Host.RaiseLogged(line);
		}
	}
}
