// Stands in for Unity Analytics: custom events are printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log("[analytics] " + customEventName + string.Concat(eventData.Select(p => " " + p.Key + "=" + p.Value)));
    }
}
