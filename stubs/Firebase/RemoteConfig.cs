// Stand-in for Firebase Remote Config: values come from SetDefaults; a fetch reaches no server
// and reports failure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    /// <summary>
    /// Firebase's ConfigInfo also carries FetchTime and ThrottledEndTime, which this stub leaves
    /// out.
    /// </summary>
    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
    }

    public struct ConfigValue
    {
        private readonly object value;

        internal ConfigValue(object value)
        {
            this.value = value;
        }

        public string StringValue
        {
            get { return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        public long LongValue
        {
            get { return long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : 0; }
        }
    }

    public static class FirebaseRemoteConfig
    {
        private static IDictionary<string, object> defaults = new Dictionary<string, object>();

        public static ConfigInfo Info { get; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults = new Dictionary<string, object>(values);
        }

        public static ConfigValue GetValue(string key)
        {
            return new ConfigValue(defaults.TryGetValue(key, out var v) ? v : null);
        }

        public static Task FetchAsync()
        {
            Info.LastFetchStatus = LastFetchStatus.Failure;
            Info.LastFetchFailureReason = FetchFailureReason.Error;
            DeviceLog.Write("remote config: fetch failed, no server; defaults in use");
            // The returned task is faulted with an InvalidOperationException, so awaiting it
            // throws, whereas Firebase completes the fetch against its server.
            return Task.FromException(new InvalidOperationException("no remote config server"));
        }

        public static bool ActivateFetched()
        {
            return false;
        }
    }
}
