/*
 * Runs whole-game scenarios for timed power-ups, pausing and the first-run tutorial on a scene
 * made by Build, using members such as Game, Cart, PauseMenu and CountLabel without qualification.
 * Specials, Pause and Tutorial wire a SpecialManager, a PauseControl with its exit modal, and a
 * TutorialControl onto that scene before the first step. Each test then starts the game and drives
 * it with single steps and timed runs. Durations are measured as differences of Time.time returned
 * by Until and compared through Near with the controller's CalculateTime and CalculateCoolDown.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Velvetra.Game.CaveCoasterScore;
using static RunScene;

public class PowerPauseTests : GameTest
{
    /// <summary>
    /// Passes when actual lies within 0.05 of expected on either side, enough slack for timings
    /// measured in whole steps.
    /// </summary>
    static void Near(float actual, float expected) { Assert.InRange(actual, expected - 0.05f, expected + 0.05f); }

    /// <summary>
    /// Fails the test if the condition does not hold within the given seconds, and returns
    /// Time.time at the step where it held, so callers subtract a start time to get a duration.
    /// </summary>
    static float Until(Func<bool> condition, float seconds = 30f)
    {
        Assert.True(StepUntil(condition, seconds));
        return Time.time;
    }

    /// <summary>
    /// Touches a fresh copy of the tools barrels obstacle, then runs 0.5 seconds so the hit has
    /// taken effect before Life or State is read.
    /// </summary>
    static void Hit() { Touch(UnityEngine.Object.Instantiate(Obstacles.toolsBarrels)); EngineHost.Run(0.5f); }

    /// <summary>
    /// The active flag is set before T is added, so a part that starts inactive gets its component
    /// without that component's start code running yet.
    /// </summary>
    static T Part<T>(string name, Transform parent, bool active = true) where T : Component
    {
        var g = Go(name, parent);
        g.SetActive(active);
        return g.AddComponent<T>();
    }

    static SpecialManager Specials()
    {
        // The Shield prefab needs a FollowTarget and is registered at Prefabs/Shield, the path it
        // is loaded from when the shield starts.
        var shield = EngineHost.Prefab("Shield");
        shield.AddComponent<FollowTarget>();
        EngineHost.Register("Prefabs/Shield", shield);
        var g = Go("Specials");
        var sm = g.AddComponent<SpecialManager>();
        UIButton Button(string n) { var b = Part<UI2DSprite>(n, g.transform); return b.gameObject.AddComponent<UIButton>(); }
        Brightness Bright(string n) { var l = Go(n + "Light", g.transform); l.AddComponent<Light>(); return l.AddComponent<Brightness>(); }
        sm.magneticTween = Button("Magnet"); sm.rocketTween = Button("Rocket"); sm.shieldTween = Button("Shield");
        sm.magneticMask = Part<UI2DSprite>("MagnetMask", g.transform, false);
        sm.rocketMask = Part<UI2DSprite>("RocketMask", g.transform, false);
        sm.shieldMask = Part<UI2DSprite>("ShieldMask", g.transform, false);
        sm.magneticBright = Bright("Magnet"); sm.rocketBright = Bright("Rocket"); sm.shieldBright = Bright("Shield");
        g.SetActive(true);
        return sm;
    }

    [Fact]
    public void J7_PowerUpsLastTheirTimeThenCoolDownAndReturn()
    {
        // SpecialShield 2 puts the shield at level 2, which is why shd uses CalculateTime(2) while
        // mag and roc use level 1.
        PlayerPrefs.SetInt("SpecialShield", 2);
        Build();
        var sm = Specials();
        EngineHost.Step();
        var c = Controller.Instance;
        float mag = c.CalculateTime(1), shd = c.CalculateTime(2), roc = c.CalculateTime(1);

        // Clicks before StartGame must add no power-up component and leave all three buttons
        // enabled.
        sm.OnMagneticClick(); sm.OnRocketClick(); sm.OnShieldClick();
        EngineHost.Step();
        Assert.Null(Cart.GetComponent<Magnetic>());
        Assert.Null(Cart.GetComponent<RocketIt>());
        Assert.Null(Cart.GetComponent<Shield>());
        Assert.True(sm.magneticTween.enabled && sm.rocketTween.enabled && sm.shieldTween.enabled);

        Game.StartGame();
        // After 2.05 seconds the game is running, so clicks now take effect and t0 marks their
        // start.
        EngineHost.Run(2.05f);
        float t0 = Time.time;
        sm.OnMagneticClick(); sm.OnShieldClick();
        EngineHost.Step();
        Assert.True(Controller.MAGNETIC_ACTIVE && Controller.INDESTRUCTIBLE);
        Assert.False(sm.magneticTween.enabled || sm.shieldTween.enabled);
        // A gem placed 10 units ahead must be pulled to within 7 units in 0.2 seconds while the
        // magnet is on.
        var gem = GemPool.GetGemToSpawn();
        gem.position = Cart.transform.position + new Vector3(10, 0, 0);
        EngineHost.Run(0.2f);
        Assert.InRange(Vector3.Distance(gem.position, Cart.transform.position), 0f, 7f);
        // Under the shield a hit keeps Life at 1 and the state at run.
        Hit();
        Assert.Equal(1, Game.Data.Life);
        Assert.Equal(GameManager.GameState.run, Game.State);

        // The magnet ends mag seconds after t0; one step later its component is gone and its
        // cooldown mask shows, and the shield ends at shd.
        Near(Until(() => !Controller.MAGNETIC_ACTIVE) - t0, mag);
        EngineHost.Step();
        Assert.Null(Cart.GetComponent<Magnetic>());
        Assert.True(sm.magneticMask.gameObject.activeSelf);
        Near(Until(() => !Controller.INDESTRUCTIBLE) - t0, shd);
        EngineHost.Step();
        Assert.Null(Cart.GetComponent<Shield>());
        // With the shield gone a hit costs a life, so 2 becomes 1.
        Game.Data.Life = 2;
        Hit();
        Assert.Equal(1, Game.Data.Life);

        EngineHost.Run(0.5f);
        float tr = Time.time;
        // Rocket mode switches the state to rocket and sets INDESTRUCTIBLE and ROCKET_MODE, and
        // the cart climbs to MaxY, where a hit costs nothing and the cart stays within 0.1 of it.
        sm.OnRocketClick();
        EngineHost.Step();
        Assert.Equal(GameManager.GameState.rocket, Game.State);
        Assert.True(Controller.INDESTRUCTIBLE && Controller.ROCKET_MODE);
        float maxY = Cart.GetComponent<RocketIt>().MaxY;
        Until(() => Cart.transform.position.y >= maxY, 5);
        Hit();
        Assert.Equal(1, Game.Data.Life);
        Assert.InRange(Cart.transform.position.y, maxY, maxY + 0.1f);
        // The rocket ends roc seconds after tr, removing RocketIt and restoring gravity scale 2
        // and the initial speed.
        Near(Until(() => Game.State == GameManager.GameState.run) - tr, roc);
        EngineHost.Step();
        Assert.Null(Cart.GetComponent<RocketIt>());
        Assert.False(Controller.INDESTRUCTIBLE || Controller.ROCKET_MODE);
        Assert.Equal(2f, Cart.rigidbody2D.gravityScale);
        Assert.Equal(Controller.INITIAL_SPEED, Controller.SPEED);

        float cd = c.CalculateCoolDown(1);
        // cd is the level-1 cooldown; running until t0 + mag + cd / 2 puts the magnet halfway
        // through it, where the mask fill should be near 0.5.
        EngineHost.Run(t0 + mag + cd / 2 - Time.time);
        Assert.InRange(sm.magneticMask.fillAmount, 0.45f, 0.55f);
        var buttons = new[] { sm.magneticTween, sm.shieldTween, sm.rocketTween };
        var back = new float[3];
        Assert.True(StepUntil(() =>
        {
            // Records the first step each button is enabled again: the magnet at mag + cd after
            // t0, the shield at shd plus its level-2 cooldown after t0, the rocket at roc + cd
            // after tr.
            for (int i = 0; i < 3; i++) if (back[i] == 0 && buttons[i].enabled) back[i] = Time.time;
            return back.All(b => b > 0);
        }, 20));
        Near(back[0] - t0, mag + cd);
        Near(back[1] - t0, shd + c.CalculateCoolDown(2));
        Near(back[2] - tr, roc + cd);
        EngineHost.Run(0.1f);
        // Once the rocket is back, its mask hides, its fill is reset to 1 and its light is
        // enabled.
        Assert.False(sm.rocketMask.gameObject.activeSelf);
        Assert.Equal(1f, sm.rocketMask.fillAmount);
        Assert.True(sm.rocketBright.GetComponent<Light>().enabled);
        NoErrors();
    }

    static PauseControl Pause(out ExitGameModal modal)
    {
        // The mission row prefab carries the labels and status image a MissionBehaviour fills;
        // ShowMissions under the pause menu builds one row per current mission from it.
        var row = EngineHost.Prefab("MissionRow");
        var mb = row.AddComponent<MissionBehaviour>();
        UILabel L(string n) { var l = new GameObject(n).AddComponent<UILabel>(); l.transform.parent = row.transform; return l; }
        mb.lblDesc = L("Desc"); mb.lblTitle = L("Title"); mb.lblCost = L("Cost");
        mb.StatusImage = row.AddComponent<UI2DSprite>();
        var list = Part<ShowMissions>("Missions", PauseMenu.transform);
        list.MissionPrefab = row;
        list.MissionGrid = list.gameObject.AddComponent<UIGrid>();
        list.showCurrentMissions = true;
        var pc = PauseMenu.AddComponent<PauseControl>();
        pc.sounds = Part<UILabel>("Sound", PauseMenu.transform);
        pc.quitPopUp = Go("QuitPopUp", PauseMenu.transform);
        var m = Go("ExitModal");
        modal = m.AddComponent<ExitGameModal>();
        modal.tweener = m.AddComponent<TweenAlpha>();
        modal.backgroundImage = Part<TweenAlpha>("Background", m.transform);
        m.SetActive(true);
        return pc;
    }

    static string Preview(MissionsTypes type)
    {
        // Single throws unless exactly one row shows a mission of this type, so the current
        // missions must have distinct types.
        var mb = UnityEngine.Object.FindObjectsOfType<MissionBehaviour>().Single(b => b.Mission.Type == type);
        return mb.lblDesc.text;
    }

    [Fact]
    public void J8_PauseFreezesShowsMenuResumesQuitsAndTogglesSound()
    {
        PlayerPrefs.SetString("FirstTime", "OK");
        // Missions 1, 4 and 5 are saved at level 1 with data 0, so the previews start from no
        // progress.
        foreach (int id in new[] { 1, 4, 5 }) PlayerPrefs.SetString("Mission:" + id, "1:0:True");
        Player.Data = new StageData { GuysPicked = 2 };
        Build();
        var sm = Specials();
        var pc = Pause(out var modal);
        EngineHost.Step();
        Game.StartGame();
        Game.PauseGame();
        // Pausing and losing focus during the start countdown are expected to be ignored: no pause
        // menu, no modal, and the state still reaches run.
        EngineHost.Focus(false);
        EngineHost.Step();
        Assert.False(PauseMenu.activeSelf);
        Assert.False(modal.gameObject.activeSelf);
        EngineHost.Run(2.05f);
        Assert.Equal(GameManager.GameState.run, Game.State);

        // Three diamonds collected before pausing appear as 3/100 in the mission preview; while
        // paused, time scale is 0 and Distance stays still over a second.
        for (int i = 0; i < 3; i++) Game.AddDiamont();
        Game.PauseGame();
        EngineHost.Step();
        Assert.True(PauseMenu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(GameManager.GameState.pause, Game.State);
        Assert.Equal("Collect gems: 3/100", Preview(MissionsTypes.Diamonds));
        Assert.Equal("Pick up miners in one run: 0/3", Preview(MissionsTypes.GuysPicked));
        Assert.Equal("SOUND:ON", pc.sounds.text);
        float d = Game.Data.Distance;
        EngineHost.Run(1f);
        Assert.Equal(d, Game.Data.Distance);

        var sources = AudioController.Instance.GetComponents<AudioSource>();
        // ToggleSound flips the label and the mute flag of every AudioSource on the
        // AudioController, and a second call restores both.
        pc.ToggleSound();
        Assert.Equal("SOUND:OFF", pc.sounds.text);
        Assert.All(sources, s => Assert.True(s.mute));
        pc.ToggleSound();
        Assert.Equal("SOUND:ON", pc.sounds.text);
        Assert.All(sources, s => Assert.False(s.mute));

        // BackToMenu only opens the modal; No closes it and leaves the game paused in the same
        // level.
        pc.BackToMenu();
        Assert.True(modal.gameObject.activeSelf);
        modal.No();
        EngineHost.Run(1f);
        Assert.NotEqual("Menu", Application.loadedLevelName);
        Assert.Equal(GameManager.GameState.pause, Game.State);

        // Resume hides the menu and shows the countdown while time is still frozen; after 2.05
        // seconds the time scale is 1 again and Distance grows.
        pc.Resume();
        EngineHost.Step();
        Assert.False(PauseMenu.activeSelf);
        Assert.True(CountLabel.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        EngineHost.Run(2.05f);
        Assert.Equal(GameManager.GameState.run, Game.State);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Game.Data.Distance > d);

        sm.OnMagneticClick(); sm.OnShieldClick();
        EngineHost.Step();
        Assert.True(Controller.MAGNETIC_ACTIVE && Controller.INDESTRUCTIBLE);
        for (int i = 0; i < 2; i++) Game.AddDiamont();
        // Losing focus while running pauses the game, and the preview adds the two new diamonds to
        // the earlier three.
        EngineHost.Focus(false);
        EngineHost.Step();
        Assert.True(PauseMenu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Collect gems: 5/100", Preview(MissionsTypes.Diamonds));

        // Yes loads Menu at once and clears the time freeze and both power-up flags.
        pc.BackToMenu();
        modal.Yes();
        EngineHost.Step();
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Controller.MAGNETIC_ACTIVE || Controller.INDESTRUCTIBLE);
        NoErrors();
    }

    static TutorialControl Tutorial()
    {
        var g = Go("Tutorial");
        var t = g.AddComponent<TutorialControl>();
        t.parts = new GameObject[3];
        // Only the first of the three parts starts active; each click is expected to hide the
        // current part and show the next.
        for (int i = 0; i < 3; i++) { t.parts[i] = Go("Part" + i, g.transform); t.parts[i].SetActive(i == 0); }
        t.m_tweener = g.AddComponent<TweenAlpha>();
        t.backgroundTweener = Part<TweenAlpha>("Background", g.transform);
        // InGameMissions gives mission toasts somewhere to show during the run that follows.
        new GameObject("Missions").AddComponent<InGameMissions>();
        g.SetActive(true);
        return t;
    }

    [Fact]
    public void J9_FirstRunTutorialThenLaterRunsStartAtOnceAndMissionsToastOnce()
    {
        // No FirstTime key is set, so this run shows the tutorial: time stays frozen, Distance
        // does not move, and FirstTime is saved as 1.
        Build();
        var t = Tutorial();
        EngineHost.Step();
        float d = Game.Data.Distance;
        EngineHost.Run(1f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(d, Game.Data.Distance);
        Assert.Equal(1, PlayerPrefs.GetInt("FirstTime"));
        for (int i = 1; i < 3; i++)
        {
            t.OnButtonClick();
            Assert.False(t.parts[i - 1].activeSelf);
            Assert.True(t.parts[i].activeSelf);
        }
        EngineHost.Run(1f);
        Assert.Equal(GameManager.GameState.start, Game.State);
        // A click on the last part destroys the tutorial within 2 seconds and shows the countdown,
        // which reaches run with time scale 1.
        t.OnButtonClick();
        Assert.True(StepUntil(() => t == null, 2));
        Assert.True(CountLabel.gameObject.activeSelf);
        Assert.True(StepUntil(() => Game.State == GameManager.GameState.run, 2.1f));
        Assert.Equal(1f, Time.timeScale);

        var ropes = MissionsManager.Instance.CurrentMissions.Single(m => m.Type == MissionsTypes.RopesGrabbed);
        // Grabbing one rope fewer than the target for the mission's current level shows no toast;
        // the grab that reaches it shows the completion toast with the mission title.
        for (int i = 0; i < ropes.Destination[ropes.Level] - 1; i++) Game.GrabRope();
        EngineHost.Step();
        Assert.False(Toast.gameObject.activeSelf);
        Game.GrabRope();
        EngineHost.Step();
        Assert.True(Toast.gameObject.activeSelf);
        Assert.Equal("Mission completed: " + ropes.Title, ToastLabel.text);
        Assert.True(StepUntil(() => !Toast.gameObject.activeSelf, 4));
        // Once the toast has hidden, a further grab must not show it again.
        Game.GrabRope();
        EngineHost.Run(1f);
        Assert.False(Toast.gameObject.activeSelf);
        NoErrors();

        PlayerPrefs.Save();
        // Saving and resetting the host acts as a second launch: with FirstTime set, the tutorial
        // is gone after one step and the countdown starts at once.
        EngineHost.Reset();
        Build();
        t = Tutorial();
        EngineHost.Step();
        Assert.True(t == null);
        Assert.True(CountLabel.gameObject.activeSelf);
        EngineHost.Run(2.05f);
        Assert.Equal(GameManager.GameState.run, Game.State);
        NoErrors();
    }
}
