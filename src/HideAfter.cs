/*
 * Deactivates its GameObject the given number of seconds after Awake.
 */
using UnityEngine;

public class HideAfter : MonoBehaviour {

    public float seconds;

	// Use this for initialization
	void Awake () {
        Invoke("Hide", seconds);
	}
	
    void Hide()
    {
        gameObject.SetActive(false);
    }
}
