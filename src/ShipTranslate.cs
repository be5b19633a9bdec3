/*
 * Bobs the object vertically between Amplitude below and above its starting local position. A
 * timer swings back and forth between 0 and TranslateTime to drive the movement.
 */
using UnityEngine;

public class ShipTranslate : MonoBehaviour {

	public float TranslateTime;
	public float Amplitude;

	private Vector3 _startPos;

	private float _timer;

	private int dir;

	// Use this for initialization
	void Start () {
		dir=1;
		_startPos = transform.localPosition;
		// Starting halfway puts the object at its start position first.
		_timer = TranslateTime/2;
	}
	
	// Update is called once per frame
	void Update () {
		var nextVal = Time.deltaTime*dir;
		// Reverses direction before a step would pass either end of the range.
		if(_timer+nextVal<0||_timer+nextVal>TranslateTime)
		{
			dir*=-1;
		}

		_timer += Time.deltaTime*dir;
		transform.localPosition = new Vector3(transform.localPosition.x,Vector3.Lerp(_startPos - Vector3.up * Amplitude,
		                                                                             _startPos + Vector3.up * Amplitude,_timer/TranslateTime).y,
		                                      transform.localPosition.z);
	}
}
