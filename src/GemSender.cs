/*
 * Spawns a diamond prefab at this object's position every TimePerGem seconds while Sending is
 * true, plays the pickup sound, and sends the diamond toward Target through an added MoveTo with
 * fixed speed, range and slow-down settings. Both StartSending overloads prime the timer so the
 * first gem appears on the next frame; StopSending only halts new spawns.
 */
using UnityEngine;

public class GemSender : MonoBehaviour {

	public float TimePerGem; // Tempo em segundos para sair um gem.

	private float _timer;

	public bool Sending = false;

	public Transform Target;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Sending)
		{
			if((_timer+=Time.deltaTime)>TimePerGem){
				_timer = 0f;

				var gem = Instantiate(Resources.Load("Prefabs/Diamond"),transform.position,Quaternion.identity) as GameObject;
                SoundManager.AddSound("Sounds/som_pega_diamates", gameObject, false, 0.4f, true);
				var move = gem.AddComponent<MoveTo>();
				move.Target = Target;
				move.InitialVelocity=0.2f;
				gem.transform.localScale= new Vector3(0.5f,0.5f,1f);
				gem.GetComponent<SpriteRenderer>().sortingOrder =0;

				move.MaxRange= 2f;
				move.Effect= true;
				move.Desacceleration=0.03f;
				move.MinVelocity=0.05f;
			}
		}
	}

	public void StartSending(){
		_timer = TimePerGem;
		Sending = true;
	}


	public void StartSending(Transform target)
	{
		_timer = TimePerGem;
		Sending = true;
		Target = target;
	}
	public void StopSending()
	{
		Sending = false;
	}
}
