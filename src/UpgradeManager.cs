/*
 * Copies the player's gem and big-gem counts into two labels every frame, so both labels follow
 * any change at once.
 */
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;

public class UpgradeManager : MonoBehaviour 
{
	public UILabel NormalGemQtt;
	public UILabel StarGemQtt;
	
	public void Start() {
	    
	}
	
	public void Update() {
	    NormalGemQtt.text = Player.LoadedData.Gems.ToString();
	    StarGemQtt.text = Player.LoadedData.BigGems.ToString();
	}
}
