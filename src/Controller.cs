using UnityEngine;
using System;
using System.Collections.Generic;
using Velvetra.Game.CaveCoasterScore;

/// <summary>
/// The game's persistent object, kept across scenes. Awake is the start of the game: it loads the
/// saved profile, the jewels, the special levels and the missions. It also holds the game's
/// tuning values and the saved state that other scripts share.
/// </summary>
public class Controller : MonoBehaviour
{
    public static Controller Instance;

    public enum Carts
    {
        mine,
        kron,
        spaceShip,
        bike
    }

    /// <summary>
    /// One mission per value; the value is the mission's ID and its index in the missions list.
    /// </summary>
    public enum MissionsID
    {
        Sector,
        Diamonds,
        RopesGrabbed,
        TimesRunned,
        GuysPicked,
        MetersFullCart,
        DeathBetween
    }

    /// <summary>
    /// An entry of the weighted spawn table: Item may appear from SectorAllowed on, with weight
    /// Probability.
    /// </summary>
    public class SpawnItem
    {
        public int SectorAllowed;
        public int Probability;
        public SpawnObjects Item;

        public SpawnItem(SpawnObjects item, int sectorAllowed, int probability)
        {
            Item = item;
            SectorAllowed = sectorAllowed;
            Probability = probability;
        }
    }

    #region run state
    public static float SPEED = 10f;
    public static float SECTOR_LENGHT = 100f;
    public static bool ROCKET_MODE;
    public static bool INDESTRUCTIBLE;
    public static bool MAGNETIC_ACTIVE;
    // A one-shot request for a jump, cleared by the cart when it jumps.
    public static bool GOD_MODE;
    #endregion

    #region tuning
    // Units per second; the bike runs at 1.5 and the space ship at 1.75 times INITIAL_SPEED.
    public static readonly float INITIAL_SPEED = 10f;
    // At least the fastest cart's speed; the rocket flies at three times MAX_SPEED.
    public static readonly float MAX_SPEED = 20f;
    // Sector n is SECTOR_INITIAL_LENGHT + n * SECTOR_FACTOR long.
    public static readonly float SECTOR_INITIAL_LENGHT = 100f;
    public static readonly float SECTOR_FACTOR = 10f;
    // Gems that make one big gem.
    public static readonly float GEMS_TO_BIG_GEMS = 50f;
    // Upgrades cost ceil(SPECIAL_FACTOR * level² / GEMS_TO_BIG_GEMS) big gems; continues likewise by
    // continues used.
    public static readonly float SPECIAL_FACTOR = 100f;
    // Seconds from the end of a run to the GameOver scene.
    public static readonly float DEATH_DELAY = 2f;
    public static readonly float GEMS_TO_PLAYER_SPEED = 20f;
    public static readonly float MAGNET_DISTANCE = 5f;
    // Seconds between two rail spawns.
    public static readonly float SPAWN_RAIL_DELAY = 1f;
    public static readonly float COLOR_CHANGE_SPEED = 2f;
    // Miners a cart holds; there are three falling-miner prefabs and seat layouts.
    public static readonly int MAX_LIFE = 3;
    // A sector after a lit one is dark with a chance of DARK_SECTOR + 1 in 100.
    public static readonly int DARK_SECTOR = 30;
    public static readonly int MAX_UPGRADE_LEVEL = 5;
    public static readonly string GOOGLE_PLAY_BOARD_ID = "YOUR_LEADERBOARD_ID";
    public static readonly string TAPJOY_APP_ID = "YOUR_TAPJOY_APP_ID";
    public static readonly string TAPJOY_SECRETKEY = "YOUR_TAPJOY_SECRET_KEY";
    // Gems paid for a mission, by level. Levels start at 1; the last entry is shown for a mission
    // past its last level.
    public static readonly int[] MISSIONS_REWARDS = { 0, 50, 100, 200, 200 };
    #endregion

    // Gems needed to complete each jewel.
    public static Dictionary<JewelsTypes, int> Jewels = new Dictionary<JewelsTypes, int>
    {
        { JewelsTypes.Ring, 200 },
        { JewelsTypes.Brooch, 400 },
        { JewelsTypes.Earring, 600 },
        { JewelsTypes.Necklace, 800 },
        { JewelsTypes.Tiara, 1000 },
        { JewelsTypes.Kron, 1500 }
    };

    // Big gems paid when a jewel is completed.
    public static Dictionary<JewelsTypes, int> BigGemReward = new Dictionary<JewelsTypes, int>
    {
        { JewelsTypes.Ring, 5 },
        { JewelsTypes.Brooch, 10 },
        { JewelsTypes.Earring, 15 },
        { JewelsTypes.Necklace, 20 },
        { JewelsTypes.Tiara, 30 },
        { JewelsTypes.Kron, 50 }
    };

    public static Dictionary<SpecialsType, Specials> Specials = new Dictionary<SpecialsType, Specials>
    {
        { SpecialsType.Magnetic, new Specials() },
        { SpecialsType.Rocket, new Specials() },
        { SpecialsType.Shield, new Specials() }
    };

    public static List<SpawnItem> POSSIBLE_ITEMS = new List<SpawnItem>
    {
        new SpawnItem(SpawnObjects.gems, 0, 40),
        new SpawnItem(SpawnObjects.toolsBarrels, 0, 10),
        new SpawnItem(SpawnObjects.bigGems, 0, 5),
        new SpawnItem(SpawnObjects.rope, 1, 10),
        new SpawnItem(SpawnObjects.life, 1, 6),
        new SpawnItem(SpawnObjects.wreckedCart, 1, 10),
        new SpawnItem(SpawnObjects.railBarrier, 2, 10),
        new SpawnItem(SpawnObjects.fallingRails, 2, 8),
        new SpawnItem(SpawnObjects.explosiveBarrel, 3, 8)
    };

    // Real-time seconds the game freezes when a miner is lost.
    public float HIT_BULLET_TIME = 0.3f;
    // Mission levels run from 1 to MISSIONS_LEVELS - 1.
    public int MISSIONS_LEVELS = 4;
    public int NUM_MISSIONS_IN_PROGRESS = 3;
    // Missions listed on the missions screen; at most one per MissionsID.
    public int MissionsQtt = 7;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        LoadUserData();
        LoadJewelStatus();
        LoadSpecialStatus();
        MissionsManager.Instance.LoadMissions();
        MissionsManager.Instance.LoadCurrentMissions();
        MissionsManager.Instance.ChangeMissionLanguage();
    }

    #region carts, score and ads
    public static Carts SelectedCart()
    {
        return (Carts)PlayerPrefs.GetInt("SelectedCart", 0);
    }

    public static void SelectCart(Carts cart)
    {
        PlayerPrefs.SetInt("SelectedCart", (int)cart);
        PlayerPrefs.Save();
    }

    public static int GetHighScore()
    {
        return PlayerPrefs.GetInt("HighScore", 0);
    }

    public static void RemoveAds()
    {
        PlayerPrefs.SetString("RemoveAds", "Done");
        PlayerPrefs.Save();
    }
    #endregion

    #region specials
    public float CalculateTime(int level)
    {
        // 5 seconds at level 1, 2 more each level.
        return 3f + 2f * level;
    }

    public float CalculateCoolDown(int level)
    {
        // 20 seconds at level 1, 2 less each level.
        return 22f - 2f * level;
    }

    public void SaveSpecialStatus()
    {
        foreach (var special in Specials)
        {
            PlayerPrefs.SetInt("Special" + special.Key, special.Value.CurrentLevel);
        }
        PlayerPrefs.Save();
    }

    private void LoadSpecialStatus()
    {
        foreach (var special in Specials)
        {
            special.Value.CurrentLevel = PlayerPrefs.GetInt("Special" + special.Key, 1);
        }
    }
    #endregion

    #region missions
    public List<Mission> CreateMissions()
    {
        var missions = new List<Mission>();
        missions.Add(CreateMission(MissionsID.Sector, MissionsTypes.Sectors, 2));
        missions.Add(CreateMission(MissionsID.Diamonds, MissionsTypes.Diamonds, 100));
        missions.Add(CreateMission(MissionsID.RopesGrabbed, MissionsTypes.RopesGrabbed, 3));
        missions.Add(CreateMission(MissionsID.TimesRunned, MissionsTypes.TimesRunned, 5));
        missions.Add(CreateMission(MissionsID.GuysPicked, MissionsTypes.GuysPicked, 3));
        missions.Add(CreateMission(MissionsID.MetersFullCart, MissionsTypes.MetersFullCart, 100));
        missions.Add(CreateMission(MissionsID.DeathBetween, MissionsTypes.DeathBetween, 200));
        return missions;
    }

    /// <summary>
    /// The target grows by step each level; a mission past its last level keeps the last target.
    /// </summary>
    private Mission CreateMission(MissionsID id, MissionsTypes type, int step)
    {
        var mission = new Mission((int)id, type, MISSIONS_LEVELS);
        for (int level = 1; level < mission.Destination.Length; level++)
        {
            mission.Destination[level] = step * Mathf.Min(level, MISSIONS_LEVELS - 1);
        }
        return mission;
    }

    public void SaveMission(Mission mission)
    {
        PlayerPrefs.SetString("Mission:" + mission.ID, mission.Level + ":" + mission.Data + ":" + mission.IsCurrent);
        PlayerPrefs.Save();
    }
    #endregion

    #region profile
    public void LoadUserData()
    {
        var data = new StageData();
        data.Life = PlayerPrefs.GetInt("UserLife");
        data.Sector = PlayerPrefs.GetInt("UserSector");
        // Big gems first, so a gem count of more than one batch still converts onto them.
        data.BigGems = PlayerPrefs.GetInt("UserBigGems");
        data.Gems = PlayerPrefs.GetInt("UserGems");
        data.StageGems = PlayerPrefs.GetInt("UserStageGems");
        data.Ropes = PlayerPrefs.GetInt("UserRopes");
        data.NoGemsDistance = PlayerPrefs.GetFloat("UserNoGemsDistance");
        data.Distance = PlayerPrefs.GetFloat("UserDistance");
        data.MetersFullCart = PlayerPrefs.GetFloat("UserMetersFullCart");
        data.TimesRunned = PlayerPrefs.GetInt("UserTimesRunned");
        data.GuysPicked = PlayerPrefs.GetInt("UserGuysPicked");
        data.ObjectsDodged = PlayerPrefs.GetInt("UserObjectsDodged");
        data.DeathDistance = PlayerPrefs.GetInt("UserDeathDistance");
        // The mine cart is owned from the start.
        string carts = PlayerPrefs.GetString("UserUnlockedCarts", ((int)Carts.mine).ToString());
        foreach (string cart in carts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            data.UnlockedCarts.Add((Carts)int.Parse(cart));
        }
        Player.LoadedData = data;
    }

    public void SaveUserData(StageData data)
    {
        PlayerPrefs.SetInt("UserLife", data.Life);
        PlayerPrefs.SetInt("UserSector", data.Sector);
        PlayerPrefs.SetInt("UserBigGems", data.BigGems);
        PlayerPrefs.SetInt("UserGems", data.Gems);
        PlayerPrefs.SetInt("UserStageGems", data.StageGems);
        PlayerPrefs.SetInt("UserRopes", data.Ropes);
        PlayerPrefs.SetFloat("UserNoGemsDistance", data.NoGemsDistance);
        PlayerPrefs.SetFloat("UserDistance", data.Distance);
        PlayerPrefs.SetFloat("UserMetersFullCart", data.MetersFullCart);
        PlayerPrefs.SetInt("UserTimesRunned", data.TimesRunned);
        PlayerPrefs.SetInt("UserGuysPicked", data.GuysPicked);
        PlayerPrefs.SetInt("UserObjectsDodged", data.ObjectsDodged);
        PlayerPrefs.SetInt("UserDeathDistance", data.DeathDistance);
        var carts = new List<string>();
        foreach (Carts cart in data.UnlockedCarts)
        {
            carts.Add(((int)cart).ToString());
        }
        PlayerPrefs.SetString("UserUnlockedCarts", string.Join(",", carts.ToArray()));
        PlayerPrefs.Save();
    }
    #endregion

    #region jewels
    public void LoadJewelStatus()
    {
        Player.JewelsStatus = new Dictionary<JewelsTypes, int>();
        foreach (JewelsTypes jewel in Enum.GetValues(typeof(JewelsTypes)))
        {
            Player.JewelsStatus[jewel] = PlayerPrefs.GetInt("JewelStatus" + jewel);
        }
        Player.CurrentJewel = (JewelsTypes)PlayerPrefs.GetInt("JewelManagerIndex");
    }

    public void SaveJewelStatus(JewelsTypes jewel, int gems)
    {
        PlayerPrefs.SetInt("JewelStatus" + jewel, gems);
        PlayerPrefs.Save();
    }

    public void SaveCurrentJewel()
    {
        PlayerPrefs.SetInt("JewelManagerIndex", (int)Player.CurrentJewel);
        PlayerPrefs.Save();
    }
    #endregion

    #region message box
    private MessageBox m_messageBox;

    /// <summary>
    /// Shows the scene's message box; onClick runs when its button is pressed.
    /// </summary>
    public void ShowMessageBox(string title, string text, Action onClick)
    {
        m_messageBox = FindObjectOfType<MessageBox>();
        m_messageBox.Initialize(title, text, onClick);
    }

    public void HideMessageBox()
    {
        m_messageBox.tweener.PlayReverse();
        m_messageBox.backgroundTweener.PlayReverse();
    }
    #endregion
}
