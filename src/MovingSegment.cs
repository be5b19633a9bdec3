/*
 * Moves the object between MinY and MaxY by setting its 2D body's vertical velocity, and turns
 * around only after a bound is crossed.
 */
using UnityEngine;

public class MovingSegment : MonoBehaviour 
{
	public float MaxY;
	public float MinY;

	private float _velocity;
	private int _dir;

	void Start ()
	{
		if(this.transform.position.y == MaxY)
		{
			_dir = -1;
		}
		else
		{
			_dir = 1;
		}

		_velocity = 0.1f;

	}

	void Update()
	{
		if(this.transform.position.y > MaxY)
		{
			_dir = -1;
		}
		else if(this.transform.position.y < MinY)
		{
			_dir = 1;
		}

		if(rigidbody2D == null) this.gameObject.AddComponent<Rigidbody2D>();

		// 0.1 * 20 gives a vertical speed of 2 units per second.
		rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, _velocity*_dir*20);
	} 
}
