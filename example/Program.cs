// The start: does the engine's part for the game's first scene. It creates the persistent start
// objects (the game's Controller and the online-services library's start) and the intro script,
// then steps frames until the "Menu" scene loads, and prints what happened.
using System;
using UnityEngine;
using Velvetra.Device.Engine;
using Velvetra.Device.Engine.Unity;
using Velvetra.Game.CaveCoasterScore;

static class Program
{
    static void Main()
    {
        EngineHost.SceneLoader = name => Console.WriteLine("scene loaded: " + name);

        var start = new GameObject("Controller");
        start.AddComponent<VelvetraStart>();
        start.AddComponent<Controller>();

        var intro = new GameObject("Intro");
        intro.AddComponent<VelvetraIntroScene>();
        intro.GetComponent<VelvetraIntroScene>().Splash = new Texture();
        intro.GetComponent<VelvetraIntroScene>().NextSceneName = "Menu";

        while (Application.loadedLevelName != "Menu" && Time.realtimeSinceStartup < 10f)
            EngineHost.Step();

        StageData profile = Player.LoadedData;
        Console.WriteLine("profile: gems {0}, big gems {1}, best distance {2}, runs {3}",
            profile.Gems, profile.BigGems, profile.Distance, profile.TimesRunned);
        Console.WriteLine("jewel: {0}, selected cart: {1}, high score: {2}",
            Player.CurrentJewel, Controller.SelectedCart(), Controller.GetHighScore());
        Console.WriteLine("start number {0} on this device; missions in progress: {1}",
            ManagerHelper.Configuration.GetValue("TOTALUSES").Value, MissionsManager.Instance.CurrentMissions.Count);
        foreach (Exception error in EngineHost.Errors)
            Console.WriteLine("script error: " + error.Message);
        PlayerPrefs.Save();
    }
}
