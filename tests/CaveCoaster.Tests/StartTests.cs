/*
 * Checks the game's startup and intro scenes: a save-then-restart round trip of player data
 * through VelvetraStart and Controller, the timed splash and logo fade that load Menu, the company
 * movie intro loading its next scene once, and a direct menu button. EngineHost.Reset between the
 * two StartGame calls drops in-memory state, so the second start must reload everything from
 * storage.
 */
using UnityEngine;
using Velvetra.Device.Engine;
using Velvetra.Device.Engine.Unity;
using Velvetra.Game.CaveCoasterScore;
using Xunit;

public class StartTests : GameTest
{
    static void StartGame()
    {
        var start = new GameObject("Controller");
        start.AddComponent<VelvetraStart>();
        start.AddComponent<Controller>();
    }

    [Fact]
    public void StartUpBringsBackWhatThePreviousRunSaved()
    {
        StartGame();
        Assert.NotNull(ManagerHelper.VelvetraScore);
        // A fresh start fills the mission list and picks NUM_MISSIONS_IN_PROGRESS current
        // missions.
        Assert.Equal(MissionsManager.Instance.Missions.Count, Controller.Instance.MissionsQtt);
        Assert.Equal(Controller.Instance.NUM_MISSIONS_IN_PROGRESS, MissionsManager.Instance.CurrentMissions.Count);
        // Each kind of data goes through its own Controller save call before the reset.
        Player.LoadedData.BigGems = 7;
        Player.LoadedData.Distance = 321f;
        Player.LoadedData.UnlockedCarts.Add(Controller.Carts.bike);
        Controller.Instance.SaveUserData(Player.LoadedData);
        Controller.Instance.SaveJewelStatus(JewelsTypes.Ring, 40);
        Player.CurrentJewel = JewelsTypes.Brooch;
        Controller.Instance.SaveCurrentJewel();
        Mission mission = MissionsManager.Instance.CurrentMissions[1];
        mission.Data = 2;
        Controller.Instance.SaveMission(mission);

        EngineHost.Reset();
        StartGame();

        Assert.Equal(7, Player.LoadedData.BigGems);
        Assert.Equal(321f, Player.LoadedData.Distance);
        Assert.Contains(Controller.Carts.bike, Player.LoadedData.UnlockedCarts);
        Assert.Equal(40, Player.JewelsStatus[JewelsTypes.Ring]);
        Assert.Equal(JewelsTypes.Brooch, Player.CurrentJewel);
        Assert.Equal(2, MissionsManager.Instance.Missions[mission.ID].Data);
        Assert.Contains(MissionsManager.Instance.CurrentMissions, m => m.ID == mission.ID);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SplashScreenLoadsMenuAfterTwoSeconds()
    {
        new GameObject("Splash").AddComponent<SplashScreen>();
        // The checks at 1.9 s and 2.1 s bracket the two-second delay.
        EngineHost.Run(1.9f);
        Assert.NotEqual("Menu", Application.loadedLevelName);
        EngineHost.Run(0.2f);
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void IntroFadesTheLogoInAndOutThenLoadsMenu()
    {
        var logo = new GameObject("Logo");
        var sprite = logo.AddComponent<UI2DSprite>();
        var tween = logo.AddComponent<TweenAlpha>();
        tween.from = 0f;
        tween.to = 1f;
        tween.duration = 1f;
        new GameObject("Intro").AddComponent<IntroSceneController>().m_VelvetraTween = tween;

        // The tween runs from 0 to 1 over one second, so by 1.5 s the logo is fully shown; by 2.5
        // s it is partly faded out, and by 3.1 s it is at 0 and Menu is loaded.
        EngineHost.Run(1.5f);
        Assert.Equal(1f, sprite.alpha);
        EngineHost.Run(1f);
        Assert.InRange(sprite.alpha, 0.01f, 0.99f);
        Assert.NotEqual("Menu", Application.loadedLevelName);
        EngineHost.Run(0.6f);
        Assert.Equal(0f, sprite.alpha);
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void CompanyIntroPlaysTheMovieThenLoadsTheNextSceneOnce()
    {
        Handheld.MoviesPlayed.Clear();
        int loads = 0;
        // The loader hook only counts loads; the level name is still expected to become "Splash",
        // and three seconds must give exactly one movie and one load.
        EngineHost.SceneLoader = name => loads++;
        var intro = new GameObject("Intro").AddComponent<VelvetraIntroScene>();
        intro.Splash = new Texture();
        intro.NextSceneName = "Splash";
        EngineHost.Run(3f);
        Assert.Single(Handheld.MoviesPlayed);
        Assert.Equal("Splash", Application.loadedLevelName);
        Assert.Equal(1, loads);
    }

    [Fact]
    public void ChangeScenesMenuSceneLoadsMenu()
    {
        new GameObject("Buttons").AddComponent<ChangeScenes>().MenuScene();
        EngineHost.Step();
        Assert.Equal("Menu", Application.loadedLevelName);
    }
}
