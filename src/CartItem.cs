using UnityEngine;

public class CartItem : MonoBehaviour {
	public int RequiredJewel;
	public int UnlockCost;
	public int CartIndex;

	bool _locked, _toUnlock, _owned;
	public GameObject PopUp;
	GameObject[] _states;
	CarShopManager _shop;

	/// <summary>
	/// A cart's purchase state lives in PlayerPrefs under its object name plus "Cart"; a missing
	/// key is created as 0 (not owned).
	/// </summary>
	void Start () {

		//valida o valor da soma diamante+esmeralda do player
		float jewelMan = 0;
		if(PlayerPrefs.HasKey("JewelManagerIndex")){
			jewelMan = PlayerPrefs.GetInt("JewelManagerIndex");
		}

		//nome da peça selecionada
		string name = transform.name+"Cart";
		//valida se o carro foi comprado
		if(!PlayerPrefs.HasKey(name)){
			PlayerPrefs.SetInt(name,0);
			PlayerPrefs.Save();
		}
		// Only the stored value 1 means owned. The cart is locked unless JewelManagerIndex is
		// greater than RequiredJewel, and shows its price when the two are equal or it is not
		// owned.
		_owned = PlayerPrefs.GetInt(name) == 1;

		//verifica se o carro está bloqueado
		_locked = !(RequiredJewel < jewelMan); 

		//atualiza o comprar
		_toUnlock = RequiredJewel == jewelMan || !_owned;

		//Encontra o shopmanager
		_shop = FindObjectOfType<CarShopManager>();

		//se houver um carrinho modelo
		if(RequiredJewel !=-1){
			// RequiredJewel -1 marks a cart without state children. The array order must match
			// ManageRenderers: 0 locked, 1 price, 2 unlocked.
			_states = new GameObject[]{transform.FindChild("btnCartLocked").gameObject,
				transform.FindChild("btnCartPrice").gameObject, transform.FindChild("Cart").gameObject};
			ManageRenderers();
			PopUp.SetActive(false);
			_states[1].transform.FindChild("cost").GetComponent<TextMesh>().text = UnlockCost.ToString();
		}

		//Seleciona se o selecionar está existindo
		if(!PlayerPrefs.HasKey("SelectedCart")){
			PlayerPrefs.SetInt("SelectedCart",0);
		}

		ManageSelectionMark();

	}

	public void SelectThisCart(){
		if(_locked){
			return;
		}else if(_toUnlock){
			// Buying only unlocks the cart; selecting it takes another tap. The new diamond total
			// is written to the "Diamonds" key.
			if(_shop.Diamonds >= UnlockCost){
				_shop.Diamonds -= UnlockCost;
				//Desbloqueando o carro
				_toUnlock = false;
				if(RequiredJewel !=-1){
					ManageRenderers();
				}
				//registra a compra do carrinho
				PlayerPrefs.SetInt(transform.name+"Cart",1);
				PlayerPrefs.Save();
				PlayerPrefs.SetInt("Diamonds",_shop.Diamonds);
				PlayerPrefs.Save();
			}
			return;
		}else{
			//Fazer um load do carrinho pro player na tela de jogo
			PlayerPrefs.SetInt("SelectedCart",CartIndex);
			PlayerPrefs.Save();
			// Every cart refreshes its mark, so only the one whose index matches SelectedCart
			// shows it.
			CartItem[] car = FindObjectsOfType<CartItem>();
			for(int i = 0;i<car.Length;i++){
				car[i].ManageSelectionMark();
			}
		}
	}

	void Unpop(){
		// Hiding the popup also returns control to the shop.
		PopUp.SetActive(false);
		//Desbloqueia os controles
		_shop.LockControls = false;
	}

	//Esta função ativa o Renderizador do estado apropriado do carrinho, e desativa os demais.
	//Considera que :
	//0 = trava (jogador não atingiu pontos suficientes),
	//1 = custo (o preço foi atingido), 
	//2 = já destrancado  (o jogador já comprou este trem).
	void ManageRenderers(){
		
		for(int i =0;i<_states.Length;i++){
			_states[i].SetActive(false);
		}
		int selectedRen = 0;
		if(_locked){
			selectedRen = 0;
		} else if(_toUnlock){
			selectedRen =1;
		}else{
			selectedRen =2;
		}

		_states[selectedRen].SetActive(true);
	}



	public void ManageSelectionMark(){
		transform.FindChild("cartSelected").gameObject.SetActive(CartIndex == PlayerPrefs.GetInt("SelectedCart"));
	}
}
