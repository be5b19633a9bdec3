/*
 * Drives the player's cart: it turns taps into jumps and double jumps, reacts to pickups and
 * hazards through trigger and collision callbacks, tracks lives and invulnerability, and breaks
 * the cart apart on death. Update does nothing while time is frozen or the GameManager is outside
 * the run and death states. Otherwise it samples fps for analytics, then runs input, rope
 * following and a pull back toward the start x, in that order. FixedUpdate handles spaceship
 * gravity, wheel snapping, the invulnerability flicker and the falling flag used for landing
 * particles. GameManager.Instance.Data.Life is the shared count that decides how many miners are
 * shown, how strong a jump is and whether a hit can be survived.
 */
using UnityEngine;
using System.Collections;

public class MinecarScript : BaseMono {

    /// <summary>
    /// Spawned at railParticlePosition when the cart touches a "Segment" collider while _falling is
    /// set, so each fall gives at most one burst.
    /// </summary>
    public GameObject railParticles;

    public GameObject railParticlePosition;

    public float MaxSpeed = 10;
    public float Acceleration = 0.01f;

	#region PROPERTIES
	/// <summary>
	/// Setting true counts as a landing: if the cart is dropping faster than 15 units/s and is not
	/// the spaceship, a particle prefab and a landing sound play. Setting false only stores the
	/// value. Code that writes _grounded directly, as HandleRope does, skips this effect.
	/// </summary>
	public bool Grounded { 
		get{return _grounded;} 
		set { 
			_grounded = value; 
			if(value){
				if(rigidbody2D.velocity.y < -15 && Controller.SelectedCart () != Controller.Carts.spaceShip)
                {
                    Instantiate((GameObject)Resources.Load("Prefabs/ParticlesRail"), T.position, Quaternion.identity);
                    AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/sfx_aterrisagem_trilho"), AudioController.SoundType.SoundEffect2D, 0.2f);
                }
			}
		}
	}
	/// <summary>
	/// Set by Jump and cleared by PrepareJump; together with _doubleJumped it lets exactly one
	/// extra jump happen in the air.
	/// </summary>
	public bool _jumping {get;set;}
	public bool _doubleJumped {get;set;}
    public bool CanJump { get; set; }
    public bool Despausado { get; set; }
	#endregion
	#region PRIVATE_VARS
    /// <summary>
    /// Starts at float.MaxValue so the first nonzero fps sample always replaces it; _max starts at
    /// 0 for the same reason.
    /// </summary>
    private float _min = float.MaxValue;
    private float _max = 0;

	private float _currentSpeed = 0;

	private float _jumpMaxInc = 1;
	private float _jumpTimer = 0;
	private float _jumpForce = 0;
	private float _lastRopeX = 0;
	/// <summary>
	/// Counts up in FixedUpdate while invulnerable until it passes _invMaxTime, which is 3 s after
	/// a hit and 5 s after a star.
	/// </summary>
	private float _invTimer = 0;
	private float _invMaxTime = 0;
	/// <summary>
	/// Flicker half-period: every 0.2 s the shine direction flips and the timer restarts.
	/// </summary>
	private float _renderTickTimer = 0;
	private float _renderTickMaxTime = 0;
    /// <summary>
    /// Lifetime in seconds given to the magnet effect sprite by HandleIma.
    /// </summary>
    private float _magneticTimer = 0;
    private float _magneticMaxTime = 0;
    private float _animationTimer = 0;
    private float _animationFrameTime = 0;
    private int _animationIndex = 0;

	private bool _increasinJump = false;
	private bool _grounded = false;
	private bool _grabbedRope = false;
	private bool _invunerable = false;
    private bool _shinning = false;

	/// <summary>
	/// The x that OffsetCorrection pulls the cart back to; only its x is used there, and
	/// UpdateStartPos can move it.
	/// </summary>
	private Vector2 _startPos;
    private Vector2 _fixedPos;
	private Vector3 _backWPos;
	private Vector3 _frontWPos;
	/// <summary>
	/// Rope position minus cart position at the moment of grabbing, so RopeControl keeps the cart
	/// at that same relative spot while swinging.
	/// </summary>
	private Vector3 _ropeOffset;

	private Transform _frontWheel;
	private Transform _backWheel;
	private Transform _rope;
	/// <summary>
	/// Remembered on release so HandleRope refuses to grab another segment of the rope just let go.
	/// </summary>
	private Transform _lastRopeParent;
    private Transform _carRendererPivot;
    /// <summary>
    /// Miner transforms found under PivoCarrinho, indexed by slot; slot i pairs with falling prefab
    /// i.
    /// </summary>
    private Transform[] _guys;

	private JumpCheck _jumpCheck;

	private GameObject _objToDestroy;

	/// <summary>
	/// One falling-miner prefab per slot, spawned where a lost miner sat.
	/// </summary>
	private GameObject[] _fallingMiners;

    private FpsManager m_fps;
    private float fps = 0;
    private float fpsMax = 0;
    private float fpsMin = 0;
    #endregion

    void Awake()
    {
        // Set before base.Awake so the static reference is ready as soon as this object wakes.
        Instance = this;
        base.Awake();
        // Looked up once; Update calls it every running frame, so an FpsManager has to exist in
        // the scene.
        m_fps = FindObjectOfType<FpsManager>();
    }

	// Use this for initialization
	void Start () {

        m_enableJump = true;
		//Load falling miners
		_fallingMiners = new GameObject[3];
		// Loads Miner1Falling to Miner3Falling, so index i matches _guys slot i in TakeHit and
		// ExplodeCar.
		for(int i = 0; i < 3;i++){
			_fallingMiners[i] = Resources.Load("Prefabs/Miner" + (i + 1) + "Falling") as GameObject;
		}

        this.InitializeSounds();

	    //Load vars
        _shinning                 = false;
        CanJump                   = true;
        _magneticMaxTime          = 5;
        _magneticTimer            = 0;
        _currentSpeed             = 0;
		_jumping                  = false;
		_jumpMaxInc               = 1;
		_jumpTimer                = 0;
		_increasinJump            = false;
		_startPos                 = transform.position;
        _fixedPos                 = _startPos;
		_invunerable              = false;
		_invTimer                 = 0;
		_invMaxTime               = 3;
		_renderTickTimer          = 0;
		_renderTickMaxTime        = 0.2f;
		// The spaceship gets a stronger base jump, 1700 against 1500, before the per-life scaling
		// in Jump.
		if(Controller.SelectedCart () != Controller.Carts.spaceShip){
			_jumpForce                = 1500;
		}else{
			_jumpForce                = 1700;
		}
		_frontWheel               = transform.FindChild("Rodas/Front");
		_backWheel                = transform.FindChild("Rodas/Back");
		// Rest heights of the wheel markers, used by FixedUpdate to snap a wheel back when it
		// sinks too low.
		_backWPos                 = transform.FindChild("Rodas/RodaBack").localPosition;
		_frontWPos                = transform.FindChild("Rodas/RodaFront").localPosition;
		_grabbedRope              = false;
		_guys                     = new Transform[Controller.MAX_LIFE];
        _carRendererPivot         = transform.FindChild("PivoCarrinho");

		//carrega as bonequinhas
		int guysCounter = 0;
		// Takes every PivoCarrinho child whose name contains "Guy", in child order, filling slots
		// from 0 upward.
		for(int i = 0; i < _carRendererPivot.childCount;i++){
			if(_carRendererPivot.GetChild(i).name.Contains("Guy")){
				_guys[guysCounter] = _carRendererPivot.GetChild(i);
				guysCounter++;
			}
		}
		// Shows as many miners as the current Life and lays them out.
		GuysRenderControl ();

        // 0.0416 s per frame is about 24 animation frames per second.
        _animationFrameTime   = 0.0416f;
        _animationIndex       = 0;
        _animationTimer       = 0;

		//pegando o jump
		_jumpCheck = this.gameObject.GetComponentInChildren<JumpCheck>();

	    // The JumpCheck child reports back through this callback, which re-arms jumping in
	    // JumpCheckMethod.
	    _jumpCheck.JumpMethod = JumpCheckMethod;	

		// Has to run after the wheels and _guys are gathered, because it moves both for the chosen
		// cart.
		ChangeCart();
		if (Controller.SelectedCart () == Controller.Carts.spaceShip) {		
			for (int i = 0; i < _guys.Length; i++) {
				// Spaceship miners bob with an amplitude of 0.5 over 0.8 s.
				_guys[i].gameObject.AddComponent<ShipTranslate> ().Amplitude = 0.5f;
				_guys[i].gameObject.GetComponent<ShipTranslate> ().TranslateTime = 0.8f;
			}
		}
    }

    // Update is called once per frame
    void Update()
    {

        // Runs before the pause check, so the collider follows rocket mode even while paused.
        cartCollider.isTrigger = Controller.ROCKET_MODE;

        // While paused or outside the run and death states, nothing moves and no fps is sampled.
        if (Time.timeScale <= 0 || (GameManager.Instance.State != GameManager.GameState.run && GameManager.Instance.State != GameManager.GameState.death))
        {            
            return;
        }
        // fpsMax and fpsMin are running extremes over the whole run, and zero readings are kept
        // out of the minimum.
        fps = m_fps.CalculeFPS();
        fpsMax = MaxValueAnalytics(fps);
        fpsMin = MinValueAnalytics(fps);
        // On death the fps figures are written to analytics every frame and movement stops.
        if (GameManager.Instance.State == GameManager.GameState.death)
        {
            DataAnalytics.PlayerKilledFPS = (int)fps;
            DataAnalytics.HighestFPS = (int)fpsMax;
            DataAnalytics.LowestFPS = (int)fpsMin;            
            return;
        }
        // Input comes first so a jump starts this frame; the offset correction then skips itself
        // while a rope is held.
        MovementControl();
        if (_grabbedRope)
        {
            RopeControl();
        }
        OffsetCorrection();        
    }	

	void FixedUpdate () {	
        // Once dead, physics upkeep stops entirely, including the invulnerability timer.
        if(GameManager.Instance.State == GameManager.GameState.death){
            return;       
        }

        // Pauses 2D sound effects while jumping is allowed and the JumpCheck child reports no rail
        // contact.
        if (CanJump == true && _jumpCheck.RailColliding == 0)
            AudioController.Instance.Pause(AudioController.SoundType.SoundEffect2D);

        // In the air the spaceship uses gravity 1 while level or descending and 2 while climbing,
        // so it rises quickly and sinks slowly. It uses 2 on the ground. The previous position is
        // only refreshed while airborne.
        if (Controller.SelectedCart() == Controller.Carts.spaceShip)
        {
            if (Grounded == false)
            {
                if (this.transform.position.y - m_previousPosition.y <= 0)
                {
                    R2.gravityScale = 1f;
                }
                else
                {
                    R2.gravityScale = 2f;
                }
                m_previousPosition = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
            }
            else
            {
                R2.gravityScale = 2f;
            }
        }

        //wheels correction
        float wMin = -0.9f;//Wheels minimal Y pos
        // A wheel that sinks below local y -0.9 is put back at x 0 and its rest height.
        if (_backWheel.localPosition.y < wMin) {
			_backWheel.localPosition = new Vector2(0, _backWPos.y);
		}
		if (_frontWheel.localPosition.y < wMin) {
			_frontWheel.localPosition = new Vector2(0, _frontWPos.y);
		}

		if (_invunerable) {
            // While invulnerable, any object stored in _objToDestroy is removed.
            if (_objToDestroy)
            {
				Destroy(_objToDestroy);

			}

            // The flicker is done by scaling local z: shining goes 5 to 1 over 0.2 s, not shining
            // goes 1 to 5. For example, 0.1 s into a shining tick gives Lerp(5, 1, 0.5) = 3.
            _renderTickTimer += Time.deltaTime;
            if (_renderTickTimer > _renderTickMaxTime)
            {
                _shinning = !_shinning;
                _renderTickTimer = 0;
            }

            float iniInvSize = 5; // Init value of invunerability color octaves
            float endInvSize = 1; // End value of invunerability color octaves

            if (!_shinning)
            {
                iniInvSize = 1;
                endInvSize = 5;
            }

            float invSize = Mathf.Lerp(iniInvSize, endInvSize, _renderTickTimer / _renderTickMaxTime);

            HitTickControl(transform, invSize);


            // When the time runs out, the timers reset and z scale 1 is restored on the whole
            // hierarchy so no flicker scale is left behind.
            _invTimer += Time.deltaTime;
            if (_invTimer > _invMaxTime)
            {
                _invunerable      = false;
                _invTimer         = 0f;
                _renderTickTimer  = 0f;
                HitTickControl(transform, 1);

            }

		}

		//Analyndo a queda pra fazer particula
        if (Controller.SelectedCart() == Controller.Carts.mine)
        {
            // The mine cart counts as falling at any downward speed that rounds below 0; other
            // carts need a rounded speed below -5, so -4.6 rounds to -5 and does not count.
            _falling = Mathf.Round(rigidbody2D.velocity.y) < 0;
        }
        else
            _falling = Mathf.Round(rigidbody2D.velocity.y) < -5;

    }

    public void DisableJump() { m_enableJump = false; }
    public void EnableJump() { m_enableJump = true; }

	/// <summary>
	/// Same 3 s invulnerability as a hit, but with no shield sprite and no lost miner.
	/// </summary>
	public void SetInvunerable(){
		_invTimer = 0;
		_renderTickTimer = 0;
		_invunerable = true;
		_invMaxTime = 3;
	}

	void MovementControl(){

        // The first frame after unpausing is swallowed so the tap that unpaused does not also
        // jump.
        if (Despausado)
        {
            Despausado = false;
            return;
        }
		// GOD_MODE is consumed here: it forces one jump and clears itself.
		if (Controller.GOD_MODE) {
			Controller.GOD_MODE = false;
			Jump ();
		} else {
            if (CanJump || Controller.GOD_MODE)
            {
                // A mouse press only counts when m_enableJump is set; the space key ignores that
                // flag.
                if ((m_enableJump && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.Space))
                {
                    // Taps inside the HUD areas tested by CheckSpecialAreaClick never jump.
                    if (CheckSpecialAreaClick())
                    {
                        return;
                    }

				    m_jump = false;
					// In the air the first press jumps again and marks the double jump. Jump
					// clears _grounded, so one press never runs both this branch and the ground
					// branch below.
					if(_jumping)
					{
						if(!_doubleJumped)
						{
							Jump();
							_doubleJumped = true;
						}
						Grounded = false;
					}
					// A ground jump also tilts the cart nose-up through JumpBend.
					if(_grounded)
					{
						Jump();
						JumpBend ();
					}
				}	
			}
		}	
	}

    /// <summary>
    /// Converts screen pixels to a 1136x640 reference layout; on a 1280-pixel-high screen ScaleY is
    /// 0.5, so mouse y 160 becomes 80.
    /// </summary>
    float ScaleY
    {
        get
        {
            return (640f / Screen.height);
        }
    }

    float ScaleX
    {
        get
        {
            return (1136f / Screen.width);
        }
    }    

    /// <summary>
    /// Keeps and returns the largest value seen so far in this cart's lifetime.
    /// </summary>
    private float MaxValueAnalytics(float value)
    {
        if (value > _max)
            _max = value;
        return _max;
    }

    /// <summary>
    /// Zero samples are ignored so an fps reading of 0 never becomes the minimum.
    /// </summary>
    private float MinValueAnalytics(float value)
    {
        if (value < _min && value != 0)
            _min = value;
        return _min;
    }

    /// <summary>
    /// Each tag is tested separately rather than with else-if, so the GoToPlayer check runs for any
    /// collider whatever its tag. Obstacles, diamonds, bags and stars are handled in coroutines
    /// that wait one frame first.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col){
        if (GameManager.Instance.State == GameManager.GameState.death)
        {
            return;
        }
        if(col.tag == "Start")
        {
            RailsManager.Instance.StartSpawn();
        }

        if(col.tag == "Stop")
        {
            RailsManager.Instance.StopSpawn();
        }
        if(col.transform.tag == "End"){
            HandleEnd();
        }

		//Colliding obstacle check
		if(col.transform.tag == "Obstaculo"){
			StartCoroutine(HandleObstacle(col));
		}

		//Colliding rope check
		if(col.transform.tag == "Corda"){
			HandleRope(col);
		}

		//Colliding diamond check
		if(col.tag == "Diamond"){
			StartCoroutine(HandleDiamont(col));
		}

		//Colliding guy check
		if(col.tag == "Carinha"){
			HandleGuy(col);
		}

		//Bag of diamons check
		if(col.tag == "DiamondBag"){
			StartCoroutine(HandleDiamontBag(col));
		}

        //Magnetic check
        if (col.tag == "Ima")
        {
            HandleIma(col);
        }

        if (col.tag == "Estrela")
        {
            StartCoroutine(HandleStar(col));
        }

		// A pickup pulled in by the magnet stops homing once it reaches the cart.
		if (col.GetComponent<GoToPlayer>()) {
			col.GetComponent<GoToPlayer>().enabled = false;
		}

		if (col.tag == "CarrinhoVago") {
			HandleEmptyCar(col);
		}

		if(col.tag == "Rocket"){
			// Picking up a rocket hands control to a RocketIt component and removes the pickup.
			gameObject.AddComponent<RocketIt>();
			Destroy(col.gameObject);
		}
    }

    /// <summary>
    /// Records the fall for analytics, then empties Life before hiding the miners and blowing the
    /// cart apart upward.
    /// </summary>
    void HandleEnd(){
        DataAnalytics.ObjectHited         = "Fall";
        DataAnalytics.PlayerKilledFPS     = (int)fps;
        DataAnalytics.HighestFPS          = (int)fpsMax;
        DataAnalytics.LowestFPS           = (int)fpsMin;

        GameManager.Instance.Data.Life    = 0;
		GuysRenderControl ();
		ExplodeOnVertical ();
	}    

	/// <summary>
	/// Brings back the cart body and wheels, restores gravity 2, then redraws the miners for the
	/// current Life.
	/// </summary>
	void HandleEmptyCar(Collider2D col){
		Destroy (col.gameObject);
		CarRenderer (true);
		rigidbody2D.gravityScale = 2;
		transform.FindChild ("Rodas").gameObject.SetActive (true);
		GuysRenderControl ();//Chama denovo pra desabilitar a renderizacao do carrinho
	}

	/// <summary>
	/// Restarts invulnerability at 5 s. If a shield was already showing it is destroyed first, so
	/// only one shield follows the cart, and the new shield expires after the same 5 s.
	/// </summary>
	IEnumerator HandleStar(Collider2D col){
		yield return true;		
		_invTimer = 0;//Animacao
		_renderTickTimer = 0;
		_invMaxTime = 5;
        if (_invunerable)
        {
            Destroy(GameObject.FindGameObjectWithTag("ShieldEffect"));
        }
		GameObject shield = Instantiate(Resources.Load("Prefabs/Barreira"), transform.position, Quaternion.identity) as GameObject;
		shield.AddComponent<DestroyAfter>().LifeTime = _invMaxTime;
		shield.GetComponent<FollowTarget>().Target = transform;
		_invunerable = true;
        Destroy(col.gameObject);
	}

	/// <summary>
	/// Every Diamond and DiamondBag in the scene gets GoToPlayer, and the effect sprite lasts
	/// _magneticMaxTime seconds.
	/// </summary>
	void HandleIma(Collider2D col){
        Destroy(col.gameObject);
		Comum.AddComponentToTag ("Diamond","GoToPlayer");
		Comum.AddComponentToTag ("DiamondBag","GoToPlayer");
		GameObject magnetSprite = Instantiate(Resources.Load("Prefabs/MagneticEffect"), transform.position, Quaternion.identity) as GameObject;
		magnetSprite.AddComponent<DestroyAfter>().LifeTime = _magneticMaxTime;
		magnetSprite.GetComponent<FollowTarget>().Target = transform;
	}

    /// <summary>
    /// The bag is deactivated rather than destroyed after the big gem is counted.
    /// </summary>
    System.Collections.IEnumerator HandleDiamontBag(Collider2D col)
    {
        SoundManager.AddSound("Sounds/sfx_gema_grande", this.gameObject, false, 1f);

        GameManager.Instance.AddBigGem();        
        col.gameObject.SetActive(false);
        yield return true;
    }

	/// <summary>
	/// At full Life the miner is still collected and hidden, but no life or pickup count is added.
	/// The sound differs when this pickup fills the last slot.
	/// </summary>
	void HandleGuy(Collider2D col){
		if(GameManager.Instance.Data.Life < Controller.MAX_LIFE){
			GameManager.Instance.Data.GuysPicked++;
            DataAnalytics.NumberMiners++;
			GameManager.Instance.Data.Life++;

            if (GameManager.Instance.Data.Life == Controller.MAX_LIFE)
                AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/som_pega_personagem3"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);
            else
                AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/som_pega_personagem2"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);
		}

		//Check if there are miners sitting on the rail to add them
		MinerOnRail[] minersOnRail = FindObjectsOfType<MinerOnRail>();
		// Miners sitting on the rail under other colliders are told the new Life so they can join
		// the cart.
		for(int i = 0; i < minersOnRail.Length;i++){
			//Add the miner into the player's minecart
            if(minersOnRail[i].transform.parent != col.transform)
            {
                minersOnRail[i].LoadGuy(GameManager.Instance.Data.Life);
			}
		}

        col.gameObject.SetActive(false);
		GuysRenderControl();
	}

	IEnumerator HandleDiamont(Collider2D col){
		yield return true;
		AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/som_pega_diamates"), AudioController.SoundType.SoundEffect2D, 1f);

		//Setar aqui quanto vale
		GameManager.Instance.AddDiamont();
		col.gameObject.SetActive(false);
	}

	/// <summary>
	/// While grabbing, the cart ignores further rope triggers, and it never regrabs the rope it
	/// just left.
	/// </summary>
	void HandleRope(Collider2D col){

		//Se estiver pulando de foguete nao pega corda
		if(GameManager.Instance.State == GameManager.GameState.rocket)
			return;

		//Get rope
		if(!_grabbedRope && col.transform.parent != _lastRopeParent){
			// The grab point is the segment named with Seg8: either the one touched or the first
			// sibling so named.
			if(!col.transform.gameObject.name.Contains("Seg8")){
				for(int i = 0; i < col.transform.parent.childCount;i++){
					if(col.transform.parent.GetChild(i).name.Contains("Seg8")){
						_rope = col.transform.parent.GetChild(i);
						break;
					}
				}
			}else{
				_rope = col.transform;
			}
			_grabbedRope = true;
			// The rope is pushed right in proportion to game speed; for example, SPEED 10 gives a
			// force of 3000.
			_ropeOffset = _rope.position - T.position;
			_rope.rigidbody2D.AddForce(Vector2.right * (Controller.SPEED * 300));
			_lastRopeX = _rope.localPosition.x;
			_doubleJumped = false;
			// Written to the field directly, which skips the landing effect in the Grounded
			// setter, and resets the double jump so the player can jump off the rope.
			_grounded = true;
			GameManager.Instance.Data.Ropes++;
            if (GameManager.Instance.Data.Life == 1)
                AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/balanca_cipo_1persona"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);
            else
                AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/balanca_cipo_2_3persona"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);

        }
		
	}

    /// <summary>
    /// A held prefab, if any, is spawned where the obstacle was. An obstacle whose first child has
    /// the BarrilExplosivo tag also spawns an explosion.
    /// </summary>
    IEnumerator HandleObstacle(Collider2D col)
    {
        yield return true;
        // If it prefab spawns something
        if (col.transform.GetComponentInChildren<HoldPrefab>() && col.transform.GetComponentInChildren<HoldPrefab>().HoldingPrefab)
        {
            Instantiate(col.transform.GetComponentInChildren<HoldPrefab>().HoldingPrefab, col.transform.position, Quaternion.identity);
        }

        bool explosivo = col.transform.GetChild(0).tag == "BarrilExplosivo";

        if (explosivo)
        {
            Instantiate(Resources.Load("Prefabs/Explosao"), col.transform.position, Quaternion.identity);            
        }

        col.gameObject.SetActive(false);

        // A barrel kills outright whatever Life is left, while other obstacles cost one miner
        // unless only one remains. INDESTRUCTIBLE turns either case into a shield sound.
        if (!_invunerable)
        {
            if (explosivo)
            {
                AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/keg_exploding"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);

                //Se está usando o escudo não explode
                if (!Controller.INDESTRUCTIBLE)
                {
                    DestroyCart(true);
                }
                else
                {
                    AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/shield_collision"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);
                }
            }
            //Batendo em outras coisas
            else
            {
                if (!Controller.INDESTRUCTIBLE)
                {
                    //If has more than 1 life
                    if (GameManager.Instance.Data.Life > 1)
                    {
                        TakeHit();
                    }
                    else//Explode cart and die if has only 1 left
                    {
                        DestroyCart(false);
                    }
                }

                else
                {
                    AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/shield_collision"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);
                }
            }
        }
        // TakeHit sets _invunerable, so analytics are written only when the cart was destroyed or
        // shielded, not after a survivable hit.
        if (!_invunerable)
        {
            DataAnalytics.ObjectHited = col.transform.GetChild(0).GetChild(0).name;
            DataAnalytics.PlayerKilledFPS = m_fps.CalculeFPS();
            DataAnalytics.HighestFPS = (int)fpsMax;
            DataAnalytics.LowestFPS = (int)fpsMin;
        }
    }


    private void InitializeSounds()
    {        
    }

    /// <summary>
    /// Mouse y is measured from the bottom, so this rejects a bottom-centre band below 90 and a
    /// top-left corner, both in 1136x640 reference units.
    /// </summary>
    bool CheckSpecialAreaClick()
    {
        if ((Input.mousePosition.y * ScaleY) < 90 && (Input.mousePosition.x * ScaleX) > 370 && (Input.mousePosition.x * ScaleX) < 750)
            return true;

        if ((Input.mousePosition.x * ScaleX) <= 100 && (Input.mousePosition.y * ScaleY) >= 535)
            return true;
        return false;
    }

    public void Jumping()
    {
        m_jump = true;
    }

	/// <summary>
	/// Re-arms jumping when ground is detected: it levels the cart and gives the wheels back the
	/// gravity that Jump turned off.
	/// </summary>
	void JumpCheckMethod(Collider2D col){
		if(CanJump){
			PrepareJump ();
			T.localEulerAngles = new Vector3(0,0,0);
			_frontWheel.rigidbody2D.gravityScale = 1;
			_backWheel.rigidbody2D.gravityScale = 1;
		}
	}

	/// <summary>
	/// Touching a Seg3 collider launches the cart straight up at 30 units/s. Because this also runs
	/// on every stay frame, the launch is kept up while contact lasts.
	/// </summary>
	void OnCollisionStay2D(Collision2D col){
        if (col.gameObject.name.Contains("Seg3"))
        {
            rigidbody2D.velocity = new Vector2(0, 30);
            JumpBend();
        }
	}

	void OnCollisionEnter2D(Collision2D col){
		if(col.transform.tag.Equals("Segment")){			
            // Clearing _falling here limits the landing particles to one burst per fall.
            if (_falling)
            {
                _falling = false;
                Instantiate(railParticles, railParticlePosition.transform.position, Quaternion.identity);
            }
		}		

		if(col.transform.tag == "Rock"){
			// With INDESTRUCTIBLE the rock is knocked back and left active; otherwise it is
			// deactivated, even when invulnerability meant no damage.
			if(Controller.INDESTRUCTIBLE){	
				AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/shield_collision"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);
				col.rigidbody.AddForce(new Vector2(-1,1)*1000);
				return;
			}else if(!_invunerable){
				//If has more than 1 life
				if(GameManager.Instance.Data.Life > 1){
					TakeHit();
				}else{//Explode cart and die if has only 1 left						
					DestroyCart(false);
				}
			}
			col.gameObject.SetActive(false);
		}

        if (col.gameObject.name.Contains("Seg3"))
        {
            rigidbody2D.velocity = new Vector2(0, 30);
            JumpBend();
        }
	}

	/// <summary>
	/// Callers only use this when Life is above 1, so the slot index after the decrement is always
	/// valid. The hit also grants 3 s of invulnerability and a short freeze.
	/// </summary>
	void TakeHit(){		
		GameManager.Instance.Data.Life--;
        if (Controller.INDESTRUCTIBLE)
            AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/shield_collision"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);
        else
		    AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/hit_obstaculo"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);
		// Life has already been decremented, so Life indexes the slot that just emptied. Going
		// from 3 to 2 drops the miner from slot 2.
		Instantiate (_fallingMiners [GameManager.Instance.Data.Life], _guys [GameManager.Instance.Data.Life].position, _guys [GameManager.Instance.Data.Life].rotation);
		GuysRenderControl();
		_invTimer = 0;
		_renderTickTimer = 0;
		_invunerable = true;
		_invMaxTime = 3;
        StartCoroutine(HitBulletTime());
	}

    /// <summary>
    /// Freezes scaled time and waits on real time, since scaled time does not advance at timeScale
    /// 0. It then sets timeScale to 1, not back to its earlier value.
    /// </summary>
    private IEnumerator HitBulletTime()
    {
        Time.timeScale = 0;
        float time = Time.realtimeSinceStartup;

        while ((Time.realtimeSinceStartup - time) < Controller.Instance.HIT_BULLET_TIME)
        {
            yield return null;
        }

        Time.timeScale = 1;
    }

	/// <summary>
	/// Every FollowTarget object in the scene is removed first, which takes shields, magnet sprites
	/// and following carts with it.
	/// </summary>
	public void DestroyCart(bool exploded){
		var followElements = FindObjectsOfType<FollowTarget>();
		for (int i = 0; i < followElements.Length; i++) {
			Destroy(followElements[i].gameObject);
		}		
		AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/hit_obstaculo"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0f);
		ExplodeCar(exploded);	
	}

	/// <summary>
	/// The lerp factor 10 * deltaTime is about 0.17 at 60 fps, so each frame closes roughly a sixth
	/// of the x gap to the start x.
	/// </summary>
	void OffsetCorrection(){
		if(!_grabbedRope){
			T.position = Vector3.Lerp(T.position, new Vector3(_startPos.x, T.position.y, T.position.z), 10 * Time.deltaTime);
        }
	}

	/// <summary>
	/// Tilts the body to the slope between the wheels, clamped to ±20 degrees. Zero spacing is
	/// replaced by 1.4 to avoid dividing by zero; for example, a front wheel 0.5 higher over 1.4
	/// gives about 19.7 degrees.
	/// </summary>
	void AngleControl(){
		Vector3 backPos = _backWheel.position;
		Vector3 frontPos = _frontWheel.position;
		float distance = frontPos.x - backPos.x;
		if(distance == 0){
			distance = 1.4f;
		}
		float angle = Mathf.Atan((frontPos.y - backPos.y)/distance) * Mathf.Rad2Deg;
		angle = Mathf.Clamp(angle, -20, 20);
		if(angle != float.NaN){
			_carRendererPivot.localEulerAngles = new Vector3(0, 0, angle);
		}
	}

	void RopeControl(){
		if(_rope){
			// The cart lets go once the grab segment's local x starts moving back, which is the
			// end of the forward swing. It drops with zero velocity and remembers this rope so it
			// is not regrabbed.
			if(_rope.localPosition.x < _lastRopeX){
				// Stop parenting
				_grabbedRope = false;
				R2.velocity = Vector2.zero;
				_lastRopeParent = _rope.parent;
                _fixedPos = T.position;
			}else{
				// Parenting
				T.position = _rope.position - _ropeOffset;
				_lastRopeX = _rope.localPosition.x;
			}
		}else{
			// If the rope object is gone, the hold just ends.
			_grabbedRope = false;
		}
	}

	public void JumpBend(){
		if(Controller.SelectedCart () != Controller.Carts.spaceShip)
			T.localEulerAngles = new Vector3(0,0,10);
	}

	/// <summary>
	/// Hides every slot, then shows the first Life miners and spaces them by count. Only x changes;
	/// y and z are kept, and the bike keeps its own positions. Life 0 leaves every miner hidden.
	/// </summary>
	public void GuysRenderControl(){
        if (GameManager.Instance.State == GameManager.GameState.death)
        {
            return;
        }

        //Hide all
        for (int i = 0; i < Controller.MAX_LIFE; i++){
			_guys[i].renderer.enabled         = false;
            _guys[i].transform.localScale     = Vector3.zero;
		}
		int guysCount = GameManager.Instance.Data.Life;

		for(int i = 0; i < guysCount;i++){
			_guys[i].renderer.enabled         = true;
            _guys[i].transform.localScale     = Vector3.one;
		}

		Vector3[] localPositions = new Vector3[guysCount];

        switch (guysCount)
        {
            case 1:
                localPositions[0] = new Vector3(-0.1f, _guys[0].localPosition.y, _guys[0].localPosition.z);
                break;
            case 2:
                localPositions[0] = new Vector3(0.5f, _guys[0].localPosition.y, _guys[0].localPosition.z);
                localPositions[1] = new Vector3(-1.2f, _guys[1].localPosition.y, _guys[1].localPosition.z);
                break;
            case 3:
                localPositions[0] = new Vector3(1.3f, _guys[0].localPosition.y, _guys[0].localPosition.z);
                localPositions[1] = new Vector3(-1.7f, _guys[1].localPosition.y, _guys[1].localPosition.z);
                localPositions[2] = new Vector3(-0.1f, _guys[2].localPosition.y, _guys[2].localPosition.z);
                break;
        }


		for(int i = 0; i < localPositions.Length;i++){
			if(Controller.SelectedCart () != Controller.Carts.bike)
				_guys[i].transform.localPosition = localPositions[i];
		}
	}

	public void PrepareJump(){
		Grounded = true;
		_jumping = false;
		_doubleJumped = false;
	}

	/// <summary>
	/// Shows or hides the cart body and both wheel graphics together.
	/// </summary>
	void CarRenderer(bool enabled){
		Comum.ManageRenderer(T.FindChild("PivoCarrinho/Cart"), enabled);
		Comum.ManageRenderer(T.FindChild ("Rodas/Back/PivoRoda"), enabled);
		Comum.ManageRenderer(T.FindChild ("Rodas/Front/PivoRoda"), enabled);
	}

	/// <summary>
	/// The force shrinks by 10% per miner: Life 1 gives 1500, Life 3 gives 1500 * 0.8 = 1200.
	/// Velocity is zeroed first so the jump height does not depend on the fall speed. Wheel gravity
	/// stays off until JumpCheckMethod restores it.
	/// </summary>
	void Jump(){
		float factor = 0.1f;
		_jumping = true;
		Grounded = false;
		rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.AddForce(Vector2.up * _jumpForce * (1 + factor - factor*GameManager.Instance.Data.Life));
		_frontWheel.rigidbody2D.velocity = Vector2.zero;
		_backWheel.rigidbody2D.velocity = Vector2.zero;
        _frontWheel.rigidbody2D.gravityScale = 0;
		_backWheel.rigidbody2D.gravityScale = 0;

        AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/carrinho_pula"), AudioController.SoundType.SoundEffect2D, 1f);

	}

	/// <summary>
	/// Same as Jump but with a caller-given factor instead of the per-life scaling, and a quieter
	/// sound.
	/// </summary>
	void JumpNoHeavy(float factor){
		_jumping = true;
		Grounded = false;
		rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.AddForce(Vector2.up * _jumpForce * factor);
		_frontWheel.rigidbody2D.velocity = Vector2.zero;
		_backWheel.rigidbody2D.velocity = Vector2.zero;
        _frontWheel.rigidbody2D.gravityScale = 0;
		_backWheel.rigidbody2D.gravityScale = 0;
		AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/carrinho_pula"), AudioController.SoundType.SoundEffect2D, 0.6f);
	}

	/// <summary>
	/// Removing the slider joints frees the wheels, which are then hidden. The body gets its own
	/// Rigidbody2D and random forces, each remaining miner falls from its slot, and the cart object
	/// is removed after 3 s.
	/// </summary>
	void ExplodeCar(bool explosion){
		GameObject aux = new GameObject();
		
		Destroy(_frontWheel.GetComponent<SliderJoint2D>());
		Destroy(_backWheel.GetComponent<SliderJoint2D>());

		_frontWheel.GetComponent<FixXLocalPos>().enabled = false;
		_backWheel.GetComponent<FixXLocalPos>().enabled = false;

		
		(_frontWheel.gameObject).SetActive(false);
		(_backWheel.gameObject).SetActive(false);		

		_carRendererPivot.gameObject.AddComponent<Rigidbody2D>();
		ExplodeThis exp = this.gameObject.AddComponent<ExplodeThis>();
		exp.XMinForce = -200;
		exp.XMaxForce = 200;
		exp.YMinForce = 100;
		exp.YMaxForce = 200;
		exp.TorqueMin = -200;
		exp.TorqueMax = 200;
		for(int i = 0; i < GameManager.Instance.Data.Life;i++){
			Instantiate(_fallingMiners[i],_guys[i].position,_guys[i].rotation);
		}
		GameManager.Instance.Data.Life = 0;
		GuysRenderControl ();

		gameObject.AddComponent<DestroyAfter>().LifeTime = 3;
	}

	/// <summary>
	/// The wheels are moved under a new parent so they outlive this object and fly up on their own.
	/// A Mina child is detached, then the body and JumpCheck are destroyed. Destroy(this) removes
	/// only this component, which stops all further updates.
	/// </summary>
	void ExplodeOnVertical(){
		GameObject aux = new GameObject();

		Destroy(_frontWheel.GetComponent<SliderJoint2D>());
		_frontWheel.GetComponent<FixXLocalPos>().enabled = false;
		Destroy(_backWheel.GetComponent<SliderJoint2D>());
		_backWheel.GetComponent<FixXLocalPos>().enabled = false;
		
		_frontWheel.transform.parent = aux.transform;
		_backWheel.transform.parent = aux.transform;

		_frontWheel.rigidbody2D.mass = 0.3f;
		_backWheel.rigidbody2D.mass = 0.3f;

		ExplodeUpAux (_backWheel.gameObject.AddComponent<ExplodeThis>());
		ExplodeUpAux (_frontWheel.gameObject.AddComponent<ExplodeThis>());

		Transform mineCart = transform.FindChild ("PivoCarrinho/Cart/Mina");
		if (mineCart) {
			mineCart.parent = null;
		}

		Instantiate (Resources.Load ("Prefabs/FumacaGP"), T.position, Quaternion.identity);

        AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/hit_obstaculo"), AudioController.SoundType.SoundEffect2D, 1);

		gameObject.AddComponent<DestroyAfter>().LifeTime = 3;
		Destroy(transform.FindChild("PivoCarrinho").gameObject);
		Destroy(transform.FindChild("JumpCheck").gameObject);
		Destroy (this);
	}

	/// <summary>
	/// A wheel without a body gets one of mass 0.6; the upward force range of 1000 to 1700 is much
	/// stronger than in ExplodeCar.
	/// </summary>
	void ExplodeUpAux (ExplodeChilds ex){
		if(!ex.transform.rigidbody2D){
			ex.gameObject.AddComponent<Rigidbody2D>().mass = 0.6f;
		}		
		ex.XMinForce = -400;
		ex.XMaxForce = 400;
		ex.YMinForce = 1000;
		ex.YMaxForce = 1700;
		ex.TorqueMin = -1000;
		ex.TorqueMax = 1000;
	}

	/// <summary>
	/// The empty cart follows the Player-tagged object on x only, and only after it has passed.
	/// </summary>
	public void CreateEmptyCart(){
		GameObject newCart = Instantiate(Resources.Load("Prefabs/CarrinhoVago"), T.position, Quaternion.identity) as GameObject;
		FollowTarget f = newCart.AddComponent<FollowTarget>();
		f.Target = GameObject.FindGameObjectWithTag("Player").transform;
		f.X = true;
		f.OnlyAfterPass = true;
	}

	/// <summary>
	/// Resets speed and picks the child name for the selected cart. The body and both wheels then
	/// show only that model, the wheels are offset, and for the spaceship and the bike the miners
	/// are raised.
	/// </summary>
	void ChangeCart(){
		Controller.SPEED = Controller.INITIAL_SPEED;
		string cartName = string.Empty;
		switch(Controller.SelectedCart()){
		case Controller.Carts.mine:
			cartName = "Mina";
			break;

		case Controller.Carts.kron:
			cartName = "Kron";
			break;

		case Controller.Carts.spaceShip:
			cartName = "Nave";
			break;

		case Controller.Carts.bike:
			cartName = "Moto";
			break;
		}
		EnableCartElementsOn(_carRendererPivot.FindChild("Cart"), cartName);
		EnableCartElementsOn(_backWheel.FindChild("PivoRoda"), cartName);
		EnableCartElementsOn(_frontWheel.FindChild("PivoRoda"), cartName);
		SetUpCollider ();//Collider para saber se a gente está no chao
		if(Controller.SelectedCart() == Controller.Carts.spaceShip){
			for(int i = 0; i < _guys.Length;i++){
				_guys[i].position += Vector3.up * 0.55f;
			}
		}else if(Controller.SelectedCart () == Controller.Carts.bike){
			for(int i = 0; i < _guys.Length;i++){
				if(i != 1){
					_guys[i].position += Vector3.up * 0.3f;
				}else{
					_guys[i].position += Vector3.up * 0.1f;
				}
			}
		}
	}

	/// <summary>
	/// Each child is active only when its name exactly matches.
	/// </summary>
	void EnableCartElementsOn(Transform trans, string name){
		for(int i = 0; i < trans.childCount;i++){
            trans.GetChild(i).gameObject.SetActive(trans.GetChild(i).name == name);
		}
	}

	/// <summary>
	/// The selected cart's hash code picks one entry per array; the first entry moves nothing. The
	/// wheels are shifted in world x, so calling this twice would shift them twice.
	/// </summary>
	void SetUpCollider(){
		float[] frontOffset = { 0f, 0.8f, 0.45f, 2.1f};
		float[] backOffset = { 0f, -0.65f, -0.45f, -0.35f };
		_backWheel.position += Vector3.right * backOffset[Controller.SelectedCart ().GetHashCode()];
		_frontWheel.position += Vector3.right * frontOffset[Controller.SelectedCart ().GetHashCode()];
	}

	/// <summary>
	/// Sets the local z scale of every renderer in the hierarchy, depth first, leaving x and y
	/// untouched.
	/// </summary>
	void HitTickControl(Transform t, float z){
		if(t.GetComponent<Renderer>()){
			t.localScale = new Vector3(t.localScale.x,t.localScale.y,z);
		}
		for(int i = 0; i < t.childCount;i++){
			HitTickControl(t.GetChild(i),z);
		}
	}

	/// <summary>
	/// Changes the x that OffsetCorrection steers the cart toward.
	/// </summary>
	public void UpdateStartPos(Vector3 newPos){
		_startPos = newPos;
	}

	public Vector3 GetStartPos(){
		return _startPos;
	}

	public static MinecarScript Instance;
    /// <summary>
    /// Made a trigger in Update while ROCKET_MODE is on.
    /// </summary>
    public Collider2D cartCollider;

    /// <summary>
    /// The spaceship's last airborne position, compared each physics step to tell climbing from
    /// falling.
    /// </summary>
    Vector3 m_previousPosition;

    private bool _falling = false;
    /// <summary>
    /// Starts false, is set true in Start, and DisableJump or EnableJump toggle it; it gates only
    /// mouse jumps.
    /// </summary>
    private bool m_enableJump = false;
    bool m_jump;
}
