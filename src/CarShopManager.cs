using UnityEngine;

public class CarShopManager : MonoBehaviour {
	private Transform _pivoCarros;
	public bool LockControls {get; set;}
	//Giro do carrinho
	bool _rotating;
	float _startEulerY,_rotDuration, _targetEulerY, _rotTimer;
	CartItem _frontCart;
	//Swipe
	Vector3 _mouseStartPos, _startRotation;
	//Diamonds Control
	TextMesh _diamondsTM;
	/// <summary>
	/// The displayed label is this class's only store for diamonds; int.Parse throws if its text is
	/// not an integer.
	/// </summary>
	public int Diamonds{
		get{ return int.Parse(_diamondsTM.text); }
		set{ _diamondsTM.text = value.ToString(); }
	}


	//Confirmação de click
	bool _clicked;
	//Animação de queda
	bool _dropping;
	//limite da aprovação de mudança de carrinho
	float _swapThreshold;
	//Contador
	float _timer;
	//cena do que deve ser carregado
	string _sceneToLoad;
	//acesso da imagem, para desligar seu renderizador 
	SpriteRenderer _black;


	void Start () {
		_dropping = false;
		_timer = 0;
		_black = GameObject.Find ("preto").GetComponent<SpriteRenderer> ();
		// Every time the shop opens, "NewCart" is reset to 0.
		PlayerPrefs.SetInt ("NewCart", 0);
		_swapThreshold = 1f;
		// Restores normal time so the deltaTime-driven rotation and drop timers advance even if an
		// earlier scene paused the game.
		Time.timeScale = 1;
		//pivo dos carrinhos - segura os carrinhos que vão se alternar
		_diamondsTM = GameObject.Find ("Diamonds").GetComponent<TextMesh> ();
		LockControls = false;
		// All children of this pivot are treated as carts by the scaling, front-cart and snapping
		// code.
		_pivoCarros = transform.FindChild("PivoCarros");
		//Duração total do giro para trocar de trem (em segundos).
		_rotDuration = 0.3f;
		//Calcula e aplica o tamanho de cada trem:
		CarScaleControl();
		//Descobre qual carrinho está em frente, apenas para efeitos de teste:
		PickFrontCart();
		_clicked = false;

	}


	void Update(){

		if (_dropping) {
				// After more than one second of falling, the stored scene is loaded; _timer is
				// only reset in Start.
				if((_timer+= Time.deltaTime)> 1){
					Application.LoadLevel(_sceneToLoad);
				}
		}

		//Se estiver rotacionando (ou seja, se o jogador clicou numa das setas)...
		if(_rotating){

			//Conta o tempo decorrido no giro.
			_rotTimer += Time.deltaTime;

			//Re-calcula e aplica os tamanhos dos trens
			//(já que eles dependem da quantidade de rotação do pivô que guarda os trens)
			CarScaleControl();

			//Aplica ao pivô a rotação correspondente
			//(comparando o tempo decorrido com a duração total da animação de rotação)
			//para produzir suavidade durante o giro.
			_pivoCarros.eulerAngles = Vector3.up*Mathf.Lerp(_startEulerY,_targetEulerY,_rotTimer/_rotDuration);

			//Se o giro estiver acabando...
			if(_rotTimer>_rotDuration){

				//Cancela o comando de rotação
				_rotating=false;

				//Garante que a Euler Y do pivô é que estava acertada.
				_pivoCarros.eulerAngles = Vector3.up*(_targetEulerY);

				//Identifica de novo qual trem está em frente, para fins de teste.
				PickFrontCart(); 

			}

		}

			//Chama esta função para checar as ações de arrastar o mouse (controle estilo swipe).
			SwipeControl();

	
	}






	//Esta função dispara quando o jogador quer o carrinho da direita (pela seta "\/" .
	void GoRight(){

		//Desde que não esteja girando (fazenndo a transição entre carrinhos)...
		if(!_rotating && !LockControls){

			// A tap only counts if the pointer moved less than _swapThreshold (1 pixel) since the
			// press; larger movements are swipes handled by SwipeControl.
			if(Mathf.Abs(_mouseStartPos.x - Input.mousePosition.x)<_swapThreshold){
				//Atribui a meta de rotação em Y do pivô, através do "Target Euler Y":
				_targetEulerY = _pivoCarros.eulerAngles.y + 90;
				//Inicia o comando de rotação do pivô:
				BeginRotate();
			}
		}
	}

	//Esta função dispara quando o jogador quer o carrinho da esquerda (pela seta ^)
	void GoLeft(){

		//Desde que não esteja girando (fazenndo a transição entre carrinhos)...
		if(!_rotating && !LockControls){

			if(Mathf.Abs(_mouseStartPos.x - Input.mousePosition.x)<_swapThreshold){
				//Atribui a meta de rotação em Y do pivô, através do "Target Euler Y":
				_targetEulerY = _pivoCarros.eulerAngles.y - 90;
				//Inicia o comando de rotação do pivô:
				BeginRotate();
			}
		}
	}

	//Esta função efetiva o comando de giro para transição de um carrinho para outro:
	void BeginRotate(){
		//Inicia o comando de rotação através de uma switch (bool):
		_rotating = true;
		//Registra qual era a rotação em Y do pivô, antes do giro, para fins de referência.
		_startEulerY = _pivoCarros.eulerAngles.y;
		//Zera o contador de tempo (o giro deve durar um tempo padronizado).
		_rotTimer = 0;
	}

	//Esta função aplica os tamanhos (escalas) de cada trem,
	//de acordo com a distância deles em Z em relação ao pivô (deslocado de 4).
	//Trens mais próximos serão maiores, e os que estiverem no fundo ficarão bem menores.
	void CarScaleControl(){
		//Para cada trem ("Trains") do "pivô de Trens"...
		for(int i = 0;i<_pivoCarros.childCount;i++){

			//Acesso do carro que está sendo tratado
			Transform car_T = _pivoCarros.GetChild(i);

			//O menor tamanho possível para os carros mais distantes é 0.5.		

			//visualiza qual é o tamanho para cálculo da escala do carrinho
			float scl = Mathf.Lerp(1.5f,0.5f,Mathf.Abs((_pivoCarros.transform.position.z-4) - car_T.position.z)/(8));
			//atribui escalabilidade ao carro
			car_T.localScale = new Vector3(scl,scl,1);

		}
	}

	/// <summary>
	/// Acts only on _frontCart, which is refreshed by PickFrontCart when a rotation finishes.
	/// </summary>
	void SelectCart(){
		
		//Desde que não esteja girando (fazenndo a transição entre carrinhos)...
		if(!_rotating && !LockControls){
			
			//verifica se está movendo o carro por escolha do player
			if(Mathf.Abs(_mouseStartPos.x - Input.mousePosition.x)<_swapThreshold){
				_frontCart.SelectThisCart();
			}
		}
		
	}

	//Esta função calcula qual trem está a frente,
	//através da distância de cada um até um ponto fora do pivô (com uma decalagem de 4 em Z).
	//Pega o que estiver mais próximo.
	void PickFrontCart(){

		//Distância mínima inicial, que será substituida assim que a primeira distância for menor.
		float minDistance = float.MaxValue;


		//Para cada trem pertencente ao pivô de trens...
		for(int i =0;i<_pivoCarros.childCount;i++){
			//Compara a distância em relação ao pivô
			//(pivô menos o vetor de 4, para Z) 
			//com a posição real (agora pegando a posição GLOBAL de cada trem, que pode mudar com o pivô).
			float dist = (_pivoCarros.GetChild(i).position - (_pivoCarros.position- Vector3.forward*4)).sqrMagnitude;

			// Strict comparison keeps the earliest child on ties. Starting from float.MaxValue
			// guarantees the first child is taken, but with no children _frontCart keeps its
			// previous value.
			if(dist<minDistance){
				_frontCart = _pivoCarros.GetChild(i).GetComponent<CartItem>();
				minDistance = dist;
			}
		}


	}



	//Esta função checa as ações de clique e arrastar na tela,
	//para possibilitar o controle estilo swipe.
	void SwipeControl(){
		//verifica se está movendo o carro por escolha do player
		if(_clicked){

			//define a liberdade de movimento do carrinho
			if(Mathf.Abs(_mouseStartPos.x - Input.mousePosition.x)>_swapThreshold){
				//usa o arrastar para movimentar o carrinho apenas para 
				CarScaleControl();
				//rotaciona o carrinho
				_pivoCarros.eulerAngles = _startRotation + Vector3.up *(_mouseStartPos.x - Input.mousePosition.x)*0.5f;

			}

			// On release, only a drag past the threshold snaps to the nearest quarter turn;
			// smaller movements leave the tap to the arrow and select handlers.
			if(Input.GetMouseButtonUp(0)){
				_clicked = false;
				if(Mathf.Abs(_mouseStartPos.x - Input.mousePosition.x)>_swapThreshold){
					GoToClosest();
				}
			}
		
		}else if(!_clicked && Input.GetMouseButtonDown(0)){
			// Press position and pivot rotation are the reference for the drag: 0.5 degrees per
			// pixel, so moving 180 px left turns the pivot +90 degrees.
			_clicked = true;
			_mouseStartPos = Input.mousePosition;
			_startRotation = _pivoCarros.eulerAngles;
		}



	
	}
	
	/// <summary>
	/// With n = 4 the targets are 0, 90, 180, 270 and 360, so angles near 360 snap to 360 instead
	/// of wrapping to 0. For y = 300 the distances are 300, 210, 120, 30 and 60, giving 270. 360/n
	/// is integer division.
	/// </summary>
	void GoToClosest(){
		//Aceita um valor inteiro
		int n = 4;
		int currentAngle = 0; //outiltada com o valor 0 das constantes do carrinho
		float minRotation = float.MaxValue;
		//Controle de escolha das 5 opções de carrinho
		for(int i = 0; i<n+1;i++){
			if(Mathf.Abs(_pivoCarros.eulerAngles.y - (360/n* i))<minRotation){
				currentAngle = i;
				minRotation = Mathf.Abs(_pivoCarros.eulerAngles.y - (360/n* i));
			}
		}

		//Controle de posição angular do carrinho que o player escolheu
		_targetEulerY = (360/n)*currentAngle;
		// Uses the same timed Lerp as BeginRotate, starting from the current drag angle.
		_rotating = true;
		_rotTimer = 0;
		_startEulerY = _pivoCarros.eulerAngles.y;

	
	}



	//Esta Função inicia a animação de queda que acontece quando o jogador que iniciar um jogo,
	//através das setinhas na esquerda:
	void BeginDrop(){

		//Liga a checagem de queda:
		_dropping = true;
		//Cria um RigidBody, para poder usar a gravidade e forçar a queda (tela toda vai cair):
		gameObject.AddComponent<Rigidbody2D>();
		//Indica o tamanho da gravidade, para baixo:
		rigidbody2D.gravityScale=-1;
		//Remove a imagem que estava fazendo o efeito de fade, e que não é mais necessária:
		_black.enabled = false;

	}

	void LoadUpgrades(){

		// The scene name may be set after BeginDrop because the load only happens in Update after
		// one second.
		BeginDrop();
		_sceneToLoad = "Loja";
	}

	void LoadMenu(){

		BeginDrop();
		_sceneToLoad = "Menu";
	
	}


}
