/*
 * A rolling rock whose behaviour comes from its type. SetType sets bounce, friction, spin and a
 * horizontal speed value, and the contact handlers act on them. Low and High rocks play a rail
 * sound on up to five segment contacts, counted across triggers and collisions together. A rail
 * destroyer knocks loose the segment it touches and gets pushed upward. Touching an End trigger
 * deactivates the rock.
 */
using UnityEngine;

public class RockScript : BaseMono {
    public RockTypeEnum RockType;
    private float _xVel;
    private float _zRot;
    public AudioClip railsCollision;

    private int _railsTouched;
    private Moveable m_moveable;
    private PhysicsMaterial2D _material;

	// Use this for initialization
	void Start () {
        _railsTouched = 0;
        Random.seed++;
    }
    
    /// <summary>
    /// Clears the rail-touch count and builds a new physics material for every type change,
    /// destroying the one built before.
    /// </summary>
    public void SetType(RockTypeEnum newType)
    {
        _railsTouched = 0;
        RockType = newType;
        // A new material is built on each call; it is assigned before the previous one is
        // destroyed, so the collider is never left holding a destroyed material.
        PhysicsMaterial2D mat = new PhysicsMaterial2D("bla");
        
        switch (RockType)
        {
           
           case RockTypeEnum.RailDestroyer:
                mat.bounciness = 0f;
                _xVel = -7f;
                // Only this type sets gravityScale, so Low and High keep whatever scale the body
                // already had.
                rigidbody2D.gravityScale = 3;
                _zRot = 200;
                break;
            
            case RockTypeEnum.Low:
                mat.bounciness = 0.7f;_xVel = -15f;
                
                _zRot = 200;
                break;

            case RockTypeEnum.High:
                mat.bounciness = 0.3f;
                mat.friction = .5f;_xVel = -15;
                _zRot = 200;
                break;
        }

         collider2D.sharedMaterial = mat;
        if (_material != null)
            Destroy(_material);
        _material = mat;
        
    }
    
    private void FixedUpdate()
    {
        // Spins at _zRot degrees per second, which SetType sets to 200 for each of its types.
        T.Rotate(Vector3.forward * _zRot * Time.deltaTime);
    }
    
    private void OnTriggerEnter2D(Collider2D col)
    {   
        switch (col.tag)
        {
            case "Segment":
                switch (RockType)
                {
                    case RockTypeEnum.High:

                        // _railsTouched is cleared only by Start and SetType, so at most five
                        // sounds play per type assignment.
                        if (_railsTouched < 5)
                        {
                            _railsTouched++;
                            AudioController.Instance.Play(railsCollision, AudioController.SoundType.SoundEffect2D);
                        }
                            
                        break;

                    case RockTypeEnum.Low:

                        if (_railsTouched < 5)
                        {
                            _railsTouched++;
                            AudioController.Instance.Play(railsCollision, AudioController.SoundType.SoundEffect2D);
                        }

                        break;

                    case RockTypeEnum.RailDestroyer:

                        // Makes the touched segment solid and dynamic with normal gravity so that
                        // it drops, then pushes the rock up; -_xVel is 7 for this type.
                        col.transform.GetComponent<PolygonCollider2D>().isTrigger = false;
                        col.transform.rigidbody2D.isKinematic = false;
                        col.transform.rigidbody2D.gravityScale = 1f;
                        rigidbody2D.AddForce(Vector2.up * -_xVel);
                        break;
                }
                break;
            case "End":
                // The rock is deactivated, not destroyed, so the object and the references to it
                // stay valid.
                gameObject.SetActive(false);
                break;
        }

        
    }

    private void OnCollisionEnter2D(Collision2D col)
    {

        // Counts the same way as the trigger path; rail destroyers do nothing on a solid
        // collision.
        switch (col.transform.tag)
        {
            case "Segment":
                switch (RockType)
                {
                    case RockTypeEnum.High:

                        if (_railsTouched < 5)
                        {
                            _railsTouched++;
                            AudioController.Instance.Play(railsCollision, AudioController.SoundType.SoundEffect2D);
                        }

                        break;

                    case RockTypeEnum.Low:

                        if (_railsTouched < 5)
                        {
                            _railsTouched++;
                            AudioController.Instance.Play(railsCollision, AudioController.SoundType.SoundEffect2D);
                        }

                        break;

                    case RockTypeEnum.RailDestroyer:

                        break;
                }
                break;
        }
    }

}
