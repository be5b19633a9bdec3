// Stand-in for the Flurry analytics SDK (namespace Analytics: IAnalytics, Flurry, FlurryAndroid,
// UserGender): records what it is given.
using System.Collections.Generic;

namespace Analytics
{
    public enum UserGender { Male, Female }

    public interface IAnalytics
    {
        void StartSession(string iphoneKey, string androidKey);
        void LogUserID(string userId);
        void LogUserAge(int age);
        void LogUserGender(UserGender gender);
        void LogEvent(string eventName);
        void LogEvent(string eventName, Dictionary<string, string> parameters);
        void BeginLogEvent(string eventName);
    }

    public class Flurry : IAnalytics
    {
        public static readonly Flurry Instance = new Flurry();

        /// <summary>Every call, as "method argument..." (event parameters as key=value).</summary>
        public readonly List<string> Calls = new List<string>();

        public void StartSession(string iphoneKey, string androidKey) { Calls.Add("StartSession " + iphoneKey + " " + androidKey); }
        public void LogUserID(string userId) { Calls.Add("LogUserID " + userId); }
        public void LogUserAge(int age) { Calls.Add("LogUserAge " + age); }
        public void LogUserGender(UserGender gender) { Calls.Add("LogUserGender " + gender); }
        public void LogEvent(string eventName) { Calls.Add("LogEvent " + eventName); }
        public void BeginLogEvent(string eventName) { Calls.Add("BeginLogEvent " + eventName); }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            string call = "LogEvent " + eventName;
            foreach (KeyValuePair<string, string> parameter in parameters)
                call += " " + parameter.Key + "=" + parameter.Value;
            Calls.Add(call);
        }
    }

    public static class FlurryAndroid
    {
        /// <summary>
        /// Empty in this stub; the real SDK switches Flurry's log output on or off.
        /// </summary>
        public static void SetLogEnabled(bool enabled) { }

        public static void Init(string apiKey) { Flurry.Instance.Calls.Add("Init " + apiKey); }
    }
}
