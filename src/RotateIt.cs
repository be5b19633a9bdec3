using UnityEngine;

public class RotateIt : MonoBehaviour {

    public float velocidade;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so speed stays in degrees per
        // second.
        transform.eulerAngles += Vector3.up * velocidade * Time.deltaTime;   
	}
}
