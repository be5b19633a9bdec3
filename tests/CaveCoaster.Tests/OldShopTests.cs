/*
 * Drives the cart shop and the upgrade items through the engine host and checks what they show and
 * save. Shop builds a diamond counter, a CarShopManager and three carts placed around a pivot, and
 * Shown reads the active flags of their state children back by path. Tap presses the pointer,
 * sends a message to the shop and runs 0.4 seconds so a turn can settle before anything is read.
 * The second test builds UpgradableItem objects inactive and activates them once their children
 * exist, then holds an UpgradeableElement to make a GemSender fly gems. Both tests end by
 * asserting the host logged no errors.
 */
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;
using Xunit;

public class OldShopTests : GameTest
{
    /// <summary>
    /// Adds a TextMesh holding the given text to a new object from Obj; the asserts compare this
    /// text, so the starting value matters.
    /// </summary>
    static TextMesh Text(string name, GameObject parent, string text = "")
    {
        var label = Obj(name, parent).AddComponent<TextMesh>();
        label.text = text;
        return label;
    }

    static GameObject Shop()
    {
        // The LoadMenu path is expected to disable this renderer, which the first test checks by
        // the name preto.
        Obj("preto").AddComponent<SpriteRenderer>();
        // The 500 here is what buying c1 reduces: 500 - 300 leaves the 200 the test expects.
        Text("Diamonds", null, "500");
        var shop = Obj("Shop");
        shop.AddComponent<CarShopManager>();
        var pivot = Obj("PivoCarros", shop);
        // c0 is free and is marked bought through PlayerPrefs before the shop starts; the test
        // expects yaw 90 to make c1 current and 180 to make c2 current.
        Cart("c0", pivot, new Vector3(0, 0, -4), 0, 0, 0);
        Cart("c1", pivot, new Vector3(4, 0, 0), 1, 1, 300);
        // At 900, c2 costs more than the 200 left after c1, so selecting it later changes neither
        // the diamonds nor c2Cart.
        Cart("c2", pivot, new Vector3(0, 0, 4), 2, 5, 900);
        return shop;
    }

    static void Cart(string name, GameObject pivot, Vector3 pos, int index, int jewel, int cost)
    {
        var cart = Obj(name, pivot).AddComponent<CartItem>();
        cart.transform.localPosition = pos;
        cart.CartIndex = index;
        cart.RequiredJewel = jewel;
        cart.UnlockCost = cost;
        cart.PopUp = Obj("PopUp", cart.gameObject);
        // Shown reads these children by their exact names, so renaming one here breaks the
        // asserts.
        foreach (var state in new[] { "btnCartLocked", "btnCartPrice", "Cart", "cartSelected" })
            Obj(state, cart.gameObject);
        // The cost label sits under btnCartPrice, where the shop is expected to write UnlockCost
        // as text, which is 300 for c1.
        Text("cost", cart.transform.Find("btnCartPrice").gameObject);
    }

    static void Tap(GameObject shop, string message)
    {
        // The pointer stays at one spot for the whole press, so the shop sees a tap rather than a
        // drag; one step between press and message lets the press register first.
        EngineHost.MousePosition(new Vector3(480, 270, 0));
        EngineHost.MouseDown();
        EngineHost.Step();
        EngineHost.Send(shop, message);
        EngineHost.MouseUp();
        EngineHost.Run(0.4f);
    }

    static bool Shown(string cart, string child)
    {
        // Works only while an object named Shop exists; a missing child makes Find return null and
        // the .gameObject access throws instead of returning false.
        return GameObject.Find("Shop").transform.Find("PivoCarros/" + cart + "/" + child).gameObject.activeSelf;
    }

    [Fact]
    public void CartShopTurnsBuysSelectsAndLeaves()
    {
        new GameObject("Controller").AddComponent<Controller>();
        Player.CurrentJewel = JewelsTypes.Earring;
        Controller.Instance.SaveCurrentJewel();
        // Earring as the saved jewel and c0Cart set to 1 give the state the shop reads at start:
        // c0 owned and selected, c1 priced, c2 locked.
        PlayerPrefs.SetInt("c0Cart", 1);
        var shop = Shop();
        var pivot = shop.transform.Find("PivoCarros");
        // One step lets the shop's start code run before any state is read.
        EngineHost.Step();
        Assert.True(Shown("c0", "Cart") && Shown("c0", "cartSelected"));
        Assert.True(Shown("c1", "btnCartPrice") && Shown("c2", "btnCartLocked"));
        Assert.Equal("300", pivot.Find("c1/btnCartPrice/cost").GetComponent<TextMesh>().text);

        // GoRight turns the pivot to yaw 90, where c1 is the current cart.
        Tap(shop, "GoRight");
        Assert.Equal(90f, pivot.eulerAngles.y, 2);
        // The first SelectCart on an affordable unowned cart buys it: the label and the saved
        // Diamonds drop to 200, c1Cart becomes 1 and the cart replaces its price button, but
        // SelectedCart stays 0.
        Tap(shop, "SelectCart");
        Assert.Equal("200", GameObject.Find("Diamonds").GetComponent<TextMesh>().text);
        Assert.Equal(200, PlayerPrefs.GetInt("Diamonds"));
        Assert.Equal(1, PlayerPrefs.GetInt("c1Cart"));
        Assert.True(Shown("c1", "Cart") && !Shown("c1", "btnCartPrice"));
        Assert.Equal(0, PlayerPrefs.GetInt("SelectedCart"));
        // A second SelectCart on the cart that is now owned selects it, and the cartSelected
        // marker moves from c0 to c1.
        Tap(shop, "SelectCart");
        Assert.Equal(1, PlayerPrefs.GetInt("SelectedCart"));
        Assert.True(Shown("c1", "cartSelected") && !Shown("c0", "cartSelected"));

        Tap(shop, "GoLeft");
        Assert.Equal(0f, pivot.eulerAngles.y, 2);
        // A drag instead of a tap: pressing at x 500 and moving to 320 turns the pivot to 90
        // within one step, and releasing further left at 220 lets it settle at 180 after 0.4
        // seconds.
        EngineHost.MousePosition(new Vector3(500, 270, 0));
        EngineHost.MouseDown();
        EngineHost.Step();
        EngineHost.MousePosition(new Vector3(320, 270, 0));
        EngineHost.Step();
        Assert.Equal(90f, pivot.eulerAngles.y, 2);
        EngineHost.MousePosition(new Vector3(220, 270, 0));
        EngineHost.MouseUp();
        EngineHost.Run(0.4f);
        Assert.Equal(180f, pivot.eulerAngles.y, 2);
        // With 200 diamonds against c2's 900, SelectCart leaves the diamonds, c2Cart and
        // SelectedCart as they were.
        Tap(shop, "SelectCart");
        Assert.Equal("200", GameObject.Find("Diamonds").GetComponent<TextMesh>().text);
        Assert.Equal(0, PlayerPrefs.GetInt("c2Cart"));
        Assert.Equal(1, PlayerPrefs.GetInt("SelectedCart"));

        // LoadMenu is delayed: after 0.9 seconds the shop's gravity scale is -1 and preto is
        // disabled but the level is not yet Menu, and it becomes Menu only after another 0.2
        // seconds.
        EngineHost.Send(shop, "LoadMenu");
        EngineHost.Run(0.9f);
        Assert.Equal(-1f, shop.GetComponent<Rigidbody2D>().gravityScale);
        Assert.False(GameObject.Find("preto").GetComponent<SpriteRenderer>().enabled);
        Assert.NotEqual("Menu", Application.loadedLevelName);
        EngineHost.Run(0.2f);
        Assert.Equal("Menu", Application.loadedLevelName);
        // A new shop is built after the Menu load, and LoadUpgrades is expected to reach the Loja
        // level within 1.1 seconds.
        shop = Shop();
        EngineHost.Step();
        EngineHost.Send(shop, "LoadUpgrades");
        EngineHost.Run(1.1f);
        Assert.Equal("Loja", Application.loadedLevelName);
        Assert.Empty(EngineHost.Errors);
    }

    static UpgradableItem Item(string name, JewelScript jewel, TextMesh diamonds)
    {
        // The object is built inactive so UpgradableItem's start code runs only at the final
        // SetActive(true), once every child it looks up exists.
        var go = Obj(name, null, false);
        var item = go.AddComponent<UpgradableItem>();
        item.ItemName = name;
        // Pick at saved level 1 is expected to show 100 as its unlock price, and after an upgrade
        // to show PickValue 10 from ChanceToAppear.
        item.Values = new[] { 100, 200, 400 };
        item.ChanceToAppear = new[] { 10, 20, 30 };
        item.JewelToUnlock = jewel;
        item.Diamonds = diamonds;
        item.SpritesToReplace = new[] { Obj("Icon", go) };
        item.SpritesToReplace[0].AddComponent<SpriteRenderer>();
        item._popUp = Obj("PopUp", go);
        var fade = Obj("FadeGuy", go);
        // FadeGuy starts inactive with a 0.5 second Duration; activating it starts the unlock, and
        // the test expects Unlock to give way to Upgrade between 0.2 and 0.3 seconds later.
        fade.AddComponent<FadeGuy>().Duration = 0.5f;
        fade.SetActive(false);
        Obj("Locked", go);
        Text("Price", Obj("Unlock", go));
        var upgrade = Obj("Upgrade", go);
        Text("Level", Obj("Pivo", upgrade));
        Text("Price", Obj("Pivo2", upgrade));
        var progress = Obj("Progress", upgrade);
        progress.AddComponent<SpriteRenderer>();
        var anim = progress.AddComponent<AnimatedSprite>();
        anim.Path = "Progress";
        anim.NumberOfFrames = 5;
        // The animation is kept stopped so the sprite stays on the frame chosen from the saved
        // state, Progress02 for a Shield saved with ShieldUIndex 2.
        anim.PlayIt = false;
        go.SetActive(true);
        return item;
    }

    static string Label(UpgradableItem item, string path)
    {
        return item.transform.Find(path).GetComponent<TextMesh>().text;
    }

    [Fact]
    public void UpgradeItemsShowTheirSavedStateAndTheElementSendsGemsOnALongPress()
    {
        var controller = new GameObject("Controller");
        controller.AddComponent<Controller>();
        controller.AddComponent<SoundManager>();
        // Builds a JewelScript inactive and activates it after its Fill sprite and Reward label
        // exist; the Reward label is expected to show + and that jewel's BigGemReward.
        JewelScript Jewel(JewelsTypes type)
        {
            var go = Obj(type.ToString(), null, false);
            var script = go.AddComponent<JewelScript>();
            script.jewel = type;
            script.sprite = Obj("Fill", go).AddComponent<UI2DSprite>();
            Obj("Reward", go).AddComponent<UILabel>();
            go.SetActive(true);
            return script;
        }
        var jewel = Jewel(JewelsTypes.Ring);
        // Copying the full Brooch value into JewelsStatus makes that jewel complete before its
        // script starts, so Turbo, which is tied to it, is expected to unlock and save Turbo as 1.
        Player.JewelsStatus[JewelsTypes.Brooch] = Controller.Jewels[JewelsTypes.Brooch];
        var complete = Jewel(JewelsTypes.Brooch);
        var diamonds = Text("Diamonds", null, "750");
        PlayerPrefs.SetInt("Pick", 1);
        // Shield saved at 2, with UIndex 2 and 300 remaining, is expected to show the upgrade
        // panel priced 300 at level 1; Magnet has no saved key and stays Locked.
        PlayerPrefs.SetInt("Shield", 2);
        PlayerPrefs.SetInt("ShieldUIndex", 2);
        PlayerPrefs.SetInt("ShieldRemaining", 300);
        var locked = Item("Magnet", jewel, diamonds);
        var unlock = Item("Pick", jewel, diamonds);
        var upgrade = Item("Shield", jewel, diamonds);
        var unlocked = Item("Turbo", complete, diamonds);
        EngineHost.Step();

        Assert.Equal("+" + Controller.BigGemReward[JewelsTypes.Ring], jewel.GetComponentInChildren<UILabel>().text);
        Assert.True(locked.transform.Find("Locked").gameObject.activeSelf);
        Assert.False(locked.transform.Find("Unlock").gameObject.activeSelf);
        Assert.True(unlocked.transform.Find("Unlock").gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("Turbo"));
        Assert.True(unlock.transform.Find("Unlock").gameObject.activeSelf);
        Assert.Equal("100", Label(unlock, "Unlock/Price"));
        Assert.True(upgrade.transform.Find("Upgrade").gameObject.activeSelf);
        Assert.Equal("300", Label(upgrade, "Upgrade/Pivo2/Price"));
        Assert.Equal("1", Label(upgrade, "Upgrade/Pivo/Level"));
        var progress = upgrade.transform.Find("Upgrade/Progress").GetComponent<SpriteRenderer>();
        Assert.True(progress.enabled);
        Assert.Equal("Progress02", progress.sprite.name);

        unlock.transform.Find("FadeGuy").gameObject.SetActive(true);
        EngineHost.Run(0.2f);
        Assert.True(unlock.transform.Find("Unlock").gameObject.activeSelf);
        EngineHost.Run(0.1f);
        Assert.False(unlock.transform.Find("Unlock").gameObject.activeSelf);
        Assert.True(unlock.transform.Find("Upgrade").gameObject.activeSelf);
        Assert.Equal("100", Label(unlock, "Upgrade/Pivo2/Price"));
        // The label is changed to 650 before OnRelease, and the saved Diamonds are expected to
        // match it, alongside Pick level 2 and PickValue 10.
        diamonds.text = "650";
        EngineHost.Send(unlock.gameObject, "OnRelease");
        Assert.Equal(2, PlayerPrefs.GetInt("Pick"));
        Assert.Equal(650, PlayerPrefs.GetInt("Diamonds"));
        Assert.Equal(10, PlayerPrefs.GetInt("PickValue"));

        var diamond = EngineHost.Prefab("Diamond");
        diamond.AddComponent<SpriteRenderer>();
        // The prefab is registered under the path Prefabs/Diamond, the name that gem-spawning code
        // loads it by.
        EngineHost.Register("Prefabs/Diamond", diamond);
        var sender = Obj("GemSender").AddComponent<GemSender>();
        sender.transform.position = new Vector3(-3, 0, 0);
        // With TimePerGem 0.2, the long hold below is expected to leave only two or three gems in
        // flight at once.
        sender.TimePerGem = 0.2f;
        var box = Obj("MessageBox").AddComponent<MessageBox>();
        box.title = Obj("Title", box.gameObject).AddComponent<UILabel>();
        box.text = Obj("Text", box.gameObject).AddComponent<UILabel>();
        box.tweener = box.gameObject.AddComponent<TweenAlpha>();
        box.backgroundTweener = box.gameObject.AddComponent<TweenAlpha>();
        PlayerPrefs.SetInt("Rocket", 2);
        // The element stays inactive until its name and arrays are set, so its start code sees
        // them.
        var elementGo = Obj("Element", null, false);
        elementGo.transform.position = new Vector3(3, 0, 0);
        var element = elementGo.AddComponent<UpgradeableElement>();
        element.ItemName = "Rocket";
        element.Values = new[] { 100 };
        element.ChanceToAppear = new[] { 10 };
        elementGo.SetActive(true);

        // 150 held steps count as a long press: each MoveTo gem in flight must target the
        // element's transform.
        for (int i = 0; i < 150; i++)
        {
            element.UpgradeClick();
            EngineHost.Step();
        }
        var gems = Object.FindObjectsOfType<MoveTo>();
        Assert.InRange(gems.Length, 2, 3);
        Assert.All(gems, g => Assert.Equal(elementGo.transform, g.Target));
        // Releasing after a long press must not open the How to upgrade box, and within 3 seconds
        // every gem has arrived and been removed.
        element.ReleaseUpgrade();
        Assert.NotEqual("How to upgrade", box.title.text);
        EngineHost.Run(3f);
        Assert.Empty(Object.FindObjectsOfType<MoveTo>());

        // A short hold of 30 steps and a release is expected to show the How to upgrade hint text
        // and leave the sender not sending.
        for (int i = 0; i < 30; i++)
        {
            element.UpgradeClick();
            EngineHost.Step();
        }
        element.ReleaseUpgrade();
        Assert.Equal("How to upgrade", box.title.text);
        Assert.Equal("Hold the button to spend gems.", box.text.text);
        Assert.False(sender.Sending);
        Assert.Empty(EngineHost.Errors);
    }
}
