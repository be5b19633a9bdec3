/*
 * Every 0.3 seconds, turns on GoToPlayer for each Diamond-tagged collider on layerMask within
 * MAGNET_DISTANCE of this object.
 */
using UnityEngine;

public class PassiveMagnet : MonoBehaviour 
{
  
	public LayerMask layerMask;
  	float delay = 0.3f;

  	// Use this for initialization
	public void Start () 
	{
	  	Invoke("MagnetGems",delay);
	}
    
    private void MagnetGems()
	{
		// It is rescheduled before the scan, so the polling keeps repeating.
		Invoke("MagnetGems",delay);
		var coliders = Physics2D.OverlapCircleAll(transform.position, Controller.MAGNET_DISTANCE, layerMask);
		foreach (var c in coliders) 
		{
			if(c.tag.Equals("Diamond"))
			{
				c.GetComponent<GoToPlayer>().enabled = true;
			}
		}
	}

}
