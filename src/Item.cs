/*
 * A store entry for one cart. Start checks whether ID is among the player's unlocked carts. Buy
 * either spends BigGems and unlocks the cart or, if the price is not covered, shows the Confirm
 * dialog, whose store choice opens the store. PlayGame selects the cart and loads the Loading
 * scene.
 */
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;

public class Item : MonoBehaviour
{
    public Controller.Carts ID;
    public string Nome;
    public float Price;
    public UILabel text;
    public GameObject pnlBuy;
    public GameObject pnlPlay;

    private bool m_enabled;
    public bool Enabled
    {
        get { return m_enabled; }
    }

    public void Start()
    {
        m_enabled = Player.LoadedData.UnlockedCarts.Contains(ID);
    }

    public void Buy()
    {
        if (Price <= Player.LoadedData.BigGems)
        {
            // The comparison uses the float price but the cast truncates the amount subtracted, so
            // a price of 10.7 deducts 10.
            Player.LoadedData.BigGems -= (int)Price;
            Player.LoadedData.UnlockedCarts.Add(ID);
            Controller.Instance.SaveUserData(Player.LoadedData);
            m_enabled = true;
            pnlPlay.SetActive(true);
            pnlBuy.SetActive(false);
        }
        else
        {
            // The player's choice comes back through callback, where only toStore does anything.
            Confirm.Instance.Show(callback);
        }
    }

    private void callback(ConfirmOption option)
    {
        switch (option)
        {
            case ConfirmOption.none:
                break;
            case ConfirmOption.toStore:
                StoreTransitionsManager.Instance.StoreClick();
                break;
            case ConfirmOption.cancel:
                break;
        }
    }

    public void PlayGame()
    {
        Controller.SelectCart(ID);
        Application.LoadLevel("Loading");
    }
}
