// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Debug.Log("Analytics: " + customEventName);
            // Always Ok; Unity's can report failures.
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
