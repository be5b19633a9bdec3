/*
 * Builds a complete game scene for the tests from bare GameObjects and wires every inspector field
 * before anything runs. Build resets Controller's static flags, then creates the managers, HUD,
 * toast, lights, countdown, continue panel, rails, pools, end trigger, rock spawner, cart and
 * GameManager. Every parentless object stays inactive in roots until the final loop wakes them all
 * in creation order. The static fields hand the built pieces to the tests. They are valid only
 * after Build, and each Build replaces them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds what the game scene holds: scene objects are made inactive, given their inspector
/// fields, then woken together as a scene load would. The cart is a prefab (the respawn uses it
/// too) with one live copy; pools sit left of the left limit so they start free.
/// </summary>
public static class RunScene
{
    public static GameManager Game;
    public static GameObject CartPrefab;
    public static UILabel Gems, Meters, BigGems, CountLabel, ToastLabel, PriceLabel;
    public static ToastManager Toast;
    public static LightsManager Lights;
    public static Light Directional;
    public static CountDown Count;
    public static ContinueManager Continue;
    public static GameObject PauseMenu, End;
    public static RailsManager Rails;
    public static List<RailsGroup> RailGroups = new List<RailsGroup>();
    public static Transform LeftLimit, SectorPiece;
    public static Transform[] SpawnRows;
    public static GemManager GemPool;
    public static BigGemManager BagPool;
    public static LifeManager MinerPool;
    public static ObstacleManager Obstacles;
    public static RopesManager RopePool;
    public static RockManager Rocks;

    /// <summary>
    /// Cart and Car read Game.minerCart on every access instead of caching it, so they always point
    /// at the cart GameManager currently holds.
    /// </summary>
    public static GameObject Cart { get { return Game.minerCart; } }
    public static MinecarScript Car { get { return Game.minerCart.GetComponent<MinecarScript>(); } }

    /// <summary>
    /// Parentless objects from Go, plus the live cart copy, that Build activates together at the
    /// end.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>A new object; a root is made inactive until Build wakes the scene.</summary>
    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, string tag = null)
    {
        var g = new GameObject(name);
        // Only roots start inactive. Children keep their own active flag, so they wake along with
        // their root unless they were switched off themselves.
        if (parent == null) { g.SetActive(false); roots.Add(g); }
        else g.transform.parent = parent;
        // The parent is set before localPosition, so x and y are relative to the parent when one
        // is given.
        g.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) g.tag = tag;
        return g;
    }

    static T Add<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }

    static BoxCollider2D Box(GameObject g, bool trigger = true)
    {
        var c = g.AddComponent<BoxCollider2D>();
        c.isTrigger = trigger;
        return c;
    }

    static UILabel Label(string name, Transform parent = null) { return Add<UILabel>(Go(name, parent)); }

    static TweenAlpha Tween(GameObject g)
    {
        var t = g.AddComponent<TweenAlpha>();
        // Added disabled, so the tween does not start playing when the scene wakes.
        t.enabled = false;
        return t;
    }

    static GameObject Prefab(string name, string tag = null)
    {
        var p = EngineHost.Prefab(name);
        if (tag != null) p.tag = tag;
        return p;
    }

    /// <summary>Touches the cart with col (a GameObject or a component of it), as the physics would (OnTriggerEnter2D).</summary>
    public static void Touch(UnityEngine.Object col)
    {
        // col must be a GameObject or a Component, or the cast throws. If the object has no
        // Collider2D, null is sent as the collider.
        var g = col as GameObject ?? ((Component)col).gameObject;
        EngineHost.Send(Cart, "OnTriggerEnter2D", g.GetComponent<Collider2D>());
    }

    /// <summary>A pickup or hazard collider with tag at (x, y), woken at once.</summary>
    public static BoxCollider2D Item(string tag, float x = 0, float y = 0)
    {
        // Unlike Go, this object is not a root and is never made inactive, so it is live as soon
        // as it is created. x and y are world coordinates.
        var g = new GameObject(tag);
        g.tag = tag;
        g.transform.position = new Vector3(x, y, 0);
        return Box(g);
    }

    public static void Build(int rails = 3)
    {
        // Clears what an earlier Build left behind: the roots list, the rail groups, the four
        // Controller flags and the current speed.
        roots.Clear();
        RailGroups = new List<RailsGroup>();
        Controller.ROCKET_MODE = Controller.INDESTRUCTIBLE = Controller.MAGNETIC_ACTIVE = Controller.GOD_MODE = false;
        Controller.SPEED = Controller.INITIAL_SPEED;

        // Roots wake in list order, so these managers wake before the scene objects created after
        // them.
        Add<Controller>(Go("Controller"));
        Add<FlurryManager>(Go("FlurryManager"));
        Add<SoundManager>(Go("SoundManager"));
        RegisterPrefabs();

        var cam = Go("Main Camera", null, 0, 0, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 10;

        var hud = Go("HUD");
        Gems = Label("lblGems", hud.transform);
        Meters = Label("lblMeters", hud.transform);
        BigGems = Label("lblBigGems", hud.transform);

        var toast = Go("Toast");
        ToastLabel = Label("Text", toast.transform);
        Tween(toast);
        Toast = Add<ToastManager>(toast);

        var lights = Go("Lights");
        Directional = Add<Light>(Go("Directional", lights.transform));
        Lights = Add<LightsManager>(lights);
        Lights.directional = Directional;

        Add<FpsManager>(Go("FpsManager"));

        var count = Go("CountDown");
        CountLabel = Label("Label", count.transform);
        // The label is switched off on its own, so waking the CountDown root leaves it hidden.
        CountLabel.gameObject.SetActive(false);
        Count = Add<CountDown>(count);
        Count.label = CountLabel;

        var cont = Go("Continue");
        PriceLabel = Label("lblPrice", cont.transform);
        var background = Tween(Go("Background", cont.transform));
        var tweener = Tween(cont);
        Continue = Add<ContinueManager>(cont);
        Continue.lblPrice = PriceLabel;
        Continue.backgroundImage = background;
        Continue.tweener = tweener;

        PauseMenu = Go("PauseMenu", null);
        // Taken out of roots, so the pause menu stays inactive after the wake.
        roots.Remove(PauseMenu);

        BuildRails(rails);
        BuildPools();

        // A trigger tagged "End" at y = -20.
        End = Go("End", null, 0, -20, "End");
        Box(End);
        Box(Go("RockSpawner", null, 25, 5)).gameObject.AddComponent<Spawner>();

        // The prefab is inactive while it is copied, so the copy also starts inactive and wakes
        // only with the other roots. The prefab is then switched back on for later use.
        CartPrefab = BuildCart();
        CartPrefab.SetActive(false);
        var cart = (GameObject)UnityEngine.Object.Instantiate(CartPrefab, new Vector3(-8, 0, 0), Quaternion.identity);
        CartPrefab.SetActive(true);
        roots.Add(cart);
        // Passing true includes inactive children, so the cart's CarLight is found and switched
        // off before the wake.
        Lights.carLight = cart.GetComponentsInChildren<Light>(true);
        foreach (var l in Lights.carLight) l.gameObject.SetActive(false);

        var gm = Go("GameManager");
        Game = Add<GameManager>(gm);
        Game.lblGems = Gems;
        Game.lblMeters = Meters;
        Game.lblBigGems = BigGems;
        Game.lightManager = Lights;
        Game.minerCart = cart;
        // mineCart gets the prefab and minerCart gets the live copy.
        Game.mineCart = CartPrefab;
        Game.pauseMenu = PauseMenu;
        Game.continueManager = Continue;
        Game.spawnPosition = Go("SpawnPosition", gm.transform, -8, 2);
        Game.gameBGM = new AudioClip();
        Game.bigGemReward = new AudioClip();
        Game.missionsBehaviour = new MissionBehaviour[0];

        // Every field is set by now, so each component wakes with its references in place. The
        // loop iterates a copy of the list.
        foreach (var r in roots.ToArray()) r.SetActive(true);
    }

    static void RegisterPrefabs()
    {
        // Registers Miner1Falling through Miner3Falling under "Prefabs/".
        for (int i = 1; i <= 3; i++)
            EngineHost.Register("Prefabs/Miner" + i + "Falling", Prefab("Miner" + i + "Falling"));
        var shield = Prefab("Barreira", "ShieldEffect");
        shield.AddComponent<FollowTarget>();
        EngineHost.Register("Prefabs/Barreira", shield);
        var magnet = Prefab("MagneticEffect");
        magnet.AddComponent<FollowTarget>();
        // Mask 1 selects layer 0 only.
        magnet.AddComponent<PassiveMagnet>().layerMask = 1;
        EngineHost.Register("Prefabs/MagneticEffect", magnet);
        foreach (var name in new[] { "ParticlesRail", "Explosao", "FumacaGP", "CarrinhoVago", "Turbo" })
            EngineHost.Register("Prefabs/" + name, Prefab(name));
    }

    /// <summary>
    /// RailsManager sits at x = 30 and LeftLimit at x = -30. Its four spawn rows have local y
    /// values -3, 0, 3 and 6.
    /// </summary>
    static void BuildRails(int count)
    {
        var rm = Go("RailsManager", null, 30, 0);
        LeftLimit = Go("LeftLimit", null, -30, 0).transform;
        SpawnRows = new Transform[4];
        for (int i = 0; i < 4; i++)
            SpawnRows[i] = Go("Spawn" + i, rm.transform, 0, -3 + 3 * i).transform;
        var sector = Go("SectorChange", null, 60, 0);
        // The sector piece at x = 60 has one Segment-tagged trigger child.
        Box(Go("Seg1", sector.transform, 0, 0, "Segment"));
        SectorPiece = sector.transform;
        for (int i = 0; i < count; i++)
        {
            // With count = 3, the groups sit at x = -10, 0 and 10, all at y = -3.
            var g = Go("Rails" + i, null, -10 + 10 * i, -3);
            for (int s = 0; s < 2; s++)
            {
                // Two segments at local x -2.5 and 2.5, each holding two slots at local x -1 and
                // 1, give four ItemPlaceHolders per group.
                var seg = Go("Seg" + (s + 1), g.transform, -2.5f + 5 * s, 0, "Segment");
                Box(seg);
                for (int p = 0; p < 2; p++)
                    Add<ItemPlaceHolder>(Go("Slot" + p, seg.transform, -1 + 2 * p, 0.5f));
            }
            Box(g);
            Add<ItemSpawner>(g);
            Add<Shake>(g);
            Add<Moveable>(g);
            RailGroups.Add(Add<RailsGroup>(g));
        }
        // Added after all groups exist. Its fields are set while it is still inactive.
        Rails = Add<RailsManager>(rm);
        Rails.SectorChange = SectorPiece;
        Rails.spawnPositions = SpawnRows;
        Rails.leftLimit = LeftLimit;
    }

    /// <summary>
    /// Makes n children at local (-40, 0) under a root at the origin. That puts them left of
    /// LeftLimit at x = -30, where they count as free. The item callback runs before Moveable is
    /// added.
    /// </summary>
    static T Pool<T>(string name, int n, Action<GameObject> item) where T : MonoBehaviour
    {
        var g = Go(name);
        for (int i = 0; i < n; i++)
        {
            var it = Go(name + i, g.transform, -40, 0);
            item(it);
            Add<Moveable>(it);
        }
        var pool = Add<T>(g);
        // Set by reflection. T must have a public field named leftLimit, otherwise GetField
        // returns null and SetValue throws.
        typeof(T).GetField("leftLimit").SetValue(pool, LeftLimit);
        return pool;
    }

    static void BuildPools()
    {
        GemPool = Pool<GemManager>("Gems", 6, g =>
        {
            g.tag = "Diamond";
            Box(g);
            Add<GoToPlayer>(g);
            Add<Gem>(g);
        });
        BagPool = Pool<BigGemManager>("Bags", 2, g => { g.tag = "DiamondBag"; Box(g); });
        MinerPool = Pool<LifeManager>("Miners", 2, g =>
        {
            g.tag = "Carinha";
            Box(g);
            var miners = new GameObject[3];
            for (int i = 0; i < 3; i++) miners[i] = Go("Miner" + (i + 1), g.transform);
            // Each miner item gets three child objects, Miner1 to Miner3, handed to MinerOnRail.
            Add<MinerOnRail>(g)._miners = miners;
        });
        RopePool = Pool<RopesManager>("Ropes", 2, g =>
        {
            // Two trigger segments tagged "Corda": Seg1 four units above Seg8. Only Seg8 gets a
            // Rigidbody2D, with gravity off.
            var top = Go("Seg1", g.transform, 0, 4, "Corda");
            Box(top);
            var end = Go("Seg8", g.transform, 0, 0, "Corda");
            Box(end);
            Add<Rigidbody2D>(end).gravityScale = 0;
            Add<RopeScript>(g);
        });
        Obstacles = Add<ObstacleManager>(Go("Obstacles"));
        Obstacles.leftLimit = LeftLimit;
        // Only the BarrilExplosivo prefab tags its Body child. The other three leave it
        // "Untagged".
        Obstacles.toolsBarrels = Obstacle("BarrilFerramentas", "Untagged");
        Obstacles.wreckedCart = Obstacle("CarrinhoDestruido", "Untagged");
        Obstacles.railBarrier = Obstacle("Barreira", "Untagged");
        Obstacles.explosivelBarrels = Obstacle("BarrilExplosivo", "BarrilExplosivo");

        var rocks = Go("Rocks");
        Rocks = Add<RockManager>(rocks);
        Rocks.leftLimit = LeftLimit;
        Rocks.small = Rock("Small", rocks.transform);
        Rocks.medium = Rock("Medium", rocks.transform);
        Rocks.larger = Rock("Large", rocks.transform);
    }

    /// <summary>An obstacle prefab: the tagged root, a first child (tagged for a keg) holding the sprite.</summary>
    public static GameObject Obstacle(string name, string childTag)
    {
        var p = Prefab(name, "Obstaculo");
        Box(p);
        Add<Moveable>(p);
        var body = new GameObject("Body") { tag = childTag };
        body.transform.parent = p.transform;
        new GameObject(name + "Sprite").transform.parent = body.transform;
        return p;
    }

    static RockScript Rock(string name, Transform parent)
    {
        var g = Go(name, parent, -40, 0, "Rock");
        Add<Rigidbody2D>(g);
        // Rocks use solid colliders with rigidbodies, so tests reach them through
        // OnCollisionEnter2D, not trigger messages.
        Box(g, false);
        // Switched off on its own, so waking Rocks leaves each rock inactive.
        g.SetActive(false);
        return Add<RockScript>(g);
    }

    /// <summary>
    /// Like Go, but the object is never a root and is never made inactive.
    /// </summary>
    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    static void CartModels(GameObject parent)
    {
        foreach (var m in new[] { "Mina", "Kron", "Nave", "Moto" })
            Add<SpriteRenderer>(Child(parent, m));
    }

    static GameObject BuildCart()
    {
        var p = Prefab("Minecart", "Player");
        var rodas = Child(p, "Rodas");
        foreach (var side in new[] { "Front", "Back" })
        {
            // Wheels sit at x = ±1.4, y = -0.6. Each has a Rigidbody2D, a SliderJoint2D,
            // FixXLocalPos and the four models under PivoRoda.
            var w = Child(rodas, side, side == "Front" ? 1.4f : -1.4f, -0.6f);
            Add<Rigidbody2D>(w);
            Add<SliderJoint2D>(w);
            Add<FixXLocalPos>(w);
            CartModels(Child(w, "PivoRoda"));
        }
        // Empty markers at the same positions as the wheels.
        Child(rodas, "RodaBack", -1.4f, -0.6f);
        Child(rodas, "RodaFront", 1.4f, -0.6f);
        var pivo = Child(p, "PivoCarrinho");
        CartModels(Child(pivo, "Cart"));
        for (int i = 1; i <= 3; i++) Add<SpriteRenderer>(Child(pivo, "Guy" + i, 0, 0.8f));
        // The only Light on the cart. Build collects it as Lights.carLight.
        Add<Light>(Child(pivo, "CarLight", 1.5f, 0));
        // JumpCheck sits one unit below the cart and TopJumpCheck one unit above. Both are
        // triggers with their own scripts.
        var jump = Child(p, "JumpCheck", 0, -1);
        Box(jump);
        Add<JumpCheck>(jump);
        var top = Child(p, "TopJumpCheck", 0, 1);
        Box(top);
        Add<TopJumpCheck>(top);
        Child(p, "BoosterSpot", -2, 0);
        var particlePos = Child(p, "RailParticlePosition", 0, -1);
        Add<Rigidbody2D>(p);
        // The cart's own collider is solid and is handed to MinecarScript as cartCollider.
        var body = Box(p, false);
        var car = Add<MinecarScript>(p);
        car.cartCollider = body;
        car.railParticles = Prefab("RailParticles");
        car.railParticlePosition = particlePos;
        return p;
    }
}
