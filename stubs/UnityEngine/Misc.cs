// Part of the engine stand-in: stands in for Unity 4's Social API (UnityEngine.Social and
// UnityEngine.SocialPlatforms) and the Android bridge (AndroidJavaObject/Class, AndroidJNI).
// There is no device: Social.Active starts as a local platform whose player signs in at once and
// whose ReportScore is recorded; the Android classes record each call and return blank objects.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }

    /// <summary>The platform Social uses until another is made Active: the player is local.</summary>
    public class Local : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        }

        readonly LocalUser user = new LocalUser();
        /// <summary>Every score reported, as (board, score).</summary>
        public readonly List<KeyValuePair<string, long>> Scores = new List<KeyValuePair<string, long>>();
        public ILocalUser localUser { get { return user; } }
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores.Add(new KeyValuePair<string, long>(board, score));
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        internal static void Reset() { Active = new Local(); }
    }

    /// <summary>Records every call (AndroidJavaObject.Calls) and answers with blank values; no Java runs.</summary>
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>"new ClassName" for each object made, "ClassName.member" for each call and static read, in order.</summary>
        public static readonly List<string> Calls = new List<string>();
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (!(this is AndroidJavaClass)) Calls.Add("new " + className);
        }

        static T Blank<T>(string what)
        {
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(what);
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Calls.Add(className + "." + methodName); }
        public T Call<T>(string methodName, params object[] args) { Calls.Add(className + "." + methodName); return Blank<T>(methodName); }
        public T GetStatic<T>(string fieldName) { Calls.Add(className + "." + fieldName); return Blank<T>(fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { AndroidJavaObject.Calls.Add("AndroidJNI.AttachCurrentThread"); return 0; }
    }
}
