/*
 * Shows the PlayerPrefs integer stored under Key in the UILabel, first saving 0 if the key is
 * absent.
 */
using UnityEngine;

public class PPIntToText : MonoBehaviour {
	public string Key;

	void Awake ()
	{
		Load ();
	}

	public void Load()
	{
		if (!PlayerPrefs.HasKey (Key)) {
			PlayerPrefs.SetInt (Key, 0);
		}
		GetComponent<UILabel>().text = PlayerPrefs.GetInt (Key).ToString ();
	}
}
