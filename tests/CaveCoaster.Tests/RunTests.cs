/*
 * Drives RunScene's scene through EngineHost's simulated frames and checks results in Game.Data,
 * HUD labels, Controller statics and PlayerPrefs. Each test builds a fresh scene and mostly starts
 * through Run, which waits out the countdown. Helpers fake input and contacts: Tap clicks, Jumped
 * measures the jump impulse, Land makes JumpCheck touch a rail segment, and Touch from RunScene
 * sends trigger contacts to the cart. Drain, Taken and Spawned count what the pools and obstacle
 * prefabs have put into play.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static RunScene;

public class RunTests : GameTest
{
    static void Run()
    {
        // One step lets the woken scene run a frame before StartGame. The 2.05 s run covers the
        // countdown, which J2 shows ends between 1.9 s and 2.05 s.
        Build();
        EngineHost.Step();
        Game.StartGame();
        EngineHost.Run(2.05f);
    }

    static void Tap(float x, float y)
    {
        EngineHost.MousePosition(new Vector3(x, y, 0));
        EngineHost.MouseDown();
        EngineHost.Step();
        // The release is not stepped, so the next step sees it.
        EngineHost.MouseUp();
    }

    static float Jumped(float x = 480, float y = 300)
    {
        // Velocity is zeroed first, so the returned y comes only from the tap: 0 means no jump.
        Cart.rigidbody2D.velocity = Vector2.zero;
        Tap(x, y);
        return Cart.rigidbody2D.velocity.y;
    }

    static void Land()
    {
        // Sends the first segment of the first rail group to the cart's JumpCheck as the touched
        // collider.
        EngineHost.Send(Cart.transform.Find("JumpCheck").gameObject, "OnTriggerEnter2D", RailGroups[0].transform.GetChild(0).collider2D);
    }

    /// <summary>
    /// Counts non-null results until take returns null. For example, with four of six gems in use
    /// it returns 2.
    /// </summary>
    static int Drain(System.Func<Object> take)
    {
        int n = 0;
        while (take() != null) n++;
        return n;
    }

    [Fact]
    public void J2_CountdownThenDistanceSectorsSpeedAndHud()
    {
        Build();
        EngineHost.Step();
        Game.StartGame();
        EngineHost.Step();
        // One step after StartGame, the countdown has frozen time and shows "2", and distance
        // stops growing.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("2", CountLabel.text);
        float frozen = Game.Data.Distance;
        EngineHost.Run(1.9f);
        Assert.Equal(GameManager.GameState.start, Game.State);
        Assert.Equal(frozen, Game.Data.Distance);
        EngineHost.Run(0.15f);
        Assert.Equal(GameManager.GameState.run, Game.State);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CountLabel.gameObject.activeSelf);

        float d = Game.Data.Distance;
        EngineHost.Run(1f);
        // At starting speed, distance grows by about 10 per second.
        Assert.InRange(Game.Data.Distance - d, 9.8f, 10.2f);

        // Reaching sector 1 shows the localized "Sector 1" toast and lengthens SECTOR_LENGHT by
        // SECTOR_FACTOR.
        Assert.True(StepUntil(() => Game.Data.Sector == 1, 12f));
        EngineHost.Step();
        Assert.True(Toast.gameObject.activeSelf);
        Assert.Equal(Localization.Get("Sector") + " 1", ToastLabel.text);
        Assert.Equal(Controller.SECTOR_INITIAL_LENGHT + Controller.SECTOR_FACTOR, Controller.SECTOR_LENGHT);
        EngineHost.Run(3.2f);
        Assert.False(Toast.gameObject.activeSelf);
        // After darkness, a different toast appears, the directional light is at 0.5 or below, and
        // the car light is on.
        Assert.True(StepUntil(() => Lights.IsDark, 80f));
        EngineHost.Run(1.5f);
        Assert.NotEqual(Localization.Get("Sector") + " 1", ToastLabel.text);
        Assert.True(Toast.gameObject.activeSelf);
        Assert.InRange(Directional.intensity, 0f, 0.5f);
        Assert.True(Lights.carLight[0].gameObject.activeSelf);
        // Lit again before the dimming ends (time frozen, the fades run in real time): fully lit.
        Time.timeScale = 0;
        Lights.TurnOn();
        EngineHost.Run(12f);
        Assert.Equal(1f, Directional.intensity);
        Time.timeScale = 1;

        // Selecting a cart scales INITIAL_SPEED on the next step: 1.5 for the bike and 1.75 for
        // the space ship.
        Controller.SelectCart(Controller.Carts.bike);
        EngineHost.Step();
        Assert.Equal(Controller.INITIAL_SPEED * 1.5f, Controller.SPEED);
        Controller.SelectCart(Controller.Carts.spaceShip);
        EngineHost.Step();
        Assert.Equal(Controller.INITIAL_SPEED * 1.75f, Controller.SPEED);

        Game.Data.Gems = 7;
        Game.Data.BigGems = 3;
        d = Game.Data.Distance;
        EngineHost.Step();
        Assert.Equal("7", Gems.text);
        Assert.Equal("3", BigGems.text);
        // The meters label shows distance rounded to a whole number.
        Assert.Equal(System.Math.Round(d, 0).ToString(), Meters.text);
        NoErrors();
    }

    [Fact]
    public void J3_TapJumpsDoubleJumpRearmsAndRopes()
    {
        Run();
        // Landing first arms the jump. Two taps then give 1500 each and a third gives nothing
        // until the cart lands again.
        Land();
        Assert.Equal(1500f, Jumped(), 1);
        Assert.Equal(1500f, Jumped(), 1);
        Assert.Equal(0f, Jumped());
        Land();
        Game.Data.Life = 3;
        // With Life set to 3, the impulse is 1200 instead of 1500.
        Assert.Equal(1200f, Jumped(), 1);
        Land();
        // A tap at y = 20 does not jump, and it does not use up the jump either: the next tap
        // still gives 1200.
        Assert.Equal(0f, Jumped(480, 20));
        Assert.Equal(1200f, Jumped(), 1);

        Game.Data.Life = 1;
        var rope = RopePool.GetRopeToSpawn();
        rope.position = new Vector3(-8, 3, 0);
        var end = rope.Find("Seg8");
        // Grabbing Seg1 counts one rope. The cart then follows Seg8's x within 0.2 while the end
        // moves 0.5 per step.
        Touch(rope.Find("Seg1"));
        Assert.Equal(1, Game.Data.Ropes);
        for (int i = 1; i <= 3; i++)
        {
            end.localPosition = new Vector3(0.5f * i, 0, 0);
            EngineHost.Step();
            Assert.InRange(Cart.transform.position.x - end.position.x, -0.2f, 0.2f);
        }
        // Once the end reaches x = 1.2 and then 3, the cart stops moving right. Touching the same
        // rope again adds no rope.
        end.localPosition = new Vector3(1.2f, 0, 0);
        EngineHost.Step();
        float let = Cart.transform.position.x;
        end.localPosition = new Vector3(3f, 0, 0);
        EngineHost.Step();
        Assert.True(Cart.transform.position.x <= let);
        Touch(rope.Find("Seg1"));
        Assert.Equal(1, Game.Data.Ropes);
        var rope2 = RopePool.GetRopeToSpawn();
        rope2.position = new Vector3(8, 3, 0);
        // A second rope ahead at x = 8 is grabbed and carries the cart right.
        Touch(rope2.Find("Seg1"));
        let = Cart.transform.position.x;
        rope2.Find("Seg8").localPosition = new Vector3(0.5f, 0, 0);
        EngineHost.Step();
        Assert.True(Cart.transform.position.x > let);

        var seg = RailGroups[0].transform.GetChild(0).collider2D;
        // Touching a segment from below turns it into a trigger, and landing turns it solid again.
        EngineHost.Send(Cart.transform.Find("TopJumpCheck").gameObject, "OnTriggerEnter2D", seg);
        Assert.True(seg.isTrigger);
        Land();
        Assert.False(seg.isTrigger);
        NoErrors();
    }

    [Fact]
    public void J4_GemsBagsMinersStarMagnetRocket()
    {
        Run();
        Land();
        var gem = GemPool.GetGemToSpawn();
        // Two steps pass before the label, sound and hidden gem are checked.
        Touch(gem);
        EngineHost.Step();
        EngineHost.Step();
        Assert.Equal("1", Gems.text);
        Assert.Contains(AudioController.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "som_pega_diamates");
        Assert.False(gem.gameObject.activeSelf);
        // One gem short of GEMS_TO_BIG_GEMS, the next gem turns into a big gem: Gems goes back to
        // 0 and BigGems becomes 1.
        Game.Data.Gems = (int)Controller.GEMS_TO_BIG_GEMS - 1;
        Touch(GemPool.GetGemToSpawn());
        EngineHost.Step();
        Assert.Equal(0, Game.Data.Gems);
        Assert.Equal(1, Game.Data.BigGems);
        Touch(BagPool.GetBigGemToSpawn());
        Assert.Equal(2, Game.Data.BigGems);

        for (int life = 2; life <= 4; life++)
        {
            EngineHost.Step();
            // Only two miners exist, so the third touch falls back to a fresh "Carinha" item. Life
            // rises by one per touch, capped at MAX_LIFE.
            Touch(MinerPool.GetMiner() ?? (Object)Item("Carinha"));
            Assert.Equal(System.Math.Min(life, Controller.MAX_LIFE), Game.Data.Life);
        }
        Assert.Equal(3, Cart.GetComponentsInChildren<SpriteRenderer>().Count(r => r.name.StartsWith("Guy") && r.enabled));

        Touch(Item("Estrela"));
        EngineHost.Step();
        Assert.NotNull(GameObject.FindWithTag("ShieldEffect"));
        // While shielded, a barrel hit costs no life. The shield disappears between 4.8 s and 5.1
        // s, and the next barrel costs one life.
        Touch(Object.Instantiate(Obstacles.toolsBarrels));
        EngineHost.Run(4.8f);
        Assert.Equal(3, Game.Data.Life);
        Assert.NotNull(GameObject.FindWithTag("ShieldEffect"));
        EngineHost.Run(0.3f);
        Assert.Null(GameObject.FindWithTag("ShieldEffect"));
        Touch(Object.Instantiate(Obstacles.toolsBarrels));
        EngineHost.Run(0.5f);
        Assert.Equal(2, Game.Data.Life);

        // A gem ten units up is not pulled until the magnet starts. After that, a gem at x = -5 is
        // pulled and one at x = 20 is not.
        var old = GemPool.GetGemToSpawn();
        old.position = new Vector3(0, 10, 0);
        EngineHost.Step();
        Assert.False(old.GetComponent<GoToPlayer>().enabled);
        Touch(Item("Ima"));
        var near = GemPool.GetGemToSpawn();
        var far = GemPool.GetGemToSpawn();
        near.position = new Vector3(-5, 0, 0);
        far.position = new Vector3(20, 0, 0);
        EngineHost.Run(0.35f);
        Assert.Contains(old.GetComponents<GoToPlayer>(), g => g.enabled);
        Assert.True(near.GetComponent<GoToPlayer>().enabled);
        Assert.False(far.GetComponent<GoToPlayer>().enabled);

        // The rocket lifts the cart above y = 2 and makes it indestructible. Both end within 5.5
        // s, and RocketIt is removed.
        Touch(Item("Rocket"));
        EngineHost.Run(1f);
        Assert.True(Controller.INDESTRUCTIBLE);
        Assert.True(Cart.transform.position.y > 2);
        EngineHost.Run(4.5f);
        Assert.False(Controller.INDESTRUCTIBLE);
        Assert.Null(Cart.GetComponent<RocketIt>());
        NoErrors();
    }

    static void Die()
    {
        EngineHost.Step();
        Assert.Equal(0, Game.Data.Life);
        // After the fatal step, 2.2 s passes before the continue panel is checked.
        EngineHost.Run(2.2f);
    }

    [Fact]
    public void J5_HitsWreckContinueThenOfflineTooPoorSkipsTheOffer()
    {
        Run();
        Touch(Item("Start"));
        Game.Data.Life = 3;
        // A barrel hit costs one life and freezes time for between 0.2 s and 0.35 s.
        Touch(Object.Instantiate(Obstacles.toolsBarrels));
        EngineHost.Step();
        Assert.Equal(2, Game.Data.Life);
        Assert.Equal(0f, Time.timeScale);
        EngineHost.Run(0.2f);
        Assert.Equal(0f, Time.timeScale);
        EngineHost.Run(0.15f);
        Assert.Equal(1f, Time.timeScale);

        Game.Data.Sector = 1;
        EngineHost.Send(Object.FindObjectOfType<Spawner>().gameObject, "OnTriggerEnter2D");
        Assert.True(Rocks.small.gameObject.activeSelf);
        // A rock hit right after that freeze leaves Life at 2 but still deactivates the rock.
        // Three seconds later, the next rock hit costs one life.
        EngineHost.Send(Cart, "OnCollisionEnter2D", new Collision2D(Rocks.small.collider2D));
        Assert.Equal(2, Game.Data.Life);
        Assert.False(Rocks.small.gameObject.activeSelf);
        EngineHost.Run(3f);
        EngineHost.Send(Cart, "OnCollisionEnter2D", new Collision2D(Rocks.small.collider2D));
        Assert.Equal(1, Game.Data.Life);
        EngineHost.Run(3.5f);

        var old = Cart;
        Touch(Object.Instantiate(Obstacles.wreckedCart));
        EngineHost.Step();
        Die();
        Assert.True(Continue.gameObject.activeSelf);
        Assert.Equal("0", PriceLabel.text);
        var rail = Rails.GetFirstRail().position;
        // Continuing destroys the old cart and puts a new one one unit above the first rail. The
        // run then resumes with Life 1.
        Continue.Continue();
        EngineHost.Step();
        Assert.True(old == null);
        Assert.Equal(new Vector3(rail.x, rail.y + 1, 0), Cart.transform.position);
        EngineHost.Run(2.1f);
        Assert.Equal(GameManager.GameState.run, Game.State);
        Assert.Equal(1, Game.Data.Life);
        EngineHost.Run(3.1f);

        Game.Data.Life = 3;
        Game.Data.Ropes = 2;
        EngineHost.Reachability = NetworkReachability.NotReachable;
        // The explosive barrel kills even from Life 3. Run count, ropes, distance and high score
        // are saved before GameOver loads after DEATH_DELAY.
        Touch(Object.Instantiate(Obstacles.explosivelBarrels));
        EngineHost.Step();
        Die();
        Assert.Equal("0", PriceLabel.text);
        Assert.Equal(1, PlayerPrefs.GetInt("UserTimesRunned"));
        Assert.Equal(2, PlayerPrefs.GetInt("UserRopes"));
        Assert.Equal(Game.Data.Distance, PlayerPrefs.GetFloat("UserDistance"));
        Assert.Equal((int)Game.Data.Distance, Controller.GetHighScore());
        EngineHost.Run(Controller.DEATH_DELAY);
        Assert.Equal("GameOver", Application.loadedLevelName);
        NoErrors();
    }

    [Fact]
    public void J5_FallingDiesAndDecliningEndsTheRun()
    {
        Run();
        // The falling rail moves but keeps its collider at 0.5 s. By 1.1 s the collider is off.
        var falling = Item("Segment", 0, -3).gameObject.AddComponent<FallingRail>();
        EngineHost.Run(0.5f);
        Assert.True(falling.collider2D.enabled && falling.transform.position.y != -3);
        EngineHost.Run(0.6f);
        Assert.False(falling.collider2D.enabled);
        Touch(End);
        Die();
        // After the fall into End, the cart has no MinecarScript.
        Assert.Null(Cart.GetComponent<MinecarScript>());
        Assert.Equal("0", PriceLabel.text);
        Continue.GiveUp();
        // After GiveUp, GameOver loads only once DEATH_DELAY has passed, not 0.1 s earlier.
        EngineHost.Run(Controller.DEATH_DELAY - 0.1f);
        Assert.NotEqual("GameOver", Application.loadedLevelName);
        EngineHost.Run(0.2f);
        Assert.Equal("GameOver", Application.loadedLevelName);
        NoErrors();
    }

    [Fact]
    public void J6_RailsRecycleAndRefillSectorPiecePools()
    {
        Run();
        var rail = RailGroups[0];
        // At x = -31 the group is left of LeftLimit (-30), so the next step drops it from the
        // active rails.
        rail.transform.position = new Vector3(-31, -3, 0);
        EngineHost.Step();
        Assert.DoesNotContain(rail, Rails.activesRails);
        Touch(Item("Start"));
        EngineHost.Run(1.05f);
        Assert.Contains(rail, Rails.activesRails);
        // It comes back at x between 29 and 30, on one spawn row's y, with a gem two units above
        // each of its slots.
        Assert.InRange(rail.transform.position.x, 29f, 30f);
        Assert.Contains(rail.transform.position.y, SpawnRows.Select(r => r.position.y));
        var slots = rail.GetComponentsInChildren<ItemPlaceHolder>();
        var gems = Object.FindObjectsOfType<Gem>().Select(g => g.transform.position).ToList();
        foreach (var slot in slots)
            Assert.Contains(gems, g => Vector3.Distance(g, slot.transform.position + Vector3.up * 2) < 0.01f);

        // At SECTOR_LENGHT, the sector piece moves to the rails manager's x on the top row, its
        // segment turns solid, and rail spawning stops.
        Game.Data.Distance = Controller.SECTOR_LENGHT;
        EngineHost.Step();
        Assert.Equal(new Vector3(Rails.transform.position.x, SpawnRows[3].position.y, 0), SectorPiece.position);
        Assert.False(SectorPiece.GetChild(0).collider2D.isTrigger);
        Assert.False(Rails.RailsSpawnActive);

        // Only the gems placed on that rail's slots are in use. Every other pool is still full.
        Assert.Equal(6 - slots.Length, Drain(GemPool.GetGemToSpawn));
        Assert.Equal(2, Drain(BagPool.GetBigGemToSpawn));
        Assert.Equal(2, Drain(MinerPool.GetMiner));
        Assert.Equal(2, Drain(RopePool.GetRopeToSpawn));
        NoErrors();
    }

    static int Taken(MonoBehaviour pool)
    {
        int n = 0;
        for (int i = 0; i < pool.transform.childCount; i++)
            if (pool.transform.GetChild(i).position.x > LeftLimit.position.x) n++;
        return n;
    }

    /// <summary>
    /// Looks up the name Unity gives an instantiated copy.
    /// </summary>
    static bool Spawned(GameObject obstacle) { return GameObject.Find(obstacle.name + "(Clone)") != null; }

    [Fact]
    public void J6_EachSectorsTableAddsItsItems()
    {
        Run();
        Game.Data.Life = 1;
        var spawner = RailGroups[0].GetComponent<ItemSpawner>();
        var slots = spawner.GetComponentsInChildren<ItemPlaceHolder>();
        // A fixed seed keeps the 100 spawns per sector the same on every run.
        Random.seed = 7;
        // Spawned items stay in play, so sectors go in rising order: each check fails only if an
        // item was spawned before its sector allows it.
        foreach (int sector in new[] { 0, 1, 3 })
        {
            Game.Data.Sector = sector;
            for (int i = 0; i < 100; i++)
            {
                foreach (var slot in slots) slot.Used = false;
                spawner.Spawn();
            }
            Assert.True(Taken(GemPool) > 0 && Taken(BagPool) > 0 && Spawned(Obstacles.toolsBarrels));
            // Ropes, miners and wrecked carts appear only from sector 1 on, and explosive barrels
            // only above sector 2.
            Assert.Equal(sector > 0, Taken(RopePool) > 0 && Taken(MinerPool) > 0 && Spawned(Obstacles.wreckedCart));
            Assert.Equal(sector > 2, Spawned(Obstacles.explosivelBarrels));
        }
        NoErrors();
    }
}
