using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
        EngineHost.Reset();
    }

    /// <summary>Steps frames until the condition holds or the seconds run out.</summary>
    protected static bool StepUntil(Func<bool> condition, float seconds = 10f)
    {
        for (float t = 0; t < seconds && !condition(); t += 1 / 60f)
            EngineHost.Step();
        return condition();
    }
}
