/*
 * Shows the one miner figure that matches a life count and hides the rest; at MAX_LIFE it leaves
 * the figures as they are.
 */
using UnityEngine;

public class MinerOnRail : MonoBehaviour {
   	public GameObject[] _miners;
	SpriteRenderer _sr;

	public void LoadGuy(int life){
		if(GameManager.Instance.Data.Life == Controller.MAX_LIFE  ){
		}

		if(life == Controller.MAX_LIFE) {
		return;
		}

		HideMiners();

		// Life 2 shows _miners[1]; life 0, or a count past the array, leaves every figure hidden.
		if(_miners.Length > life - 1 && life > 0)
			_miners[life - 1].SetActive(true);
	}

	private void HideMiners(){
		for(int i = 0; i < _miners.Length; i++) {
			_miners[i].SetActive(false);
		}
	}

}
