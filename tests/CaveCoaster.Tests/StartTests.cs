using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashScreenLoadsMenuAfterTwoSeconds()
    {
        new GameObject("Splash").AddComponent<SplashScreen>();
        EngineHost.Run(1.9f);
        Assert.NotEqual("Menu", Application.loadedLevelName);
        EngineHost.Run(0.2f);
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void ChangeScenesMenuSceneLoadsMenu()
    {
        new GameObject("Buttons").AddComponent<ChangeScenes>().MenuScene();
        EngineHost.Step();
        Assert.Equal("Menu", Application.loadedLevelName);
    }
}
