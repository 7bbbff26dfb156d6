// Stands in for Unity's UnityEngine.Analytics types of these names: events are recorded, nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled,
		TooManyItems,
		SizeLimitReached,
		TooManyRequests,
		InvalidData,
		UnsupportedPlatform
	}

	public static class Analytics
	{
		/// <summary>Records "analytics NAME" in Engine.happened.</summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Engine.happened.Add("analytics " + customEventName);
			return AnalyticsResult.Ok;
		}
	}
}
