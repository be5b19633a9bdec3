/*
 * Drives one upgradable shop entry through three child states, Locked, Unlock and Upgrade, indexed
 * 0 to 2 by _actualState. Start caches the children, hooks FadeFunction to the FadeGuy's halfway
 * point, and loads the state, remaining cost, upgrade index and timer from PlayerPrefs keys built
 * from ItemName. ActiveState then shows the matching child and moves Locked to Unlock once
 * JewelToUnlock reports Unlocked. Each FadeFunction call moves Unlock to Upgrade or refreshes the
 * upgrade price and progress frame, and OnRelease writes the state back through SavePP.
 */
using Velvetra.Game.CaveCoasterScore;
using UnityEngine;

public class UpgradableItem : MonoBehaviour
{
    public string ItemName;

    private GameObject[] _states;
    private TextMesh _price, _level;
    private AnimatedSprite _progress;
    public int[] Values;
    public bool[] Alvinex;
    public int[] ChanceToAppear;
    public JewelScript JewelToUnlock;
    public float TimeToUpgrade;
    /// <summary>
    /// A _valueRemaining of 0 means nothing has been paid yet, so the full Values entry applies as
    /// the cost.
    /// </summary>
    private int _valueRemaining, _startDiamonds;

    private int _actualState = 0;
    private float _timer = 0;
    private float _pressMinTime;
    private float _pressTimer;

    private int _upgradeIndex;
    private int _upgradeCost;
    public TextMesh Diamonds;

    private FadeGuy _fadeGuy;

    private bool _lastPressingState;

    public void Start()
    {
        _popped = false;
        _pressMinTime = 0.5f;
        _pressTimer = 0.0f;
        _gemSender = FindObjectOfType<GemSender>();
        // SpritesToReplace needs at least one element, and the FadeGuy, Locked, Unlock and Upgrade
        // children must exist, or Start throws.
        _originalSprite = SpritesToReplace[0].GetComponent<SpriteRenderer>().sprite;
        //Find child object
        _fadeGuy = transform.FindChild("FadeGuy").GetComponent<FadeGuy>();
        _fadeGuy.OnHalfWay = FadeFunction;
        string[] names = { "Locked", "Unlock", "Upgrade" };
        _states = new GameObject[3];
        // Loading must come before ActiveState, which reads _actualState.
        LoadPlayerPrefs();
        //For each object accordingly by name, get its GameObject
        for (int i = 0; i < names.Length; i++)
        {
            _states[i] = transform.FindChild(names[i]).gameObject;
        }
        ActiveState();
    }

    private void SavePP()
    {
        // Saves the ChanceToAppear entry for the previous upgrade, clamped to the array:
        // _upgradeIndex 0 or 1 saves ChanceToAppear[0], and 3 saves ChanceToAppear[2] when that
        // element exists.
        PlayerPrefs.SetInt(ItemName + 
            "Value", ChanceToAppear[Mathf.Clamp(_upgradeIndex-1,0,ChanceToAppear.Length-1)]);
        PlayerPrefs.SetInt(ItemName + "Remaining", _valueRemaining);
        PlayerPrefs.SetInt(ItemName, _actualState);
        PlayerPrefs.SetInt(ItemName + "UIndex", _upgradeIndex);
        // Diamonds.text must parse as an int, or int.Parse throws and nothing after it is saved.
        PlayerPrefs.SetInt("Diamonds", int.Parse(Diamonds.text));
        PlayerPrefs.SetFloat(ItemName + "Timer", _timer);
        PlayerPrefs.Save();
    }
	
    private void LoadPlayerPrefs()
    {
        //If it exists, load it
        if (PlayerPrefs.HasKey(ItemName))
        {
            _actualState = PlayerPrefs.GetInt(ItemName);
        }
        else
        {
            //If not create it
            PlayerPrefs.SetInt(ItemName, 0);
            _actualState = 0;
        }
        //If player prefs exists, load it
        if (PlayerPrefs.HasKey(ItemName + "Remaining"))
        {
            _valueRemaining = PlayerPrefs.GetInt(ItemName + "Remaining");
        }
        else
        {
            // A first load seeds the stored Remaining key with Values[0] but keeps _valueRemaining
            // at 0, which InitializeUpgrade treats as the full cost.
            PlayerPrefs.SetInt(ItemName + "Remaining", Values[0]);
            _valueRemaining = 0;
        }
        //If player prefs exists, load it
        if (PlayerPrefs.HasKey(ItemName + "UIndex"))
        {
            _upgradeIndex = PlayerPrefs.GetInt(ItemName + "UIndex");
        }
        else
        {
            PlayerPrefs.SetInt(ItemName + "UIndex", 0);
            _upgradeIndex = 0;
        }
        if(!PlayerPrefs.HasKey(ItemName + "Timer"))
        {
            PlayerPrefs.SetFloat(ItemName + "Timer", 0.0f);
        }
        _timer = PlayerPrefs.GetFloat(ItemName + "Timer");

    }

    private void InitializeUpgrade()
    {
        _progress = gameObject.transform.GetComponentInChildren<AnimatedSprite>();
        _progress.renderer.enabled = false;
        //If the index is valid, get the value remaining and make it pulse, else
        //says max
        if (_upgradeIndex < Values.Length)
        {
            //If value remaining is 0, get BaseValue
            if(_valueRemaining == 0)
            {
                _upgradeCost = Values[_upgradeIndex];
            }
            else
            {
                //get value remaining
                _upgradeCost = _valueRemaining;
                // Maps the paid share to a frame: with a cost of 100, 40 remaining and 11 frames,
                // (100 - 40) / 100 = 0.6 and Lerp(0, 10, 0.6) = 6.
                _progress.Index = (int) Mathf.Lerp(0, _progress.NumberOfFrames-1, (Values[_upgradeIndex] - _valueRemaining) / (float)Values[_upgradeIndex]);
                _progress.GetComponent<SpriteRenderer>().enabled = true;
            }
            _price.text = _upgradeCost.ToString();
        }
        else
        {
            _price.text = "MAX";
        }
        
        // Example: _upgradeIndex 3 shows level 2.
        _level.text = (_upgradeIndex - 1).ToString();
    }

    public void ActiveState()
    {
        //If it's at locked state and the jewel is unlocked, passes to the next state
        if (_actualState == 0 && JewelToUnlock.Unlocked())
        {
            // Only the Locked to Unlock step happens here; Unlock to Upgrade goes through
            // FadeFunction.
            _actualState = 1;
            PlayerPrefs.SetInt(ItemName, _actualState);
        }
        //SetActiveState to base state
        for (int i = 0; i < _states.Length; i++)
        {
            _states[i].SetActive(false);
        }
        // _actualState must be 0, 1 or 2 to index _states.
        _states[_actualState].SetActive(true);
        //If this state is the unlock state, get the right price
        if (_actualState == 1)
        {
            _price = _states[_actualState].transform.Find("Price").GetComponent<TextMesh>();
        }
        if (_actualState == 2)
        {
            _price = _states[_actualState].transform.Find("Pivo2/Price").GetComponent<TextMesh>();
        }
        // The level label is looked up in every state, so the Upgrade child must keep Pivo/Level
        // even while it is hidden.
        _level = transform.FindChild("Upgrade/Pivo/Level").GetComponent<TextMesh>();
        switch (_actualState)
        {
            case 1:
                _price.text = Values[0].ToString();
                break;
            case 2:
                InitializeUpgrade();
                break;
        }
    }
	
	
    protected void Action()
    {
	
    }

    public void OnPress()
    {
        if (_actualState == 2)
        {
            // Takes a snapshot of the diamond count at press time, only in the Upgrade state.
            _startDiamonds = int.Parse(Diamonds.text);
        }
    }

    protected void OnRelease()
    {
	    SavePP();
    }

    private void FadeFunction()
    {
        //If it's the unlocking state, passes to the upgrade NGUI
        if (_actualState == 1)
        {
            _actualState++;
            // ActiveState switches to the Upgrade child and its price label before
            // InitializeUpgrade fills it in.
            ActiveState();
            InitializeUpgrade();
        }
        else if (_actualState == 2)
        {
            InitializeUpgrade();
        }
    }










    //New upgrade scripts
    public Sprite AlternativeSprite;
    private Sprite _originalSprite;
    public GameObject[] SpritesToReplace;

    private GemSender _gemSender;
    /// <summary>
    /// Because this is static, the popup flag is shared by every UpgradableItem, and each Start
    /// resets it.
    /// </summary>
    private static bool _popped;
    public GameObject _popUp;

    private void PopUp()
    {
        _popped = true;
        _popUp.SetActive(true);
    }

    private void PopDown()
    {
        _popped = false;
        _popUp.SetActive(false);
    }
}
