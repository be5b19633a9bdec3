using UnityEngine;

public class SpriteByLanguage : MonoBehaviour 
{
	/// <summary>
	/// Public array, so it is filled in the inspector for each instance.
	/// </summary>
	public Sprite[] Sprites;
	// Use this for initialization
	void Start () 
	{
		
	}
}
