/*
 * Scrolls the object left on each unpaused frame at 1.1 times Controller.SPEED, using a transform
 * cached in Start.
 */
using UnityEngine;

public class Moveable : MonoBehaviour
{
	#region Attributes
	Transform m_transform;
	#endregion
	
	#region Methods
	public void Start()
	{
		m_transform = transform;
	}
	
	void Update()
	{
		if(Time.timeScale > 0)
			m_transform.position -= Vector3.right * (Controller.SPEED * 1.1f * Time.deltaTime);
	}
	#endregion
}
