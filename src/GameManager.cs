/*
 * Runs one play session as a state machine: GameManager's Update reads m_state each frame.
 * StageData holds the run's counters, and DataAnalytics keeps static tallies. Awake seeds a fresh
 * StageData with the saved gems and starts the music, and StartGame's countdown then switches to
 * run, where HandleRunState sets the cart speed and advances sectors. When Life reaches zero, the
 * death state stops rail spawning and ContinueLogic offers a paid continue. Accepting respawns the
 * cart through SpawnMiner; declining runs GameOverState, which merges the run into saved data and
 * later loads the GameOver scene. Pickups and power-ups call the public methods, which change Data
 * or add components to the current cart.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using Velvetra.Game.CaveCoasterScore;

public class GameManager : MonoBehaviour
{

    #region variables
    /// <summary>
    /// Set in Awake to the most recently awoken GameManager; InGameMissions, ItemSpawner and
    /// LifeManager reach the run's Data through it.
    /// </summary>
    private static GameManager m_instance;
    public static GameManager Instance
    {
		get
		{
			return m_instance;
		}
	}

    //text lines
    public UILabel lblGems;
    public UILabel lblMeters;
    public UILabel lblBigGems;

    //game background music
    public AudioClip gameBGM;

    public LightsManager lightManager;

    public GameObject minerCart;
    /// <summary>
    /// Counters for the current run: created in Awake, read by the mission and spawn scripts, and
    /// handed to Player.Data by GameOverState.
    /// </summary>
    public StageData Data { get; set; }

    //pause gameobject
    public GameObject pauseMenu;
    /// <summary>
    /// Only run does per-frame gameplay work in Update. Death is handled once, because
    /// HandleDeathState moves straight on to continueState.
    /// </summary>
    private GameState m_state;

    //PAUSE STATE
    public GameState State
    {
        get
        {
            return m_state;
        }
    }
    //camera for NGUI
    public Camera nguiCamera;
    /// <summary>
    /// These hold the sector index and distance at the last sector change; HandleRunState tests
    /// both so that only one change fires per sector.
    /// </summary>
    private int m_previousSector;
    private float m_previousDistance;
    /// <summary>
    /// Records whether rails were spawning at death, so SpawnMiner restarts spawning only if it had
    /// been running.
    /// </summary>
    private bool m_railsSpawnActive;

    //All board missions
    public MissionBehaviour[] missionsBehaviour;
    public AudioClip bigGemReward;
    public ContinueManager continueManager;
    public GameObject mineCart;
    private Vector3 cartDefaultPosition;
    public GameObject spawnPosition;
    #endregion

    /// <summary>
    /// Passed to the respawned cart's UpdateStartPos; it is set only here in Awake, to (-8, 0, 0).
    /// </summary>
    private Vector3 m_previousStartPosition;
    public enum GameState
    {
        start,
        run,
        rocket,
        pause,
        death,
        continueState,
        end,
    }

    public void Awake()
    {
        m_instance = this;
        Data = new StageData();
        // Without saved data the run keeps zero gems and zero big gems. Gems passes through the
        // StageData setter, so a saved count above GEMS_TO_BIG_GEMS is converted here.
        if (Player.LoadedData != null)
            Data.BigGems = Player.LoadedData.BigGems;
        if (Player.LoadedData != null)
            Data.Gems = Player.LoadedData.Gems;
        
        //play music at start
        AudioController.Instance.Play(gameBGM, AudioController.SoundType.Music, 1f, false, false);
        //start game!
        m_state = GameState.start;        
        //start life at initial places
        Data.Life = 1;                                        
        m_previousDistance = Data.Distance;

        // Static fields keep their values across scene loads, so the sector length grown in a
        // previous run is put back to its initial value.
        Controller.SECTOR_LENGHT = Controller.SECTOR_INITIAL_LENGHT;

        m_previousStartPosition = new Vector3(-8, 0, 0); ;
    }

    public void Update()
    {

        // Distance below grows in every state by this scaled delta times SPEED. It adds nothing
        // while timeScale is 0 during pause and countdowns, and nothing after death until run sets
        // SPEED again.
        float delta = Time.deltaTime;
        //update text info
        lblGems.text = Data.Gems.ToString();
        lblMeters.text = Math.Round(Data.Distance, 0).ToString();
        lblBigGems.text = Data.BigGems.ToString();

        //calculate distance traveled
        Data.Distance += delta * Controller.SPEED;

        switch (m_state)
        {
            case GameState.start:                
                break;

            case GameState.rocket:
            case GameState.pause:
            case GameState.continueState:
            case GameState.end:
                break;

            case GameState.run:
                Controller.ROCKET_MODE = false;
                HandleRunState(delta);
                break;
            case GameState.death:
                FlurryManager.Instance.BeginEvent("Death");
                HandleDeathState();
                break;
        }
    }

    /// <summary>
    /// Waits two seconds of real time, which keeps counting while timeScale is 0, then prices a
    /// continue in big gems. Example with SPECIAL_FACTOR 100 and GEMS_TO_BIG_GEMS 50 on the second
    /// continue (ContinueTimes 1): ceiling(100 * 2² / 50) = 8, then 8 - 2 = 6.
    /// </summary>
    private IEnumerator ContinueLogic()
    {
        float time = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - time < 2)
        {
            yield return new WaitForEndOfFrame();
        }
        // Keeps Update in its idle end branch while the offer is open.
        m_state = GameState.end;
        int price = (int)Math.Ceiling((Controller.SPECIAL_FACTOR * Mathf.Pow(ContinueManager.Instance.ContinueTimes + 1, 2)) / Controller.GEMS_TO_BIG_GEMS);
        // Prices above 1 drop by 2, and 1 or less becomes 1, so a raw price of 2 gives 0 and a raw
        // price of 3 gives 1.
        price = price>1 ? price-2 : 1;
        // When the device is offline and the player has too few big gems, the offer is skipped and
        // the run ends at once.
        if (Application.internetReachability == NetworkReachability.NotReachable && price > Data.BigGems)
        {
            GameOverState();
            yield break;
        }
        // The callback's flag picks between a respawn and game over.
        continueManager.Show((e) =>
        {
            if (e)
            {
                StartCoroutine(SpawnMiner());
            }
            else
            {
                GameOverState();
            }

        }, price);
    }

    /// <summary>
    /// Destroys the current cart and spawns a new one from the mineCart prefab, one unit above the
    /// first rail, or at spawnPosition when there is no rail, then restores one life. After the
    /// two-second real-time countdown it makes the cart invulnerable and points the light manager
    /// at the new cart's lights. Only then does it return to run at normal time scale.
    /// </summary>
    private IEnumerator SpawnMiner()
    {
        DestroyImmediate(minerCart);
        if (m_railsSpawnActive)
            RailsManager.Instance.StartSpawn();
        var target = RailsManager.Instance.GetFirstRail();
        if (target == null)
        {

            minerCart = (GameObject)Instantiate(mineCart, new Vector3(spawnPosition.transform.position.x,
                spawnPosition.transform.position.y, 0), Quaternion.identity);
        }
        else
        {
            minerCart = (GameObject)Instantiate(mineCart, new Vector3(target.position.x, target.position.y + 1, 0), Quaternion.identity);
        }
        Data.Life = 1;
        CountDown.Instance.StartCountDown();
        float time = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - time < 2)
        {
            yield return new WaitForEndOfFrame();
        }
        minerCart.GetComponent<MinecarScript>().SetInvunerable();
        minerCart.GetComponent<MinecarScript>().UpdateStartPos(m_previousStartPosition);
        lightManager.carLight = null;
        lightManager.carLight = minerCart.transform.GetComponentsInChildren<Light>();
        // The new lights start at intensity 8 and disabled, and the light manager's TurnOff is
        // applied again when the sector is dark.
        foreach (Light l in lightManager.carLight)
        {
            l.intensity = 8;
            l.gameObject.SetActive(false);
        }
        if (lightManager.IsDark)
            lightManager.TurnOff();
        m_state = GameState.run;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Runs on the first death frame. Leaving death at once keeps the event and the coroutine from
    /// repeating, and the rail spawn flag is stored before spawning is stopped.
    /// </summary>
    private void HandleDeathState()
    {
        m_state = GameState.continueState;
        m_railsSpawnActive = RailsManager.Instance.RailsSpawnActive;
        RailsManager.Instance.StopSpawn();
        StartCoroutine(ContinueLogic());
    }

    /// <summary>
    /// Merges the run into saved data after LoadUserData reloads it. Distance, no-gem distance and
    /// sector keep the best value, ropes add up, and gems and big gems are overwritten, since Data
    /// began from the saved counts in Awake.
    /// </summary>
    private void GameOverState()
    {
        Player.Data = Data;
        if (lightManager.IsDark)
            lightManager.TurnOnScenaryLight();
        Controller.Instance.LoadUserData();
        if (Player.Data.Distance > Player.LoadedData.Distance)
            Player.LoadedData.Distance = Player.Data.Distance;
        if (Player.Data.NoGemsDistance > Player.LoadedData.NoGemsDistance)
            Player.LoadedData.NoGemsDistance = Player.Data.NoGemsDistance;
        if (Player.Data.Sector > Player.LoadedData.Sector)
            Player.LoadedData.Sector = Player.Data.Sector;
        Player.LoadedData.TimesRunned++;
        Player.LoadedData.BigGems = Player.Data.BigGems;
        Player.LoadedData.Gems = Player.Data.Gems;
        Player.LoadedData.Ropes += Player.Data.Ropes;
        Controller.Instance.SaveUserData(Player.LoadedData);        

        //check hight score


        int highScore = Controller.GetHighScore();
        // The high score is stored in PlayerPrefs under HighScore as a whole number, with the
        // fraction of the distance truncated.
        if (Player.LoadedData.Distance > highScore)
        {
            PlayerPrefs.SetInt("HighScore", (int)Player.LoadedData.Distance);
            PlayerPrefs.Save();
        }

        // Invoke counts scaled time, and the delay is DEATH_DELAY times the current timeScale.
        // Setting end keeps Update idle until GameOver runs.
        Invoke("GameOver", Controller.DEATH_DELAY*Time.timeScale);
        m_state = GameState.end;
    }

    /// <summary>
    /// Speed is set again on every run frame from the selected cart: with INITIAL_SPEED 10, a bike
    /// runs at 15, a spaceShip at 17.5 and any other cart at 10.
    /// </summary>
    private void HandleRunState(float deltaTime)
    {
        //player is dead, go to death state
        if (Data.Life <= 0)
        {
            // A speed of zero stops Distance from growing until a respawn returns the game to run.
            Controller.SPEED = Controller.INITIAL_SPEED*0f;
            m_state = GameState.death;
            return;
        }
        else
        {
            if (Controller.SelectedCart() == Controller.Carts.bike)
                Controller.SPEED = Controller.INITIAL_SPEED + (Controller.INITIAL_SPEED * 0.5f);
            else if (Controller.SelectedCart() == Controller.Carts.spaceShip)
                Controller.SPEED = Controller.INITIAL_SPEED + (Controller.INITIAL_SPEED * 0.75f);
            else
                Controller.SPEED = Controller.INITIAL_SPEED;
        }

        // Sector is computed with the current length, which grows after each change, so the result
        // can fall back. The distance-since-change test stops a second change. With initial length
        // 100 and factor 20: at 100 m sector 1 fires and the length becomes 120. At 101 m, 101/120
        // gives sector 0, which differs from 1, but only 1 m has passed. Nothing fires until 240
        // m, when sector 2 appears and 140 m have passed.
        Data.Sector = (int)(Data.Distance / Controller.SECTOR_LENGHT);
		if(Data.Sector != m_previousSector)
        {
            if (Data.Distance - m_previousDistance >= Controller.SECTOR_LENGHT)
            {
                Controller.SECTOR_LENGHT = (Controller.SECTOR_INITIAL_LENGHT + (Data.Sector * Controller.SECTOR_FACTOR));
                m_previousDistance = Data.Distance;                
            
                m_previousSector = Data.Sector;                
                SortSector();                
                RailsManager.Instance.ChangeSector();
            }
        }

        // Accumulates only until the first gem of this run is picked up.
        if (Data.StageGems == 0)
            Data.NoGemsDistance += deltaTime * Controller.SPEED;

        // Counts metres driven while Life is at MAX_LIFE.
        if (Data.Life == Controller.MAX_LIFE)
            Data.MetersFullCart += deltaTime * Controller.SPEED;

    }

    private void GameOver()
    {
        // The power-up flags are static, so they are cleared before the next scene loads.
        Controller.ROCKET_MODE = false;
        Controller.INDESTRUCTIBLE = false;
        Controller.MAGNETIC_ACTIVE = false;
        Time.timeScale = 1;
        DataAnalytics.DistanceTraveled = (int)Math.Round(Player.Data.Distance);
        Application.LoadLevel("GameOver");
    }

    /// <summary>
    /// this function changes all the game logic
    /// depending of sector number
    /// </summary>
    private void SortSector()
    {
        ToastManager.Instance.Show(Localization.Get("Sector") + " " + Data.Sector, 2);

        //change from dark to light
        if (lightManager.IsDark)
        {
            lightManager.TurnOn();
        }
        else
        {
            // A dark sector is always followed by a lit one. From a lit sector, chance runs from 0
            // to 99 and values up to DARK_SECTOR turn the next sector dark, so DARK_SECTOR 30
            // gives 31 chances in 100.
            int chance = UnityEngine.Random.Range(0, 100);
            if (chance <= Controller.DARK_SECTOR)
            {                
                lightManager.TurnOff();
            }
        }
    }

    public void GrabRope()
    {
        Data.Ropes++;
    }

    public void StartGame()
    {
        StartCoroutine(PauseCountDown());
    }

    /// <summary>
    /// Freezes the game for two seconds of real time during the countdown, then resumes at normal
    /// speed in run.
    /// </summary>
    public IEnumerator PauseCountDown()
    {
        CountDown.Instance.StartCountDown();
        Time.timeScale = 0;
        float time = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - time < 2)
        {
            yield return new WaitForEndOfFrame();
        }
        Time.timeScale = 1f;
        m_state = GameState.run;
    }

    public void OnApplicationFocus(bool focusStatus)
    {
        //pause when focus is loost
        if (focusStatus == false)
        {
            PauseGame();
        }
    }

    /// <summary>
    /// this function is called when pause button is pressed
    /// it disables all game components and shows the pause menu
    /// </summary>
    public void PauseGame()
    {
        // Only a running game can pause; during rocket, countdown or death the call is ignored.
        if (m_state != GameState.run)
            return;

        //stop time
        Time.timeScale = 0;

        m_state = GameState.pause;

        //show pause menu
        pauseMenu.SetActive(true);
    }

    /// <summary>
    /// this function adds a gem when it is taken by player
    /// </summary>
    public void AddDiamont()
    {
        // Each gem is worth the current Life, so with Life 2 a pickup adds 2. The Gems setter may
        // already convert an overflow into big gems.
        Data.Gems += Data.Life;
        Data.StageGems += Data.Life;
        DataAnalytics.NumberGems++;
        CheckBigGems();
    }

    public void AddBigGem()
    {
        Data.BigGems++;
        DataAnalytics.NumberBigGems++;
    }

    /// <summary>
    /// Handles the exact-threshold case that the setter leaves alone, and plays a sound. With
    /// GEMS_TO_BIG_GEMS 100, 99 + 1 leaves Gems at 100, so this turns it into one big gem and 0
    /// gems. 99 + 2 = 101 is converted silently by the setter to one big gem and 1 gem.
    /// </summary>
    private void CheckBigGems()
    {
        if (Data.Gems >= Controller.GEMS_TO_BIG_GEMS)
        {
            AudioController.Instance.Play(bigGemReward, AudioController.SoundType.SoundEffect2D, 1f, false, true);
            Data.BigGems++;
            Data.Gems -= (int)Controller.GEMS_TO_BIG_GEMS;
            DataAnalytics.NumberBigGems++;
        }
    }

    /// <summary>
    /// this function handles when the player is attaked by enemies;
    /// this reduces the player life in 1 point
    /// </summary>
    public void TakeHit(int damage)
    {
        // Lowers Life by one per call; HandleRunState sees zero on the next frame spent in run.
        Data.Life--;
    }

    //rocket key controls

    /// <summary>
    /// stops use of rocket;
    /// rocket ends by colliding, by time or by button
    /// </summary>
    public void StopRocket()
    {
        // Returns to run, where Update also keeps ROCKET_MODE false.
        Controller.ROCKET_MODE = false;
        m_state = GameState.run;
    }

    public void UseMagnetic()
    {
        // Power-ups are components on the current cart, so SpawnMiner's DestroyImmediate removes
        // them along with it.
        minerCart.AddComponent<Magnetic>();
    }

    public void UseRocket()
    {
        //rocket controller activates the rockets in the carts
        minerCart.AddComponent<RocketIt>();

        // The rocket state leaves Update idle, so speed, sector and death checks stop until
        // StopRocket, while Distance keeps growing.
        m_state = GameState.rocket;

        Controller.ROCKET_MODE = true;
    }

    public void UseShield()
    {
        minerCart.AddComponent<Shield>();
    }
}

/// <summary>
/// Per-run counters; Gems folds any overflow into BigGems on every assignment.
/// </summary>
public class StageData
{
    private int m_gems;
    public StageData()
    {
        UnlockedCarts = new List<Controller.Carts>();
    }
    public int Life { get; set; }
    public int Sector { get; set; }        
    public int Gems 
    {
        get
        {
            return m_gems;
        }
        set
        {
            // Values above GEMS_TO_BIG_GEMS convert in whole multiples: with GEMS_TO_BIG_GEMS 100,
            // assigning 250 adds 2 big gems and keeps 50. Exactly 100 stays as it is.
            int newValue = value;
            if (newValue > Controller.GEMS_TO_BIG_GEMS)
            {
                BigGems += newValue / (int)Controller.GEMS_TO_BIG_GEMS;
                newValue = newValue % (int)Controller.GEMS_TO_BIG_GEMS;
            }
            m_gems = newValue;
        }
    }
    public int StageGems { get; set;}
    public int Ropes { get; set; }
    public float NoGemsDistance { get; set; }
    public float Distance { get; set;}
    public float MetersFullCart { get; set; }
    public int BigGems { get; set; }
    public int TimesRunned { get; set; }
    public int GuysPicked { get; set; }
    public int ObjectsDodged { get; set; }    
    public int DeathDistance { get; set; }    
    public List<Controller.Carts> UnlockedCarts { get; set; }
}

/// <summary>
/// Static tallies that outlive the run; GameManager fills in the gem, big gem and distance counts.
/// </summary>
public class DataAnalytics
{
    public static string ObjectHited { get; set; }
    public static int NumberMiners { get; set; }
    public static int NumberRopes { get; set; }
    public static int NumberGems { get; set; }
    public static int NumberBigGems { get; set; }
    public static int DistanceTraveled { get; set; }    
    public static bool IsDarkSector { get; set; }
    public static int LowestFPS { get; set; }
    public static int HighestFPS { get; set; }
    public static int DarkZoneFPS { get; set; }
    public static int VineZoneFPS { get; set; }
    public static int PlayerKilledFPS { get; set; }
    public static string FirstElementClicked { get; set; }
}
