/*
 * Hides the assigned component and game object at start, then turns both back on if any listed
 * PlayerPrefs key holds the integer 1.
 */
using UnityEngine;

public class ActivateIfPP : MonoBehaviour {

	public MonoBehaviour Component;
	public GameObject GameObj;
	public string[] PlayerPrefsFields;

	// Use this for initialization
	void Start () 
	{
		if (Component)
			Component.enabled = false;
		if (GameObj)
			GameObj.SetActive (false);

		for (int i = 0; i < PlayerPrefsFields.Length; i++)
		{
			if (PlayerPrefs.HasKey(PlayerPrefsFields[i]) && PlayerPrefs.GetInt(PlayerPrefsFields[i]) == 1)
			{
				if (Component)
					Component.enabled = true;
				if (GameObj)
					GameObj.SetActive (true);
			}
		}	
	}
}
