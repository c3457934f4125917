// Stands in for Unity Analytics (UnityEngine.Analytics). No analytics service is here: CustomEvent prints
// the event name and its data to the log and reports Ok.
using System.Collections.Generic;
using System.Text;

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
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            StringBuilder sb = new StringBuilder("Analytics event '").Append(customEventName).Append('\'');
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> kvp in eventData)
                {
                    sb.Append(' ').Append(kvp.Key).Append('=').Append(kvp.Value);
                }
            }
            Debug.Log(sb.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
