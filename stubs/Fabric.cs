// Stand-in for Fabric Answers (Fabric.Answers), the analytics service: an event becomes a log line.
using System.Collections.Generic;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            UnityEngine.Debug.Log("Answers event: " + eventName);
        }
    }
}
