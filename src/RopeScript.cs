/*
 * A vine that drifts left by Velocity each physics step while Move is set. On start it gives its
 * pieces random sprites and mirroring, and it deactivates itself when it touches an End trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RopeScript : MonoBehaviour {

    public bool Move = true;

    public float Velocity
    {
        get;
        set;
    }

	// Use this for initialization
	void Start () 
    {	
        foreach(var st in this.transform.GetComponentsInChildren<SpriteRenderer>())
		{
				// The piece named cipoFim keeps its sprite and orientation.
				if(st.transform.name != "cipoFim")
				{
					Random.seed ++;
					// A roll of 60 picks cipo2 and, being even, also mirrors the piece; rolls of
					// 25 or less keep the current sprite.
					int _rd = Random.Range(0,100);
					int _index = 0;
					if(_rd > 75){
						_index = 1;
					}
					else if(_rd > 50){
						_index = 2;
					}
					else if(_rd > 25){
						_index = 3;
					}

					if(_index != 0)
						StartCoroutine(LoadSprite(st, _index));
					if(_rd %2 == 0)
						st.transform.localScale = new Vector3(-st.transform.localScale.x,st.transform.localScale.y,st.transform.localScale.z);

				}
		}
	}

	IEnumerator LoadSprite(SpriteRenderer s,int index){
		// Waits one frame before it loads the sprite.
		yield return true;
		s.sprite =  Resources.Load<Sprite>("Sprites/Corda/cipo"+index);
	}  

	void FixedUpdate () 
    {
        if (Move)
        {
            transform.position -= Vector3.right * Velocity;
        }
	}
 
    void OnTriggerEnter2D(Collider2D col)
    {
        if(col.transform.tag == "End"){
	           gameObject.SetActive(false);
	    }
	}

    public void ActivateTrails()
    {
        var trails = transform.GetComponentsInChildren<TrailRenderer>();

        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].enabled = true;
        }
    }

}
