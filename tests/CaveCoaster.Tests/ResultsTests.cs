/*
 * Checks the GameOver results screen and the missions panel, each built by a SceneLoader callback
 * whenever GameOver is loaded. Results sets the stage data, seeds Random so the first draw from 0
 * to 99 lands on the wanted side of 30, loads GameOver and steps once. The first test follows
 * jewel filling, big gem payouts, leaderboards and navigation, and checks the calls recorded by
 * the ad, analytics and platform stubs. The second reads saved mission strings into
 * MissionsManager, shows them in rows sorted by x, and follows progress, gem payouts through
 * GemsToScore and what the next launch picks.
 */
using System.Linq;
using Analytics;
using DeltaDNA;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Velvetra.Game.CaveCoasterScore;
using Xunit;

public class ResultsTests : GameTest
{
    /// <summary>
    /// Both fields are replaced by BuildResults on every GameOver load, so asserts always read the
    /// latest screen.
    /// </summary>
    GameOverManager results;
    JewelManager jewel;

    static UILabel Label(string name, GameObject parent) { return Obj(name, parent).AddComponent<UILabel>(); }

    static void Roll(bool low)
    {
        int seed = 0;
        // Tries seeds 0, 1, 2 and so on until the first Random.Range(0, 100) is at most 30 exactly
        // when low is true; if seed 0 drew 45 with low true, it moves on to seed 1.
        for (Random.seed = seed; Random.Range(0, 100) <= 30 != low; Random.seed = ++seed) { }
        // Seeding again is needed because the check consumed the first draw; the code under test
        // then gets that same number first.
        Random.seed = seed;
    }

    static JewelScript JewelRow(GameObject panel, JewelsTypes type)
    {
        var row = Obj(type.ToString(), panel);
        var script = row.AddComponent<JewelScript>();
        script.jewel = type;
        script.sprite = Obj("Fill", row).AddComponent<UI2DSprite>();
        Label("Reward", row);
        return script;
    }

    void BuildResults()
    {
        // The screen is built inactive and activated only after every field and both jewel rows
        // are set, so GameOverManager and JewelManager start with them in place.
        var root = Obj("GameOver", null, false);
        results = root.AddComponent<GameOverManager>();
        results.lblDistance = Label("Distance", root);
        results.lblGems = Label("Gems", root);
        results.lblBigGems = Label("BigGems", root);
        results.achieves = Obj("Achieves", root);
        results.jewels = Obj("Jewels", root, false);
        results.nextButton = Obj("Next", root);
        results.quitButton = Obj("Quit", root);
        results.jewelsButtons = Obj("JewelsButtons", root, false);
        results.messageBoxGems = Obj("MessageBoxGems", root, false);
        Label("lblGems", Obj("Background", results.messageBoxGems));
        JewelRow(results.jewels, JewelsTypes.Ring);
        JewelRow(results.jewels, JewelsTypes.Brooch);
        jewel = Obj("JewelManager", root).AddComponent<JewelManager>();
        jewel.mask = Obj("Mask", root).AddComponent<UI2DSprite>();
        jewel.jewel = Obj("Jewel", root).AddComponent<UI2DSprite>();
        jewel.lblName = Label("Name", root);
        jewel.lblDesc = Label("Desc", root);
        // lblDesc starts as a format whose {1} and {2} placeholders are expected to be filled,
        // giving 200 of 200 for the Ring.
        jewel.lblDesc.text = "{1} of {2}";
        root.SetActive(true);
    }

    void Results(int stageGems, bool lowRoll)
    {
        // A Distance of 123.6 is expected to show rounded as 124.
        Player.Data = new StageData { Distance = 123.6f, StageGems = stageGems };
        Roll(lowRoll);
        Application.LoadLevel("GameOver");
        EngineHost.Step();
    }

    [Fact]
    public void ResultsFillTheJewelPayTheRewardAndLeadOn()
    {
        HeyzapAds.Calls.Clear();
        Flurry.Instance.Calls.Clear();
        SDK.Instance.Events.Clear();
        PlayerPrefs.SetInt("UserGems", 10);
        PlayerPrefs.SetInt("UserBigGems", 3);
        PlayerPrefs.SetInt("HighScore", 500);
        // The starting totals are 10 gems, 3 big gems, a high score of 500 and the Ring at 190.
        PlayerPrefs.SetInt("JewelStatusRing", 190);
        Obj("Controller").AddComponent<Controller>();
        Obj("HeyZap").AddComponent<HeyZapBehaviour>();
        Obj("Flurry").AddComponent<FlurryManager>();
        // Social.Active is read as the Local stub so the scores it records can be checked.
        var local = (Local)Social.Active;
        var play = PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(ok => { });
        EngineHost.SceneLoader = name => { if (name == "GameOver") BuildResults(); };

        // With 25 stage gems and a low roll, an interstitial is shown, 500 is posted to the board,
        // exactly two SDK events are sent in order, and the Ring status reaches 200.
        Results(25, true);
        Assert.Equal(new[] { "124", "10", "3" }, new[] { results.lblDistance.text, results.lblGems.text, results.lblBigGems.text });
        Assert.Contains("show default", HeyzapAds.Calls);
        Assert.Contains(new System.Collections.Generic.KeyValuePair<string, long>(Controller.GOOGLE_PLAY_BOARD_ID, 500), local.Scores);
        Assert.Equal(new[] { "playerDeath", "performanceCheck" }, SDK.Instance.Events.Select(e => e.Key));
        Assert.Equal(200, PlayerPrefs.GetInt("JewelStatusRing"));

        // NextClick switches to the jewel view; the full Ring row is filled to 1 and loses its
        // Reward label, and the Brooch row hides its fill and offers +10.
        results.NextClick();
        Assert.True(results.jewels.activeSelf && results.jewelsButtons.activeSelf && !results.achieves.activeSelf && !results.nextButton.activeSelf);
        var rows = results.jewels.GetComponentsInChildren<JewelScript>();
        Assert.Equal(1f, rows[0].sprite.fillAmount);
        Assert.Null(rows[0].GetComponentInChildren<UILabel>());
        Assert.False(rows[1].sprite.gameObject.activeSelf);
        Assert.Equal("+10", rows[1].GetComponentInChildren<UILabel>().text);
        // The reward popup shows 5 and UserBigGems rises from 3 to 8, the manager shows the Ring
        // at 200 of 200, and the stage gems are spent.
        Assert.True(StepUntil(() => results.messageBoxGems.activeSelf));
        Assert.Equal("5", results.messageBoxGems.transform.FindChild("Background/lblGems").GetComponent<UILabel>().text);
        Assert.Equal(8, PlayerPrefs.GetInt("UserBigGems"));
        Assert.Equal("8", results.lblBigGems.text);
        Assert.Equal(0f, jewel.mask.fillAmount);
        Assert.Equal("Ring", jewel.lblName.text);
        Assert.Equal("200 of 200", jewel.lblDesc.text);
        Assert.Equal(0, Player.Data.StageGems);
        // A second NextClick opens the leaderboard; MoveToStore saves JewelManagerIndex 1 and
        // loads Store.
        results.NextClick();
        Assert.Equal(new[] { Controller.GOOGLE_PLAY_BOARD_ID }, play.LeaderboardsShown);
        results.MoveToStore();
        Assert.Equal(1, PlayerPrefs.GetInt("JewelManagerIndex"));
        Assert.Equal("Store", Application.loadedLevelName);

        // Without the low roll, and once ads are removed even with it, no interstitial shows.
        HeyzapAds.Calls.Clear();
        Results(0, false);
        Controller.RemoveAds();
        PlayerPrefs.SetInt("JewelManagerIndex", (int)JewelsTypes.Kron);
        // Kron at 1490 with 25 stage gems is expected to finish the jewels: JewelsOver becomes 1,
        // big gems reach 58, and the popup and both buttons stay hidden.
        PlayerPrefs.SetInt("JewelStatusKron", 1490);
        Results(25, true);
        Assert.DoesNotContain("show default", HeyzapAds.Calls);
        results.NextClick();
        Assert.True(StepUntil(() => PlayerPrefs.GetInt("JewelsOver") == 1));
        Assert.Equal(58, Player.LoadedData.BigGems);
        Assert.False(results.messageBoxGems.activeSelf || results.nextButton.activeSelf || results.quitButton.activeSelf);
        results.MoveToStore();

        // With no stage gems the jewel buttons show while Next and Quit hide, and NextClick goes
        // to LeaderBoards.
        Results(0, true);
        Assert.False(results.nextButton.activeSelf || results.quitButton.activeSelf);
        Assert.True(results.jewelsButtons.activeSelf);
        results.NextClick();
        Assert.Equal("LeaderBoards", Application.loadedLevelName);
        Results(0, true);
        results.PlayAgainClick();
        Assert.Equal("Loading", Application.loadedLevelName);
        Results(0, true);
        results.BackToMenuClick();
        Assert.Equal("Menu", Application.loadedLevelName);
        // Distinct folds repeated calls from the several loads into one of each, kept in
        // first-call order.
        Assert.Equal(new[] { "BeginLogEvent Run_Results", "LogEvent Run_Results_Leaderboards", "LogEvent Run_Results_Play_Again", "LogEvent Quests_Quit_Menu" },
            Flurry.Instance.Calls.Where(c => c.Contains("Run_Results") || c.Contains("Quests")).Distinct());
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>
    /// Shared sprite instances let Assert.Same tell which status sprite a row shows.
    /// </summary>
    static readonly Sprite Done = new Sprite(), Open = new Sprite(), Fresh = new Sprite();

    static GameObject MissionRow()
    {
        var row = EngineHost.Prefab("MissionRow");
        var m = row.AddComponent<MissionBehaviour>();
        m.lblDesc = Label("Desc", row);
        m.lblTitle = Label("Title", row);
        m.lblCost = Label("Cost", row);
        m.StatusImage = Obj("Status", row).AddComponent<UI2DSprite>();
        m.CompletedSprite = Done;
        m.UncompletedSprite = Open;
        m.NewSprite = Fresh;
        m.tweener = row.AddComponent<TweenAlpha>();
        Obj("Light", row).AddComponent<Light>();
        Obj("GemGroup", row);
        return row;
    }

    GemsToScore gemsToScore;

    void BuildMissionResults()
    {
        var root = Obj("UI Root");
        root.AddComponent<UIRoot>();
        // GemsToScore is given the same MoveAndDestroy prefab twice; the tests count live
        // MoveAndDestroy objects to know when a payout is still in flight.
        var gem = EngineHost.Prefab("Gem").AddComponent<MoveAndDestroy>();
        var counter = Obj("GemCounter", root);
        counter.transform.position = new Vector3(1, 1, 0);
        var panel = Obj("Panel", root);
        gemsToScore = panel.AddComponent<GemsToScore>();
        gemsToScore.gems = new[] { gem, gem };
        gemsToScore.gemsSprite = counter;
        gemsToScore.parentPanel = panel.transform;
        var show = panel.AddComponent<ShowCurrentMissions>();
        show.CurrentMissionPrefab = MissionRow();
        show.MissionGrid = Obj("Grid", panel).AddComponent<UIGrid>();
    }

    static MissionBehaviour[] Rows()
    {
        // Sorting by local x makes the index follow the grid's layout rather than the order the
        // objects were found in.
        return Object.FindObjectsOfType<MissionBehaviour>().OrderBy(r => r.transform.localPosition.x).ToArray();
    }

    [Fact]
    public void MissionsLoadShowPayOutAndSave()
    {
        SDK.Instance.Events.Clear();
        PlayerPrefs.SetString("FirstTime", "OK");
        // These strings give mission 1 level 2 with data 40 and mission 4 level 1 with data 2,
        // which the asserts read back.
        PlayerPrefs.SetString("Mission:1", "2:40:True");
        PlayerPrefs.SetString("Mission:4", "1:2:True");
        Obj("Controller").AddComponent<Controller>();
        EngineHost.SceneLoader = name => { if (name == "GameOver") BuildMissionResults(); };
        var missions = MissionsManager.Instance.Missions;
        Assert.True(missions[1].Level == 2 && missions[1].Data == 40 && missions[1].CompletedByLevel[1]);
        Assert.Equal(new[] { 1, 4, 0 }, MissionsManager.Instance.CurrentMissions.Select(m => m.ID));

        var list = Obj("Missions").AddComponent<ShowMissions>();
        list.MissionPrefab = MissionRow();
        list.MissionGrid = Obj("Grid", list.gameObject).AddComponent<UIGrid>();
        EngineHost.Step();
        var rows = Rows();
        // The list shows all seven missions; the second row is Gem Collector at 40/200 with cost
        // 100.
        Assert.Equal(7, rows.Length);
        Assert.Equal(new[] { "Gem Collector", "Collect gems: 40/200", "100" }, new[] { rows[1].lblTitle.text, rows[1].lblDesc.text, rows[1].lblCost.text });
        Assert.Equal("End a run between 200-300 meters", rows[6].lblDesc.text);

        // 30 stage gems raise mission 1 from 40 to 70; mission 4 is saved back to 1:0:True with a
        // missionFailed event, and mission 0 is saved at level 2 and shows the Done sprite.
        Player.Data = new StageData { Sector = 3, StageGems = 30, GuysPicked = 1 };
        Application.LoadLevel("GameOver");
        EngineHost.Step();
        rows = Rows();
        Assert.Equal(new[] { 1, 4, 0 }, rows.Select(r => r.Mission.ID));
        Assert.Equal("Collect gems: 70/200", rows[0].lblDesc.text);
        Assert.Equal(new[] { "2:70:True", "1:0:True", "2:0:True" }, new[] { "Mission:1", "Mission:4", "Mission:0" }.Select(k => PlayerPrefs.GetString(k)));
        Assert.Same(Done, rows[2].StatusImage.sprite2D);
        Assert.Contains(SDK.Instance.Events, e => e.Key == "missionFailed" && (string)e.Value.Params["missionID"] == "4");
        // Gems fly before they are credited: Gems is 0 while they exist, and 50 once mission 2 has
        // replaced mission 0 in the third row and none remain.
        Assert.True(StepUntil(() => Object.FindObjectsOfType<MoveAndDestroy>().Length > 0));
        Assert.Equal(0, Player.LoadedData.Gems);
        Assert.True(StepUntil(() => rows[2].Mission.ID == 2 && Object.FindObjectsOfType<MoveAndDestroy>().Length == 0, 15f));
        Assert.Equal(50, Player.LoadedData.Gems);
        Assert.Equal(new[] { "Swinger", "Grab ropes in one run: 0/3" }, new[] { rows[2].lblTitle.text, rows[2].lblDesc.text });
        Assert.Same(Fresh, rows[2].StatusImage.sprite2D);
        Assert.Equal("1:0:True", PlayerPrefs.GetString("Mission:2"));
        bool sent = false;
        // The callback passed to SendGems must run once the two gems of this step have been sent.
        gemsToScore.SendGems(Vector3.zero, 2, () => sent = true, GemsToScore.Steps.one);
        Assert.True(StepUntil(() => sent));

        // Resume during the pause before the gems fly credits the reward at once and saves.
        Player.Data = new StageData { GuysPicked = 3 };
        Application.LoadLevel("GameOver");
        EngineHost.Run(1f);
        gemsToScore.Resume();
        // Resume credits 2 big gems and no gems at once, saves mission 4 as 2:0:False, and makes
        // mission 3 current at 1:0:True.
        Assert.Equal(new[] { 0, 2 }, new[] { PlayerPrefs.GetInt("UserGems"), PlayerPrefs.GetInt("UserBigGems") });
        Assert.Equal(new[] { "2:0:False", "1:0:True" }, new[] { "Mission:4", "Mission:3" }.Select(k => PlayerPrefs.GetString(k)));
        Assert.Equal(new[] { 1, 2, 3 }, MissionsManager.Instance.CurrentMissions.Select(m => m.ID).OrderBy(i => i));
        EngineHost.Run(3f);
        Assert.Empty(Object.FindObjectsOfType<MoveAndDestroy>());
        Assert.Equal(2, Player.LoadedData.BigGems);

        // The next launch resumes the same current missions.
        Obj("Controller").AddComponent<Controller>();
        Assert.Equal(new[] { 1, 2, 3 }, MissionsManager.Instance.CurrentMissions.Select(m => m.ID));

        // With none current and one mission open at level 1, a launch picks three different ones.
        for (int i = 0; i < 7; i++) PlayerPrefs.SetString("Mission:" + i, (i == 0 ? 1 : 2) + ":0:False");
        Obj("Controller").AddComponent<Controller>();
        Assert.Equal(new[] { 0, 1, 2 }, MissionsManager.Instance.CurrentMissions.Select(m => m.ID));
        Assert.Empty(EngineHost.Errors);
    }
}
