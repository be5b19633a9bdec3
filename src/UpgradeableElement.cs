/*
 * Keeps an upgradeable item's state, remaining value and upgrade index in PlayerPrefs under keys
 * built from ItemName, and loads them in Awake. UpgradeClick adds Time.deltaTime each time it is
 * called. Once the hold passes two seconds in the upgrade state, the GemSender starts sending
 * toward this transform. ReleaseUpgrade resets the hold and stops sending.
 */
using Velvetra.Game.CaveCoasterScore;
using UnityEngine;

public class UpgradeableElement : MonoBehaviour {
    private enum State
    {
        locked,
        unlock,
        upgrade
    }
    private State _state;

    private GemSender _gemSender;
    
	public int[] ChanceToAppear;
	public int[] Values;

	public string ItemName;
    
	private float _time;
	private int _valueRemaining;
	private int _upgradeIndex;

	public void Awake() {
	    _gemSender = FindObjectOfType<GemSender>();
	    LoadPlayerPrefs();
	}

    public void UpgradeClick() {
        switch(_state) {
            case State.locked:
                break;
            case State.unlock:
                break;
            case State.upgrade:
                // Sending starts once per hold, so gems leave one per TimePerGem.
                if ((_time += Time.deltaTime) > 2 && !_gemSender.Sending)
                {
                    _gemSender.Target = gameObject.transform;
                    _gemSender.StartSending();
                }
                break;
        }
    }
    
    public void ReleaseUpgrade() {
        // A short press, under two seconds, shows the how-to-upgrade message. Outside the upgrade
        // state _time stays 0, so nothing appears.
        if (_time > 0 && _time < 2) {
            Controller.Instance.ShowMessageBox(Localization.Get("HowToUpgrade"), Localization.Get("SpendGems"), OnClick);
        }
        _time = 0;
        _gemSender.StopSending();
    }

    private void OnClick()
    {
        Controller.Instance.HideMessageBox();
    }
	
	/// <summary>
	/// Stores current variables on PlayePrefs
	/// </summary>
	private void SavePP()
	{	
		// The index is clamped before the lookup. For example, index 0 clamps to 0, and index 5
		// with three entries reads entry 2.
		PlayerPrefs.SetInt( ItemName + "Value", ChanceToAppear[Mathf.Clamp(_upgradeIndex - 1,0,ChanceToAppear.Length-1)] );
		PlayerPrefs.SetInt( ItemName + "Remaining", _valueRemaining);
		PlayerPrefs.SetInt(ItemName, (int) _state);
		PlayerPrefs.SetInt(ItemName + "UIndex", _upgradeIndex);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Loads current variables from PlayerPrefs
	/// </summary>
	private void LoadPlayerPrefs()
	{
		
		// Each missing key is written with its default: locked state, Values[0] as remaining,
		// index 0 and timer 0. A missing Remaining key therefore requires Values to have at least
		// one entry.
		if ( PlayerPrefs.HasKey( ItemName ) )
			_state = (State) PlayerPrefs.GetInt(ItemName);
		else {
		    PlayerPrefs.SetInt( ItemName, 0 );
			_state = State.locked;
		}
		
		if ( PlayerPrefs.HasKey( ItemName + "Remaining" ) )
			_valueRemaining = PlayerPrefs.GetInt( ItemName + "Remaining" );
		else
		{
			PlayerPrefs.SetInt( ItemName + "Remaining", Values[0] );
			_valueRemaining = Values[0];
		}
		
		if ( PlayerPrefs.HasKey( ItemName + "UIndex" ) )
			_upgradeIndex = PlayerPrefs.GetInt( ItemName + "UIndex" );
		else
		{
			PlayerPrefs.SetInt( ItemName + "UIndex", 0 );
			_upgradeIndex = 0;
		}
		
		if ( !PlayerPrefs.HasKey( ItemName + "Timer" ) )
			PlayerPrefs.SetFloat( ItemName + "Timer", 0 );
	}
}
