/*
 * Drives the scenery and decoration behaviours through EngineHost's simulated frames and checks
 * their positions, rotations, sprites and lifetimes against values worked out from their settings.
 * Each test builds its objects through GameTest's Make helper, advances time with EngineHost.Run
 * or Step, then reads transform and component state. The constructor resets the shared static game
 * speed first, because several expected positions are multiples of Controller.SPEED.
 */
using System;
using UnityEngine;
using Xunit;

public class SceneryTests : GameTest
{
    /// <summary>
    /// Builds a named sprite with a square size, one unit per side unless given; the responsive
    /// test passes 2 to widen one element.
    /// </summary>
    static Sprite Sprite(string name, float size = 1)
    {
        return new Sprite { name = name, size = new Vector2(size, size) };
    }

    public SceneryTests()
    {
        // SPEED is static, so a value changed by another test would otherwise carry over into the
        // drift assertions below.
        Controller.SPEED = Controller.INITIAL_SPEED;
    }

    [Fact]
    public void MovingBackgroundScrollsAndRecyclesTheFirstPartToTheBack()
    {
        // Parts start half a unit apart at x 0, 0.5 and 1; the component gets a clone, so the
        // test's own array keeps the original order even if the component reorders its copy.
        var parts = new[] { new GameObject("A").transform, new GameObject("B").transform, new GameObject("C").transform };
        for (int i = 0; i < 3; i++)
            parts[i].position = new Vector3(i * 0.5f, 0, 0);
        Make<MovingBackgroud>(m => m.Parts = (Transform[])parts.Clone());
        EngineHost.Run(0.9f, 0.02f);
        // Going from x 0 to -0.45 in 0.9 s means a leftward drift of 0.5 units per second.
        Assert.Equal(-0.45f, parts[0].position.x, 3);
        EngineHost.Run(0.2f, 0.02f);
        // After another 0.2 s the first part has been moved behind the third, while the second
        // keeps scrolling left past zero.
        Assert.True(parts[0].position.x > parts[2].position.x);
        Assert.True(parts[1].position.x < 0);
    }

    [Fact]
    public void MoveWithCenarioAndMoveableDriftLeftWithTheGameSpeed()
    {
        var cenario = Make<MoveWithCenario>();
        var moveable = Make<Moveable>();
        EngineHost.Run(1f);
        // After one second the expected offsets are 60 and 1.1 times the speed, so the two
        // components scale the same speed differently.
        Assert.Equal(-60 * Controller.SPEED, cenario.transform.position.x, 2);
        Assert.Equal(-1.1f * Controller.SPEED, moveable.transform.position.x, 2);
    }

    [Fact]
    public void BackgroundTileTakesOneOfItsSprites()
    {
        var sprites = new[] { Sprite("rock"), Sprite("crystal") };
        var tile = Make<BackgroundTile>(t => t.backgroundSprites = sprites);
        var image = new GameObject("Image").AddComponent<SpriteRenderer>();
        image.transform.parent = tile.transform;
        // ChangeTile is called directly; the child SpriteRenderer should get one of the two
        // sprites and the tile should sit at local (1.5, 1.5, 0).
        tile.ChangeTile();
        Assert.Contains(image.sprite, sprites);
        Assert.Equal(new Vector3(1.5f, 1.5f, 0), tile.transform.localPosition);
    }

    [Fact]
    public void RopeBridgeLaysItsPlanksOutDistanceApart()
    {
        var bridge = Make<RopeBridgeScript>(b => b.Distance = 2);
        for (int i = 0; i < 3; i++)
            new GameObject("Plank").transform.parent = bridge.transform;
        bridge.transform.GetChild(0).position = new Vector3(5, 1, 0);
        // With Distance 2 and the first plank at (5, 1, 0), the third plank should land at x = 5 +
        // 2 × 2 = 9, keeping y.
        bridge.Initialize();
        Assert.Equal(new Vector3(9, 1, 0), bridge.transform.GetChild(2).position);
    }

    [Fact]
    public void ShipBobsUpAndDownByItsAmplitude()
    {
        // With TranslateTime 2, the expected heights are 3 + 0.5 at one second and 3 - 0.5 at
        // three seconds, one amplitude either side of y 3.
        var ship = Make<ShipTranslate>(s => { s.TranslateTime = 2; s.Amplitude = 0.5f; }, 0, 3);
        EngineHost.Run(1f);
        Assert.Equal(3.5f, ship.transform.localPosition.y, 1);
        EngineHost.Run(2f);
        Assert.Equal(2.5f, ship.transform.localPosition.y, 1);
    }

    [Fact]
    public void WheelsSpinWhileGroundedOrWhileTheCartMoves()
    {
        var wheel = Make<RodaRoda>(r => { r.VelocidadeMaxima = 3; r.Aceleracao = 1; r.Grounded = true; });
        var target = new GameObject("Cart").transform;
        var empty = Make<RodaCarroVazio>(r => r.CompareTarget = target);
        target.localPosition = Vector3.right;
        EngineHost.Run(0.1f, 0.02f);
        // Euler z wraps into 0 to 360, so a 15° turn in the negative direction reads as 345; the
        // cart wheel turns 12° while its target sits at Vector3.right.
        Assert.Equal(360 - 15f, wheel.transform.eulerAngles.z, 1);
        Assert.Equal(360 - 12f, empty.transform.eulerAngles.z, 1);
        wheel.Grounded = false;
        target.localPosition = Vector3.up;
        EngineHost.Run(0.1f, 0.02f);
        // Once ungrounded, the wheel adds only 3° more, while the cart wheel adds another 12° as
        // its target moves to Vector3.up.
        Assert.Equal(360 - 18f, wheel.transform.eulerAngles.z, 1);
        Assert.Equal(360 - 24f, empty.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void RotateItTurnsAtItsSpeedInDegreesPerSecond()
    {
        var it = Make<RotateIt>(r => r.velocidade = 45);
        EngineHost.Run(1f, 0.02f);
        // At 45° per second, one second of 0.02 s steps gives a 45° turn about y.
        Assert.Equal(45f, it.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void StampStartsBigAndShrinksToItsScale()
    {
        var stamp = Make<SpriteRenderer>(s => s.sortingOrder = 1).gameObject.AddComponent<StampScript>();
        stamp.transform.localScale = new Vector3(2, 2, 1);
        // After one frame the stamp has raised its sorting order from 1 to 4 and blown its scale
        // up past 25 from the 2 it was given.
        EngineHost.Step();
        Assert.Equal(4, stamp.GetComponent<SpriteRenderer>().sortingOrder);
        Assert.True(stamp.transform.localScale.x > 25);
        // By 1.1 s it reports Stamped, has shrunk back close to its own scale of 2 and has
        // restored the sorting order.
        EngineHost.Run(1.1f);
        Assert.True(stamp.Stamped);
        Assert.InRange(stamp.transform.localScale.x, 2f, 2.5f);
        Assert.Equal(1, stamp.GetComponent<SpriteRenderer>().sortingOrder);
    }

    [Fact]
    public void FallingCharacterFliesUpLeftThenFalls()
    {
        var guy = Make<FallingCharacter>();
        // Two frames are enough to see it rise; half a second later it has fallen below its start
        // and moved left.
        EngineHost.Step();
        EngineHost.Step();
        Assert.True(guy.transform.position.y > 0);
        EngineHost.Run(0.5f);
        Assert.True(guy.transform.position.y < 0);
        Assert.True(guy.transform.position.x < 0);
    }

    [Fact]
    public void GetAwayFromScreenMovesThenRemovesItself()
    {
        // At 3 units per second, 0.5 s moves it up 1.5; once past its one-second LifeTime the
        // component is gone, so further time must leave y unchanged.
        var away = Make<GetAwayFromScreen>(g => { g.Velocity = 3; g.LifeTime = 1; });
        EngineHost.Run(0.5f);
        Assert.Equal(1.5f, away.transform.position.y, 1);
        EngineHost.Run(0.6f);
        Assert.Null(away.GetComponent<GetAwayFromScreen>());
        float y = away.transform.position.y;
        EngineHost.Run(0.5f);
        Assert.Equal(y, away.transform.position.y);
    }

    [Fact]
    public void HideAfterHidesAfterItsSeconds()
    {
        // It is still active at 0.9 s and hidden by 1.1 s, either side of the one-second setting.
        var hide = Make<HideAfter>(h => h.seconds = 1);
        EngineHost.Run(0.9f);
        Assert.True(hide.gameObject.activeSelf);
        EngineHost.Run(0.2f);
        Assert.False(hide.gameObject.activeSelf);
    }

    [Fact]
    public void RandomSpriteAndRandomPrefabPickOneOfTheirs()
    {
        var sprites = new[] { Sprite("a"), Sprite("b") };
        // The same RandomSprite is tried on a SpriteRenderer and, with nguiSprite set, on a
        // UI2DSprite; the prefab picker should spawn one clone as a child at the holder's position
        // (4, 2, 0) with unit scale.
        var sprite = Make<SpriteRenderer>(s => s.gameObject.AddComponent<RandomSprite>().Sprites = sprites);
        var label = Make<UI2DSprite>(s => { var r = s.gameObject.AddComponent<RandomSprite>(); r.Sprites = sprites; r.nguiSprite = true; });
        var prefabs = new[] { EngineHost.Prefab("Rock"), EngineHost.Prefab("Crystal") };
        var holder = Make<RandomPrefab>(r => r.Prefabs = prefabs, 4, 2);
        Assert.Contains(sprite.sprite, sprites);
        Assert.Contains(label.sprite2D, sprites);
        Assert.Equal(1, holder.transform.childCount);
        var made = holder.transform.GetChild(0);
        Assert.Contains(made.name, new[] { "Rock(Clone)", "Crystal(Clone)" });
        Assert.Equal(new Vector3(4, 2, 0), made.position);
        Assert.Equal(Vector3.one, made.localScale);
    }

    [Fact]
    public void ResponsiveAnchorsToTheScreenEdgesAndElementsLineUpLeftward()
    {
        var camera = new GameObject("Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        // edge scales 5 by the screen's aspect ratio; a positive Offset places an object in from
        // the left edge and a negative one in from the right.
        float edge = 5f * Screen.width / Screen.height;
        var left = Make<Responsive>(r => { r.Offset = 0.5f; r.transform.localScale = new Vector3(2, 1, 1); });
        var right = Make<Responsive>(r => r.Offset = -0.5f);
        // The expected values are the offset plus half the x scale: 0.5 + 2/2 = 1.5 in from the
        // left edge, and 0.5 + 1/2 = 1 in from the right.
        Assert.Equal(-edge + 1.5f, left.transform.position.x, 3);
        Assert.Equal(edge - 1f, right.transform.position.x, 3);

        var renderers = new Renderer[3];
        for (int i = 0; i < 3; i++)
            renderers[i] = Make<SpriteRenderer>(s => s.sprite = Sprite("icon", i == 1 ? 2 : 1));
        Make<ResponsiveElements>(r => { r.Objects = renderers; r.Offset = 0.1f; });
        EngineHost.Step();
        // Elements line up leftward from the first at x 0: half of width 1, the 0.1 gap and half
        // of width 2 give -(0.5 + 0.1 + 1) = -1.6, then -1.6 - 1 - 0.1 - 0.5 = -3.2.
        Assert.Equal(-1.6f, renderers[1].transform.position.x, 3);
        Assert.Equal(-3.2f, renderers[2].transform.position.x, 3);
    }

    [Fact]
    public void ActivateIfPPAndPPIntToTextFollowSavedValues()
    {
        // The hidden badge checks only "NewCart", which is never set, while the shown component
        // lists "NewJewel", which is set to 1; after one frame the first object should be
        // inactive, the second component enabled, and the label should show the saved value 42.
        var hidden = Make<ActivateIfPP>(a => { a.GameObj = new GameObject("NewBadge"); a.PlayerPrefsFields = new[] { "NewCart" }; });
        PlayerPrefs.SetInt("NewJewel", 1);
        PlayerPrefs.SetInt("Gems", 42);
        var shown = Make<ActivateIfPP>(a => { a.Component = a.gameObject.AddComponent<Moveable>(); a.PlayerPrefsFields = new[] { "NewCart", "NewJewel" }; });
        var label = Make<UILabel>(l => l.gameObject.AddComponent<PPIntToText>().Key = "Gems");
        EngineHost.Step();
        Assert.False(hidden.GameObj.activeSelf);
        Assert.True(shown.Component.enabled);
        Assert.Equal("42", label.text);
    }
}
