using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// GetIP asks a fixed outside address; the HTTP client's proxy (as HTTP_PROXY would) sends every
/// outside request of the test run to Address, a closed local port unless a test points it at its
/// own stand-in of that service. Loopback requests go straight.
/// </summary>
sealed class OutsideProxy : IWebProxy
{
    public static readonly Uri Closed = new Uri("http://127.0.0.1:9/");
    public static Uri Address = Closed;
    public ICredentials Credentials { get; set; }
    public Uri GetProxy(Uri destination) { return Address; }
    public bool IsBypassed(Uri host) { return host.IsLoopback; }

    [ModuleInitializer]
    internal static void Install() { HttpClient.DefaultProxy = new OutsideProxy(); }
}

/// <summary>
/// Shared setup: every test starts from an empty engine world with its own saved-data folder, and
/// the online-services stand-in runs once on a free 127.0.0.1 port that the Local state points at.
/// </summary>
public abstract class GameTest : IDisposable
{
    public static readonly Services.ServicesServer Server = StartServer();

    // An explicit static constructor makes the server start before the first test, not at the
    // first use of Server (the library reads VELVETRA_LOCAL_SERVICES once).
    static GameTest() { }

    static Services.ServicesServer StartServer()
    {
        var server = new Services.ServicesServer();
        server.Start();
        Environment.SetEnvironmentVariable("VELVETRA_LOCAL_SERVICES", server.BaseUrl);
        return server;
    }

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH",
            Path.Combine(Path.GetTempPath(), "CaveCoasterTests", Guid.NewGuid().ToString("N")));
        EngineHost.Reset();
    }

    public virtual void Dispose()
    {
        OutsideProxy.Address = OutsideProxy.Closed;
        EngineHost.Reset();
    }

    protected static void NoErrors() { Assert.Empty(EngineHost.Errors.Select(e => e.ToString())); }

    /// <summary>A new object under parent (a root when null), active or not.</summary>
    protected static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    /// <summary>A scene object whose inspector fields are set before its Awake, as a loaded scene's are.</summary>
    protected static T Make<T>(Action<T> set = null, float x = 0, float y = 0) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.position = new Vector3(x, y, 0);
        go.SetActive(false);
        var script = go.AddComponent<T>();
        if (set != null) set(script);
        go.SetActive(true);
        return script;
    }

    /// <summary>Steps frames until the condition holds or the seconds run out.</summary>
    protected static bool StepUntil(Func<bool> condition, float seconds = 10f)
    {
        for (float t = 0; t < seconds && !condition(); t += 1 / 60f)
            EngineHost.Step();
        return condition();
    }
}
