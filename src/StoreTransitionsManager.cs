/*
 * Moves the store screen between the upgrade panel, the cart store and the jewel store by playing
 * UITweeners forward or in reverse. It also slides the store overlay in and out, opens a popup,
 * loads the Menu scene, and shows or hides the gems button depending on the network. Each open
 * method records in BackScene where it came from, plays a tween and adds a completion handler.
 * That handler clears the tweeners' events and deactivates windows that are off screen. The return
 * methods read BackScene to choose which tweens to reverse.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Manages UI transitions on store screen
/// </summary>
public class StoreTransitionsManager : MonoBehaviour {
	
	public GameObject menu;
	public GameObject store;
	public GameObject popup;
	
	public GameObject storeCart;
	public GameObject mainRoot;		//main store window
	public GameObject storeJewel;
	public GameObject _PnlUpgrade;
	
	public UITweener _tweener;
	public UITweener carsStoreTweener;
	public UITweener jewelStoreTweener;
	
	
	public static StoreTransitionsManager Instance;
	
	private bool m_mainRootRemoved = false;
	private GameObject m_btnGetMoreGems;

    /// <summary>
    /// Upgrade means a store was opened from the upgrade panel, CartStore means the jewel store was
    /// opened from the cart, and JewelStore means the cart was opened from the jewel store.
    /// </summary>
    private StoreWindows	BackScene = StoreWindows.MainMenu;
	
	void Awake() {
		StartCoroutine(NetworkCheck());
		// Kept from the start: once a check has hidden the button, Find no longer sees it.
		m_btnGetMoreGems = GameObject.Find("btnGetMoreGems");
			
		Instance = this;
		
		//Intro tween
		_tweener.AddOnFinished(new EventDelegate.Callback(OnIntroCompleted));
		
		BackScene = StoreWindows.MainMenu;

	}

	public IEnumerator Start()
	{
		yield return new WaitForSeconds(1f);
		BackButtonManager.Instance.backButtonList.Add(new EventDelegate(this,"BackClick"));
	}

	public void UpgradeOpenCartStore()
	{
		BackScene = StoreWindows.Upgrade;
		
		storeCart.SetActive(true);
		carsStoreTweener.PlayForward();
		// Handlers are added again on every transition, so each completion handler begins by
		// clearing the tweeners' events before any new handler is registered.
		carsStoreTweener.AddOnFinished(new EventDelegate.Callback(UpgradeOpenCartStoreCompleted));
	}

	public void UpgradeOpenJewelStore()
	{
		BackScene = StoreWindows.Upgrade;
		
		storeJewel.SetActive(true);
		jewelStoreTweener.PlayForward();
		jewelStoreTweener.AddOnFinished(new EventDelegate.Callback(UpgradeOpenJewelStoreCompleted));
	}

	public void UpgradeOpenJewelStoreCompleted()
	{
		jewelStoreTweener.ClearEvents();
		_PnlUpgrade.SetActive(false);
	}

	void UpgradeOpenCartStoreCompleted()
	{
		carsStoreTweener.ClearEvents();
		
		_PnlUpgrade.SetActive(false);
		
	}

	public void CartOpenUpgrade()
	{
		// Only the Upgrade and JewelStore cases act. In the JewelStore case the jewel store is
		// shown again and both stores reverse together, with the finish handler attached to the
		// cart tween.
		if (BackScene == StoreWindows.Upgrade)
		{
			_PnlUpgrade.SetActive(true);
			carsStoreTweener.PlayReverse();
			carsStoreTweener.AddOnFinished(new EventDelegate.Callback(CartOpenUpgradeCompleted));
		}
		else if (BackScene == StoreWindows.JewelStore)
		{
			_PnlUpgrade.SetActive(true);
			storeJewel.SetActive(true);
			
			jewelStoreTweener.PlayReverse();
			carsStoreTweener.PlayReverse();
			
			carsStoreTweener.AddOnFinished(new EventDelegate.Callback(CartOpenUpgradeCompleted));
		}
	}

	void CartOpenUpgradeCompleted()
	{
		carsStoreTweener.ClearEvents();
		jewelStoreTweener.ClearEvents();
		
		if (BackScene == StoreWindows.Upgrade)
		{
			carsStoreTweener.ClearEvents();
			storeCart.SetActive(false);
		}
		else 
		if (BackScene == StoreWindows.JewelStore)
		{
			jewelStoreTweener.ClearEvents();
			carsStoreTweener.ClearEvents();
			
			storeJewel.SetActive(false);
			storeCart.SetActive(false);
			
			_PnlUpgrade.SetActive(true);
			
		}
	}

	public void CartOpenJewelStore()
	{
		BackScene = StoreWindows.CartStore;
		
		storeJewel.SetActive(true);
		jewelStoreTweener.PlayForward();
		jewelStoreTweener.AddOnFinished(new EventDelegate.Callback(CartOpenJewelStoreCompleted));
	}

	void CartOpenJewelStoreCompleted()
	{
		jewelStoreTweener.ClearEvents();
		carsStoreTweener.ClearEvents();
		
		// Transitions chain: once the jewel store has finished sliding in, the cart store reverses
		// behind it, and ReverseCartStoreComplete deactivates the cart only after that.
		carsStoreTweener.PlayReverse();
		
		carsStoreTweener.AddOnFinished(new EventDelegate.Callback(ReverseCartStoreComplete));
	}

	void ReverseCartStoreComplete()
	{
		jewelStoreTweener.ClearEvents();
		carsStoreTweener.ClearEvents();
		
		storeCart.SetActive(false);
	}

	public void JewelOpenUpgrade()
	{
		// Mirrors CartOpenUpgrade for the jewel store: CartStore means the jewel store was reached
		// from the cart, so the cart is reactivated and both reverse.
		if (BackScene == StoreWindows.Upgrade )
		{
			_PnlUpgrade.SetActive(true);
			jewelStoreTweener.PlayReverse();
			jewelStoreTweener.AddOnFinished(new EventDelegate.Callback(OpenUpgradeJewelCompleted));
		}
		else
		if (BackScene == StoreWindows.CartStore)
		{
			_PnlUpgrade.SetActive(true);
			storeCart.SetActive(true);
			
			carsStoreTweener.PlayReverse();
			jewelStoreTweener.PlayReverse();
			jewelStoreTweener.AddOnFinished(new EventDelegate.Callback(OpenUpgradeJewelCompleted));
		}
		
	}

	void OpenUpgradeJewelCompleted()
	{
		jewelStoreTweener.ClearEvents();
		carsStoreTweener.ClearEvents();
	
		if (BackScene == StoreWindows.Upgrade)
		{
			jewelStoreTweener.ClearEvents();
			storeJewel.SetActive(false);
			_PnlUpgrade.SetActive(true);
		}
		else
		
		if (BackScene == StoreWindows.CartStore)
		{
			jewelStoreTweener.ClearEvents();
			carsStoreTweener.ClearEvents();
			storeJewel.SetActive(false);
			storeCart.SetActive(false);
			
			_PnlUpgrade.SetActive(true);
		}
	}

	public void JewelOpenCartStore()
	{
		BackScene = StoreWindows.JewelStore;
		
	
		storeCart.SetActive(true);
		carsStoreTweener.PlayForward();
		carsStoreTweener.AddOnFinished(new EventDelegate.Callback(JewelOpenCartStoreCompleted));
	}

	void JewelOpenCartStoreCompleted()
	{
		jewelStoreTweener.ClearEvents();
		carsStoreTweener.ClearEvents();
		
		jewelStoreTweener.PlayReverse();
		
		jewelStoreTweener.AddOnFinished( new EventDelegate.Callback( ReverseJewelStoreComplete ) );
		
	}

	void ReverseJewelStoreComplete()
	{
		jewelStoreTweener.ClearEvents();
		carsStoreTweener.ClearEvents();
		storeJewel.SetActive(false);
	}

	public void BackMenuScene()
	{
		Application.LoadLevel("Menu");
	}

	public void StoreClick()
	{
		// Each click adds another CloseStore entry to the back-button list, then slides the store
		// overlay in with its own UITweener.
		BackButtonManager.Instance.backButtonList.Add(new EventDelegate(this,"CloseStore"));
		store.GetComponent<UITweener>().PlayForward();
	}
	
	public void CloseStore()
	{
		store.GetComponent<UITweener>().PlayReverse();
	}

    public void BackClick()
    {
        Application.LoadLevel("Menu");
    }
    
    public void OpenPopUp()
	{
		popup.SetActive(true);
	}
	
	void callback()
	{
		StartCoroutine(LoadMenu());
	}

	IEnumerator LoadMenu()
	{
		yield return Application.LoadLevelAsync("Menu");
	}
	
	IEnumerator NetworkCheck()
	{
		// With the restart at the end, checks repeat every five seconds plus the request time for
		// as long as the object keeps running coroutines.
		yield return new WaitForSeconds(5f);
		WWW www = new WWW("http://www.google.com.br");
		yield return www;
		
		// A null or empty error counts as connected and shows the gems button; any error hides it.
		if( string.IsNullOrEmpty( www.error ) )
		{
			Debug.Log( "Tem net!" );
			m_btnGetMoreGems.SetActive(true);
			
		} else {
			m_btnGetMoreGems.SetActive(false);
		}
		
		// Verifica de x em x segundos a conexão
		StartCoroutine(NetworkCheck());
	}
	
	public void OnIntroCompleted()
	{
		// A new delegate for the same target and method is built so that RemoveOnFinished can
		// match the one added in Awake.
		EventDelegate del = new EventDelegate();
		del.Set(this, "OnIntroCompleted");
		
		_tweener.RemoveOnFinished(del);
		
		menu.SetActive(false);
	}
}
