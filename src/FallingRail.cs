/*
 * Makes a rail segment wait an optional delay, then jitter vertically around its start height,
 * then drop under 2D physics with a sound. Update runs two phases off one timer. The delay phase
 * counts up to DelayTime and resets the timer. The active phase counts to maxTime, while
 * shakeTimer separately drives the jitter.
 */
using UnityEngine;

public class FallingRail : BaseMono 
{
    float timer;
    float maxTime;

    float shakeTimer;
    float shakeMaxTime;
    float startPos;

    private bool _delaying;

    private bool falling;

    public float DelayTime;

	// Use this for initialization
	void Start () 
    {
        _delaying = false;
        falling = false;
		timer = 0;
        shakeTimer = 0;
        shakeMaxTime = 0.3f;
        // The rail shakes from 0.3 s and falls at 1 s.
        maxTime = 1;
        startPos = transform.localPosition.y;
        // Any non-zero DelayTime enters the delay phase, even a negative one. A negative delay
        // ends on the first frame, because the timer exceeds it at once.
        if(DelayTime != 0)
        {
            _delaying = true;
        }
        
	}
	
	// Update is called once per frame
	void Update () {
        if (_delaying)
        {
            timer += Time.deltaTime;
            if(timer > DelayTime)
            {
                timer = 0;
                _delaying = false;
            }
        }
        else
        {
            timer += Time.deltaTime;
            if (timer > this.maxTime && !falling)
            {
                timer = 0;
                falling = true;
                // A Rigidbody2D is added if missing, then made dynamic, and the collider is turned
                // off so the rail falls freely. Setting falling stops this branch and the shaking
                // from running again.
                if(this.rigidbody2D == null)
                {
                    this.gameObject.AddComponent<Rigidbody2D>();
                }
                this.rigidbody2D.isKinematic = false;
                this.rigidbody2D.gravityScale = 1;
                this.collider2D.enabled = false;

                //adiciona som de carrinho caindo no trilho no script de som
                SoundManager.AddSound("Sounds/carrinho_cai_trilho", gameObject, false, .4f, true);
            }
           
            if(!falling)
            {
                shakeTimer += Time.deltaTime;
                if(shakeTimer > shakeMaxTime)
                {
                    // Keeps x and offsets y from startPos by up to ±0.15. The two-argument Vector3
                    // constructor sets z to 0.
                    T.localPosition = new Vector3(T.localPosition.x, startPos + Random.Range(-0.15f, 0.15f));
                }
            }
        }
	}
}
