/*
 * Each frame, reads the cart centered in ControlCarousel, shows its localized description and
 * skill sprite, and refreshes the gem counters. Start collects the children of gridScroll. When
 * the centered cart changes, each child shows btnPlay if it is unlocked or btnPrice if it is
 * locked, but only for the child whose ID matches the centered one.
 */
using System.Collections.Generic;
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;

public class StoreCartManager : MonoBehaviour
{
    public UITweener m_tweener;
    public GameObject _panelMaster;
    public ControlCarousel carousel;
    public UILabel gems;
    public UILabel bigGems;
    public GameObject gridScroll;
    public UILabel description;
    public UI2DSprite cartSkills;

    /// <summary>
    /// This is nullable so that the first frame with a centered item differs from it and triggers
    /// the button refresh.
    /// </summary>
    private Controller.Carts? CartID;
    private List<GameObject> Carts;

    // Use this for initialization
    void Start()
    {
        Carts = new List<GameObject>();
        for (int i = 0; i < gridScroll.transform.childCount; i++)
        {
            Carts.Add(gridScroll.transform.GetChild(i).gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Until the carousel has centered an item there is nothing to show, so the gem labels also
        // wait.
        if (carousel.GetCurrentItem() == null)
            return;

        // Carts without a case here keep the previous description and sprite.
        switch (carousel.GetCurrentItem().ID)
        {
            case Controller.Carts.mine:
                description.text = string.Format(Localization.Get("Mine"));
                cartSkills.sprite2D = Resources.Load<Sprite>("Sprites/Loja/cartStandard");
                break;
            case Controller.Carts.kron:
                description.text = string.Format(Localization.Get("Kron"));
                cartSkills.sprite2D = Resources.Load<Sprite>("Sprites/Loja/cartGryphon");
                break;
            case Controller.Carts.spaceShip:
                description.text = string.Format(Localization.Get("SpaceShip"));
                cartSkills.sprite2D = Resources.Load<Sprite>("Sprites/Loja/cartK37Prototype");
                break;
            case Controller.Carts.bike:
                description.text = string.Format(Localization.Get("Bike"));
                cartSkills.sprite2D = Resources.Load<Sprite>("Sprites/Loja/cartHarley");
                break;
        }

        gems.text = Player.LoadedData.Gems.ToString();
        bigGems.text = Player.LoadedData.BigGems.ToString();

        // Buttons refresh only when the centered cart changes.
        if (CartID != carousel.GetCurrentItem().ID)
        {
            CartID = carousel.GetCurrentItem().ID;
            foreach (var cart in Carts)
            {
                // Only the button for the cart's current locked or unlocked state is toggled; the
                // other button is left as it was.
                if (cart.GetComponent<Item>().Enabled)
                {
                    cart.transform.FindChild("btnPlay").gameObject.SetActive(CartID == cart.GetComponent<Item>().ID);
                }
                else
                {
                    cart.transform.FindChild("btnPrice").gameObject.SetActive(CartID == cart.GetComponent<Item>().ID);
                }
            }
        }
    }
}
