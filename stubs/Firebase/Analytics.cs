// Stand-in for Firebase Analytics: each logged event and user property is recorded in DeviceLog.
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string text;

        public Parameter(string name, string value)
        {
            text = name + "=" + value;
        }

        /// <summary>
        /// Firebase also has a double-valued constructor, which this stub lacks.
        /// </summary>
        public Parameter(string name, long value)
        {
            text = name + "=" + value;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            DeviceLog.Write("analytics: " + name + (parameters.Length > 0 ? " " + string.Join(" ", parameters.Select(p => p.text)) : ""));
        }

        public static void SetUserProperty(string name, string property)
        {
            DeviceLog.Write("analytics: user " + name + "=" + property);
        }
    }
}
