/*
 * Adding this component starts a rocket boost on the cart. Awake makes the cart indestructible,
 * zeroes gravity and velocity on the body and both wheels, blocks jumping and sets the speed to
 * three times MAX_SPEED. FixedUpdate raises the cart toward MaxY. When the level-based time runs
 * out, it restores gravity, gives jumping back and removes the booster and itself.
 */
using UnityEngine;

public class RocketIt : MonoBehaviour {


	float m_timer;
	float _maxTime;
	public float MaxY = 7.5f;
	float _vel;
	float _initialVel;
	float m_maxSpeed = 0f;
	float _startPos;

	GameObject _booster;

	private float m_speed;
	private Rigidbody2D m_rigidBody2D;
	private Transform m_transform;
	private MinecarScript m_miner;
	private Rigidbody2D frontWheel;
	private Rigidbody2D backWheel;
	
	// Use this for initialization
	void Awake () 
	{
	    Controller.INDESTRUCTIBLE = true;
	    m_rigidBody2D = rigidbody2D;
		m_transform = transform;

	    m_rigidBody2D.gravityScale = 0;
	    m_rigidBody2D.velocity = Vector2.zero;

	    // Expects child objects at Rodas/Front and Rodas/Back that carry 2D bodies.
	    frontWheel = m_transform.FindChild("Rodas/Front").rigidbody2D;
		frontWheel.gravityScale = 0;
		frontWheel.velocity = Vector2.zero;

	    backWheel = m_transform.FindChild("Rodas/Back").rigidbody2D;
	    backWheel.gravityScale = 0;
	    backWheel.velocity = Vector2.zero;

		m_miner = GetComponent<MinecarScript>();
		
		m_miner.JumpBend();
		m_miner.CanJump = false;
		m_miner.Grounded = false; 
		 
		_maxTime = Controller.Instance.CalculateTime(Controller.Specials[SpecialsType.Rocket].CurrentLevel);
		 
		m_timer = 0;

		m_maxSpeed = Controller.MAX_SPEED *3;
	  	Controller.SPEED = m_maxSpeed;
		_startPos = m_transform.position.y;
		_booster	= Instantiate(Resources.Load("Prefabs/Turbo")) as GameObject;
	}
	
	void FixedUpdate () {
		
		_booster.transform.position = transform.FindChild("BoosterSpot").position;
		
		// Climbs 3 units per second, so from y 1.5 it reaches 7.5 after two seconds; it stops
		// climbing at the first step at or above MaxY.
		if(_startPos < MaxY) _startPos += Time.deltaTime*3;
    	m_transform.position = new Vector3(m_transform.position.x, _startPos, m_transform.position.z);
    	
    	if((m_timer+=UnityEngine.Time.deltaTime) >= _maxTime) 
    	{
    	 	Controller.INDESTRUCTIBLE = false;

    	 	if (frontWheel != null && backWheel != null && m_rigidBody2D != null)
    	 	{
    	 	    // The wheels get 0.5 gravity and the body 2, so the cart falls again.
    	 	    frontWheel.gravityScale = .5f;
    	 	    backWheel.gravityScale = .5f;
    	 	    m_rigidBody2D.gravityScale = 2;
    	 	}
    	 	
			GameManager.Instance.StopRocket();
			
			m_miner.CanJump = true;
			m_miner.PrepareJump();
            m_miner._jumping = true;
            Destroy(_booster);
            Destroy(this);
	    }
	}
}
