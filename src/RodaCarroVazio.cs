using UnityEngine;

public class RodaCarroVazio : MonoBehaviour 
{
	Vector3 lastPos;

	public Transform CompareTarget;
	// Use this for initialization
	void Start () 
	{
	   lastPos = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {
		// Spins 12 degrees per frame while the target's local position changes, and stops once it
		// holds still.
		if(lastPos != CompareTarget.localPosition)
		this.transform.Rotate(Vector3.forward * -12);
		lastPos = CompareTarget.localPosition;
	}
}
