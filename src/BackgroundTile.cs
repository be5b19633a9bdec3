/*
 * Caches a child Light on wake; ChangeTile gives the tile a random sprite and resets its local
 * position.
 */
using UnityEngine;

public class BackgroundTile : MonoBehaviour {
	public Light Lampiao{get; set;}
	public Sprite[] backgroundSprites;

	void Awake(){
		Lampiao = this.transform.GetComponentInChildren<Light>();
	}

	public void ChangeTile(){
		this.transform.GetComponentInChildren<SpriteRenderer>().sprite =  backgroundSprites[Random.Range(0, backgroundSprites.Length)];
		this.transform.transform.localPosition = new Vector3 (1.5f, 1.5f, 0);
		// Reseeds the shared Random after each pick.
		Random.seed++;
	}

}
