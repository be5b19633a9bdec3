/*
 * Picks a random sprite on Awake for either a UI2DSprite or a SpriteRenderer; Sprites needs at
 * least one entry.
 */
using UnityEngine;

public class RandomSprite : MonoBehaviour 
{
	#region Attributes
	public Sprite[] Sprites;
	public bool nguiSprite;
	#endregion
	// Use this for initialization
	void Awake () 
	{
		Random.seed++;
		if(nguiSprite)
		{
			GetComponent<UI2DSprite>().sprite2D = Sprites[Random.Range(0,Sprites.Length)];
		}
		else
		{
			GetComponent<SpriteRenderer>().sprite = Sprites[Random.Range(0,Sprites.Length)];
		}
	}
}
