// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): a small working replacement. FetchAsync reads the
// served values from the JSON file named by ServedFile (a setting; the example points it at its
// remote_config.json), ActivateFetched makes them visible to GetValue, and defaults answer the rest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LitJson;

namespace Firebase.RemoteConfig
{
    public class ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public class ConfigValue
    {
        readonly string value;
        internal ConfigValue(string value) { this.value = value ?? ""; }
        public string StringValue { get { return value; } }
        public long LongValue { get { long.TryParse(value, out long v); return v; } }
    }

    public static class FirebaseRemoteConfig
    {
        /// <summary>The file whose values the "server" serves; no file means the fetch fails.</summary>
        public static string ServedFile;
        static Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> fetched, active = new Dictionary<string, string>();
        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> kv in values) defaults[kv.Key] = Convert.ToString(kv.Value);
        }

        public static ConfigValue GetValue(string key)
        {
            if (active.TryGetValue(key, out string v) || defaults.TryGetValue(key, out v)) return new ConfigValue(v);
            return new ConfigValue("");
        }

        /// <summary>
        /// cacheExpiration is ignored here: each call rereads ServedFile and returns a task that is
        /// already finished, whereas Firebase may answer from values cached within that time and
        /// completes later.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            try
            {
                JsonData data = JsonMapper.ToObject(File.ReadAllText(ServedFile));
                fetched = new Dictionary<string, string>();
                foreach (string key in data.Keys)
                    fetched[key] = data[key].IsObject || data[key].IsArray ? data[key].ToJson() : data[key].ToString();
                Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success, FetchTime = DateTime.UtcNow };
                return Task.CompletedTask;
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException || e is JsonException)
            {
                // A failed fetch here always carries the Error reason and never Throttled, and
                // ThrottledEndTime is never set.
                Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error };
                return Task.FromException(e);
            }
        }

        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }
    }
}
