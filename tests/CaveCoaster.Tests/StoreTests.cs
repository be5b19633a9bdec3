/*
 * Builds the store scene's UI under one inactive root, activates it, and drives the cart, jewel,
 * upgrade, gem-purchase, panel-transition and redeem-code screens through EngineHost frames,
 * checking labels, panel states, saved PlayerPrefs and Player.LoadedData. Helpers wire each
 * manager to freshly made labels, sprites, tweens and prefabs, and each test sets these fields
 * before scene.SetActive(true), so the components wake with their references in place. Purchase
 * outcomes are steered through OpenIAB.PaidSkus, MpUtils.PaidAnswer and TapjoyPlugin.TapPoints,
 * and connectivity through EngineHost.Reachability and a loopback listener. Each test ends by
 * asserting that no engine errors were logged.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using mp;
using OnePF;
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;
using Xunit;

public class StoreTests : GameTest
{
    // The store scene's objects are built under an inactive root and wake together when it is
    // activated, as when the engine loads a scene.
    readonly GameObject scene;
    /// <summary>
    /// Counts calls to the back button's default delegate set in Transitions; the transitions test
    /// expects it to reach 1 on the first Escape and stay there while other handlers take later
    /// presses.
    /// </summary>
    int defaults;

    public StoreTests()
    {
        // The Controller sits outside the inactive root, so it is awake before the store
        // components.
        new GameObject("Controller").AddComponent<Controller>();
        scene = new GameObject("Store");
        scene.SetActive(false);
    }

    T Add<T>(string name, GameObject parent = null) where T : Component
    {
        // Obj gets the scene root when no parent is passed, so the added components stay asleep
        // until the root is activated.
        return Obj(name, parent ?? scene).AddComponent<T>();
    }

    UILabel Label(string name)
    {
        return Add<UILabel>(name);
    }

    static TweenAlpha Tween(GameObject go, bool playing = false)
    {
        var tween = go.AddComponent<TweenAlpha>();
        tween.from = 0f;
        tween.duration = 0.5f;
        tween.enabled = playing;
        return tween;
    }

    StoreTransitionsManager Transitions()
    {
        var back = Add<BackButtonManager>("BackButton");
        back.backButtonList = new List<EventDelegate>();
        back.backButtonPressed = new EventDelegate(() => defaults++);
        var st = Add<StoreTransitionsManager>("Transitions");
        st.menu = Obj("Menu", scene);
        st.store = Obj("BuyGems", scene);
        st.store.AddComponent<UIPanel>().alpha = 0f;
        Tween(st.store);
        Obj("btnGetMoreGems", st.store);
        st.popup = Obj("Popup", scene, false);
        st._PnlUpgrade = Obj("PnlUpgrade", scene);
        st.storeCart = Obj("PnlCart", scene, false);
        st.storeJewel = Obj("PnlJewel", scene, false);
        st._tweener = Tween(Obj("Intro", scene), true);
        st.carsStoreTweener = Tween(st.storeCart);
        st.jewelStoreTweener = Tween(st.storeJewel);
        return st;
    }

    static GameObject Prefab<T>(string name) where T : Component
    {
        var prefab = EngineHost.Prefab(name);
        prefab.AddComponent<UI2DSprite>();
        prefab.AddComponent<T>();
        return prefab;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.SetActive(false);
        return go;
    }

    static GameObject Cart(Controller.Carts id, float price)
    {
        // The prefab is named after the cart id and has inactive btnPlay and btnPrice children,
        // which the cart test finds by name to see which button the item shows.
        var prefab = Prefab<Item>(id.ToString());
        var item = prefab.GetComponent<Item>();
        item.ID = id;
        item.Price = price;
        item.pnlPlay = Child(prefab, "btnPlay");
        item.pnlBuy = Child(prefab, "btnPrice");
        return prefab;
    }

    static GameObject Jewel(JewelsTypes id)
    {
        var prefab = Prefab<JewelItem>(id.ToString());
        prefab.GetComponent<JewelItem>().ID = id;
        prefab.GetComponent<JewelItem>().Nome = id.ToString();
        return prefab;
    }

    // The grid lays the spawned items out a unit apart after the first frame; dragging it centres one.
    static void Centre(UIGrid grid, int index)
    {
        // Reposition lays the children out at once; with cellWidth 1, moving the grid to -index
        // brings that child to x 0, and the 0.1 s run lets the carousel react.
        grid.Reposition();
        grid.transform.localPosition = new Vector3(-index, 0f, 0f);
        EngineHost.Run(0.1f);
    }

    [Fact]
    public void CartStoreShowsTheCentredCartBuysItAndPlaysIt()
    {
        // 30 big gems are enough for kron at 25, leaving 5, but not for the spaceShip at 100.
        Player.LoadedData.BigGems = 30;
        var st = Transitions();
        var confirm = Add<Confirm>("Confirm");
        confirm.m_tweener = Tween(confirm.gameObject);
        var grid = Add<UIGrid>("Grid");
        grid.cellWidth = 1f;
        var carousel = Add<ControlCarousel>("Carousel");
        carousel.GridParent = grid.gameObject;
        carousel.ListOfObjs = new List<GameObject> { Cart(Controller.Carts.mine, 0), Cart(Controller.Carts.kron, 25), Cart(Controller.Carts.spaceShip, 100) };
        var shop = Add<StoreCartManager>("CartStore");
        shop.carousel = carousel;
        shop.gridScroll = grid.gameObject;
        shop.gems = Label("Gems");
        shop.bigGems = Label("BigGems");
        shop.description = Label("Description");
        shop.cartSkills = Add<UI2DSprite>("Skills");
        scene.SetActive(true);
        EngineHost.Step();
        Item At(int i) => grid.transform.GetChild(i).GetComponent<Item>();
        bool Shown(int i, string button) => grid.transform.GetChild(i).FindChild(button).gameObject.activeSelf;

        // mine costs 0, so when centred it shows its play button; centring kron hides mine's play
        // button and shows kron's price.
        Centre(grid, 0);
        Assert.Equal(Localization.Get("Mine"), shop.description.text);
        Assert.Equal("30", shop.bigGems.text);
        Assert.True(Shown(0, "btnPlay"));

        Centre(grid, 1);
        Assert.Equal(Localization.Get("Kron"), shop.description.text);
        Assert.False(Shown(0, "btnPlay"));
        Assert.True(Shown(1, "btnPrice"));
        At(1).Buy();
        // Buying kron saves 30 - 25 = 5 big gems and adds kron to the unlocked cart list, after
        // which its play button replaces the price.
        Assert.Equal(5, PlayerPrefs.GetInt("UserBigGems"));
        Assert.Equal("0,1", PlayerPrefs.GetString("UserUnlockedCarts"));
        Assert.True(Shown(1, "btnPlay") && !Shown(1, "btnPrice"));

        Centre(grid, 2);
        At(2).Buy();
        // The spaceShip at 100 is too dear, so a confirm dialog opens; ToStore must close it and
        // fade the gem store fully in without charging anything.
        Assert.True(confirm.gameObject.activeSelf);
        EngineHost.Run(0.6f);
        confirm.ToStore();
        EngineHost.Run(1.2f);
        Assert.False(confirm.gameObject.activeSelf);
        Assert.Equal(1f, st.store.GetComponent<UIPanel>().alpha);
        Assert.Equal(5, Player.LoadedData.BigGems);

        // Playing an owned cart selects it and loads the Loading scene.
        At(1).PlayGame();
        Assert.Equal(Controller.Carts.kron, Controller.SelectedCart());
        Assert.Equal("Loading", Application.loadedLevelName);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void JewelStoreShowsCountsTheCentredJewelAndEachMissingShare()
    {
        // The Ring gets a progress of 150 and the Brooch is left unset; the expected texts give
        // the gems each still needs, with fills of 0.25 for the Ring and 1 for the Brooch.
        Player.LoadedData.Gems = 20;
        Player.LoadedData.BigGems = 4;
        Player.JewelsStatus[JewelsTypes.Ring] = 150;
        var grid = Add<UIGrid>("Grid");
        grid.cellWidth = 1f;
        var carousel = Add<CarouselJewelControl>("Carousel");
        carousel.GridParent = grid.gameObject;
        carousel.ListOfObjs = new List<GameObject> { Jewel(JewelsTypes.Ring), Jewel(JewelsTypes.Brooch) };
        var shop = Add<StoreJewelManager>("JewelStore");
        shop.carousel = carousel;
        shop.gems = Label("Gems");
        shop.bigGems = Label("BigGems");
        shop.description = Label("Description");
        scene.SetActive(true);
        EngineHost.Step();

        Centre(grid, 0);
        Assert.Equal("20", shop.gems.text);
        Assert.Equal("4", shop.bigGems.text);
        Assert.Equal("Collect 200 gems to complete the Ring.", shop.description.text);
        Assert.Equal(0.25f, grid.transform.GetChild(0).GetComponent<UI2DSprite>().fillAmount);
        Assert.Equal(1f, grid.transform.GetChild(1).GetComponent<UI2DSprite>().fillAmount);
        Centre(grid, 1);
        Assert.Equal("Collect 400 gems to complete the Brooch.", shop.description.text);
        Assert.Empty(EngineHost.Errors);
    }

    UpgradeTab Tab(SpecialsType type)
    {
        // The StarGems button starts with its collider disabled, so the later true check shows the
        // tab enabled it; MaxedOut starts hidden.
        var tab = Add<UpgradeTab>(type + "Tab");
        tab.Type = type;
        tab.Level = Label("Level");
        tab.UpgradeLabel = Label("Upgrade");
        tab.StarGemLabel = Label("Price");
        var button = Add<UIWidget>("StarGems", tab.gameObject);
        button.gameObject.AddComponent<BoxCollider>().enabled = false;
        tab.StarGemSprite = Add<UI2DSprite>("StarGem", button.gameObject);
        tab.UpgradeMaxedOut = Add<UILabel>("MaxedOut");
        tab.UpgradeMaxedOut.gameObject.SetActive(false);
        return tab;
    }

    [Fact]
    public void UpgradeTabPricesBuysALevelOpensTheStoreWhenTooPoorAndMaxesOut()
    {
        // 9 big gems and a Rocket already at MAX_UPGRADE_LEVEL cover three outcomes: an upgrade
        // the player can afford, one that costs too much, and a maxed-out tab.
        Player.LoadedData.BigGems = 9;
        Controller.Specials[SpecialsType.Rocket].CurrentLevel = Controller.MAX_UPGRADE_LEVEL;
        var st = Transitions();
        var magnet = Tab(SpecialsType.Magnetic);
        var rocket = Tab(SpecialsType.Rocket);
        var box = Add<UpgradeMessageBox>("UpgradeBox");
        box.lblTitle = Label("Title");
        box.lblMessage = Label("Message");
        box.lblCost = Label("Cost");
        box.element = Add<UI2DSprite>("Element");
        box.tweener = Tween(box.gameObject);
        box.backgroundImage = Tween(Obj("Background", scene));
        scene.SetActive(true);
        EngineHost.Step();

        // Magnetic starts at level 1 priced 2; upgrading through the message box leaves 9 - 2 = 7
        // gems, saves level 2 and raises the next price to 8.
        Assert.Equal("1", magnet.Level.text);
        Assert.Equal("2", magnet.StarGemLabel.text);
        Assert.True(magnet.StarGemSprite.parent.GetComponent<BoxCollider>().enabled);
        magnet.StarGemsClick();
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("Upgrade Magnetic to level 2", box.lblTitle.text);
        box.Upgrade();
        Assert.Equal("2", magnet.Level.text);
        Assert.Equal("8", magnet.StarGemLabel.text);
        Assert.Equal(2, PlayerPrefs.GetInt("SpecialMagnetic"));
        Assert.Equal(7, PlayerPrefs.GetInt("UserBigGems"));
        // With 7 gems left and a price of 8, the price label is expected to turn this red.
        Assert.Equal(new Color(190 / 255f, 16 / 255f, 30 / 255f), magnet.StarGemLabel.color);

        // Clicking again while too poor opens the gem store instead of charging.
        magnet.StarGemsClick();
        EngineHost.Run(0.6f);
        Assert.Equal(1f, st.store.GetComponent<UIPanel>().alpha);
        Assert.Equal(7, Player.LoadedData.BigGems);

        // The maxed Rocket tab shows only its MaxedOut label.
        Assert.True(rocket.UpgradeMaxedOut.gameObject.activeSelf);
        Assert.False(rocket.StarGemLabel.gameObject.activeSelf || rocket.UpgradeLabel.gameObject.activeSelf);
        Assert.Empty(EngineHost.Errors);
    }

    SetupStoreButtons Pack(IAPSkus.Itens item)
    {
        var pack = Add<SetupStoreButtons>(item.ToString());
        pack.item = item;
        pack.lblValue = Label("Value");
        pack.lblText = Label("Text");
        return pack;
    }

    [Fact]
    public void GemsArePaidForOnlyWhenBilledAndTapjoyPointsBecomeBigGems()
    {
        // Purchase outcomes depend on shared static hooks, so each is reset here: no SKU counts as
        // paid, no carrier-billing answer is queued, and Tapjoy holds 30 points.
        OpenIAB.PaidSkus.Clear();
        MpUtils.PaidAnswer = null;
        TapjoyPlugin.TapPoints = 30;
        var small = Pack(IAPSkus.Itens.gem_tier_01);
        var box = Add<MessageBox>("MessageBox");
        box.title = Label("Title");
        box.text = Label("Text");
        box.tweener = Tween(box.gameObject);
        box.backgroundTweener = Tween(Obj("Background", scene));
        Add<PurchaseManager>("Purchases");
        var fortumo = Add<FortumoPayment>("Fortumo");
        var buy = Add<BuyGemsManager>("BuyGems");
        buy.freeGems = Add<UIButton>("FreeGems");
        buy.freeGems.gameObject.AddComponent<BoxCollider>();
        Add<TapJoyPayment>("TapJoyPayment");
        var tapjoy = Add<TapJoyManager>("TapJoy");
        scene.SetActive(true);
        EngineHost.Step();

        // Starting up formats the pack labels and turns the 30 Tapjoy points into 30 big gems,
        // zeroing the points.
        Assert.Equal("100", small.lblValue.text);
        Assert.Equal("100 gems for $ 0.99", small.lblText.text);
        var culture = CultureInfo.CurrentCulture;
        // Culture and language are global, so they are changed only inside try and put back in
        // finally; with en-US the Portuguese price is expected to read R$8.99.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Localization.language = "Portugues";
        try
        {
            var medium = Pack(IAPSkus.Itens.gem_tier_02);
            EngineHost.Step();
            Assert.Equal("300 gemas por R$8.99", medium.lblText.text);
        }
        finally
        {
            Localization.language = "English";
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(30, Player.LoadedData.BigGems);
        Assert.Equal(0, TapjoyPlugin.TapPoints);

        // gem_tier_01 is not in PaidSkus, so buying it fails and no RemoveAds entry is saved.
        buy.SmallPackClick();
        Assert.Equal("Purchase failed", box.title.text);
        Assert.False(PlayerPrefs.HasKey("RemoveAds"));
        box.OnClick();
        // Marking gem_tier_02 as paid only around the click keeps it out of later checks; the
        // purchase adds 300 to the 30 gems and saves RemoveAds as "Done".
        OpenIAB.PaidSkus.Add("gem_tier_02");
        try
        {
            buy.MediumPackClick();
        }
        finally
        {
            OpenIAB.PaidSkus.Remove("gem_tier_02");
        }
        Assert.Equal(330, PlayerPrefs.GetInt("UserBigGems"));
        Assert.Equal("Done", PlayerPrefs.GetString("RemoveAds"));

        // A billed answer of 50 credits shows the message but adds the gems only when the box is
        // clicked, taking 330 to 380; a second BuyWithCredits reports failure and adds nothing.
        MpUtils.PaidAnswer = new PaymentResponse { billingStatus = MessageStatus.Billed, creditAmountAsInt = 50, priceAmount = "2", productName = "Gems", creditName = "Big Gems" };
        buy.BuyWithCredits();
        EngineHost.Step();
        Assert.Equal("You got 50 big gems.", box.text.text);
        Assert.Equal(330, Player.LoadedData.BigGems);
        box.OnClick();
        Assert.Equal(380, PlayerPrefs.GetInt("UserBigGems"));
        buy.BuyWithCredits();
        EngineHost.Step();
        Assert.Equal("Purchase failed", box.title.text);
        Assert.Equal(380, Player.LoadedData.BigGems);

        // Connectivity is polled on a timer, so 2.1 s runs after each change; offline the free
        // gems button is disabled, and it is enabled again once reachable.
        EngineHost.Reachability = NetworkReachability.NotReachable;
        EngineHost.Run(2.1f);
        Assert.False(buy.freeGems.isEnabled);
        EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        EngineHost.Run(2.1f);
        Assert.True(buy.freeGems.isEnabled);

        // OfferWall turns 20 more points into big gems: 380 + 20 = 400, with the points back at 0.
        TapjoyPlugin.TapPoints = 20;
        tapjoy.OfferWall();
        Assert.Equal(400, PlayerPrefs.GetInt("UserBigGems"));
        Assert.Equal(0, TapjoyPlugin.TapPoints);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void StorePanelsSlideBetweenStoresEscapePopsHandlersAndOfflineHidesGetMoreGems()
    {
        var st = Transitions();
        // The popup gets its own panel, tween and animation so OpenPopUp can be seen fading it to
        // alpha 1.
        st.popup.AddComponent<UIPanel>().alpha = 0f;
        Tween(st.popup);
        st.popup.AddComponent<NGUIAnimation>();
        scene.SetActive(true);
        EngineHost.Step();
        bool[] Active() => new[] { st._PnlUpgrade.activeSelf, st.storeCart.activeSelf, st.storeJewel.activeSelf };
        var getMoreGems = GameObject.Find("btnGetMoreGems");

        // With no handlers registered, the first Escape runs the default delegate once; a second
        // later the menu is hidden and Get More Gems shows.
        EngineHost.KeyDown(KeyCode.Escape);
        EngineHost.Step();
        Assert.Equal(1, defaults);
        EngineHost.Run(1f);
        Assert.False(st.menu.activeSelf);
        Assert.True(getMoreGems.activeSelf);
        st.OpenPopUp();
        EngineHost.Run(0.6f);
        Assert.Equal(1f, st.popup.GetComponent<UIPanel>().alpha);

        // Moving between the cart and jewel panels takes 1.2 s and the other moves take 0.6 s;
        // each check requires exactly one panel left active.
        st.UpgradeOpenCartStore();
        EngineHost.Run(0.6f);
        Assert.Equal(new[] { false, true, false }, Active());
        st.CartOpenJewelStore();
        EngineHost.Run(1.2f);
        Assert.Equal(new[] { false, false, true }, Active());
        st.JewelOpenCartStore();
        EngineHost.Run(1.2f);
        Assert.Equal(new[] { false, true, false }, Active());
        st.CartOpenUpgrade();
        EngineHost.Run(0.6f);
        Assert.Equal(new[] { true, false, false }, Active());
        st.UpgradeOpenJewelStore();
        EngineHost.Run(0.6f);
        Assert.Equal(new[] { false, false, true }, Active());
        st.JewelOpenUpgrade();
        EngineHost.Run(0.6f);
        Assert.Equal(new[] { true, false, false }, Active());

        // Once the store is open, Escape closes it back to alpha 0 instead of calling the default
        // delegate.
        st.StoreClick();
        EngineHost.Run(0.6f);
        EngineHost.KeyDown(KeyCode.Escape);
        EngineHost.Run(0.6f);
        Assert.Equal(0f, st.store.GetComponent<UIPanel>().alpha);
        // The connectivity check every 5 s requests a real address, which fails here (no network).
        Assert.True(StepUntil(() => !getMoreGems.activeSelf, 6f));
        // A second offline check, then one that gets through, shows the button again.
        EngineHost.Run(5.5f);
        // A listener on a loopback port chosen by the system answers one request with an empty 200
        // response, and OutsideProxy.Address points at it so the next check succeeds.
        var web = new TcpListener(IPAddress.Loopback, 0);
        web.Start();
        web.BeginAcceptTcpClient(r =>
        {
            using (var c = web.EndAcceptTcpClient(r))
                if (c.GetStream().Read(new byte[4096], 0, 4096) > 0) c.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
        }, null);
        OutsideProxy.Address = new System.Uri("http://" + web.LocalEndpoint + "/");
        Assert.True(StepUntil(() => getMoreGems.activeSelf, 6f));
        web.Stop();
        // The final Escape loads Menu without touching defaults, which stays at 1.
        EngineHost.KeyDown(KeyCode.Escape);
        EngineHost.Step();
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.Equal(1, defaults);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ValidRedeemCodeGivesBigGemsOnceAndWrongCodesShowTheirPanels()
    {
        // Only CAVE800 is a valid code, and every panel starts inactive so the panel arrays show
        // which one each step opens.
        var redeem = Add<RedeemCodeController>("Redeem");
        redeem.RedeemController = redeem.gameObject.AddComponent<RedeemController>();
        redeem.RedeemController.Codes = new[] { "CAVE800" };
        redeem.Input = Add<UIInput>("Input");
        redeem.ReedemTitle = Obj("Title", scene, false);
        redeem.ReedemWrong = Obj("Wrong", scene, false);
        redeem.ReedemWrongUsed = Obj("Used", scene, false);
        redeem.ReedemCorrect = Obj("Correct", scene, false);
        redeem.Audio = redeem.missaocomprida = redeem.wrong = new AudioClip();
        scene.SetActive(true);
        EngineHost.Step();
        bool[] Panels() => new[] { redeem.ReedemTitle.activeSelf, redeem.ReedemWrong.activeSelf, redeem.ReedemWrongUsed.activeSelf, redeem.ReedemCorrect.activeSelf };

        redeem.OpenReedem();
        // The first valid entry opens only the correct panel and saves 800 big gems.
        redeem.Input.value = "CAVE800";
        redeem.Enter();
        Assert.Equal(new[] { false, false, false, true }, Panels());
        Assert.Equal(800, PlayerPrefs.GetInt("UserBigGems"));
        redeem.CloseCorrect();
        // The input still holds CAVE800, so entering it again shows the already-used panel;
        // closing that returns to the title.
        redeem.OpenReedem();
        redeem.Enter();
        Assert.Equal(new[] { false, false, true, false }, Panels());
        redeem.CloseWrongUsed();
        Assert.Equal(new[] { true, false, false, false }, Panels());
        // An unknown code shows the wrong panel, and the balance stays at 800 throughout.
        redeem.Input.value = "NOPE";
        redeem.Enter();
        Assert.Equal(new[] { false, true, false, false }, Panels());
        redeem.CloseWrong();
        Assert.Equal(new[] { true, false, false, false }, Panels());
        Assert.Equal(800, Player.LoadedData.BigGems);
        Assert.Empty(EngineHost.Errors);
    }
}
