// Stand-in for UnityEngine.Analytics (Unity Analytics): a custom event is logged as "[analytics] <name> key=value ...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, null);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			var line = new StringBuilder("[analytics] ").Append(customEventName);
			if (eventData != null)
			{
				foreach (KeyValuePair<string, object> entry in eventData)
					line.Append(' ').Append(entry.Key).Append('=').Append(Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
			}
			// Only logs and always returns Ok; Unity sends the event and can report errors.
			Debug.Log(line.ToString());
			return AnalyticsResult.Ok;
		}
	}
}
