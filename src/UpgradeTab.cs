/*
 * Shows the level and big-gem upgrade price of one special, and handles its buy button.
 * UpdateTabStatus computes the price from the current level and colours the controls by whether
 * the player can afford it. At the maximum level it swaps them for a maxed-out label.
 * StarGemsClick opens the store when the player is short of big gems, and otherwise asks for
 * confirmation. On confirmation it deducts the price, raises the level, saves and refreshes the
 * tab.
 */
using Velvetra.Game.CaveCoasterScore;
using System;
using UnityEngine;

public class UpgradeTab : MonoBehaviour {

    public UILabel Level;
    public UI2DSprite StarGemSprite;
    public UILabel StarGemLabel;
    public UILabel UpgradeLabel;
    public Sprite specialSprite;
    public UILabel UpgradeMaxedOut;
    public SpecialsType Type;

    private int m_price;

    private readonly Color enabledColor = new Color(103 / 255f, 19 / 255f, 10 / 255f);
    private readonly Color disabledColor = new Color(190 / 255f, 16 / 255f, 30 / 255f);

    private void Start()
    {
        UpdateTabStatus();
    }

    private void UpdateTabStatus()
    {
        Debug.Log(Controller.Specials[Type].CurrentLevel);
        Level.text = Controller.Specials[Type].CurrentLevel.ToString();
        // The early return leaves m_price at its last computed value.
        if (Controller.Specials[Type].CurrentLevel == Controller.MAX_UPGRADE_LEVEL)
        {
            UpgradeLabel.gameObject.SetActive(false);
            StarGemSprite.gameObject.SetActive(false);
            StarGemLabel.gameObject.SetActive(false);
            UpgradeMaxedOut.gameObject.SetActive(true);
            return;
        }

        // Mathf.Pow yields a float, so the division is not truncated before Ceiling. For example,
        // a factor of 100, a ratio of 30 and level 2 give 400/30 = 13.33, which becomes 14; level
        // 0 costs 0.
        m_price = (int) Math.Ceiling(((Controller.SPECIAL_FACTOR * Mathf.Pow(Controller.Specials[Type].CurrentLevel, 2)) / Controller.GEMS_TO_BIG_GEMS));
        StarGemLabel.text =  m_price.ToString();
		
        if (Player.LoadedData.BigGems < m_price)
        {
            StarGemSprite.color = disabledColor;
            StarGemLabel.color = disabledColor;
            UpgradeLabel.color = disabledColor;
        }
        else
        {
            StarGemSprite.color = enabledColor;
            StarGemLabel.color = enabledColor;
            UpgradeLabel.color = enabledColor;
		
            // The collider is enabled only on this branch; the unaffordable branch leaves it
            // unchanged.
            StarGemSprite.parent.GetComponent<BoxCollider>().enabled = true;
        }
    }

    private void UpgradeSpecial()
    {
        Controller.Specials[Type].CurrentLevel++;
        Controller.Instance.SaveSpecialStatus();
        UpdateTabStatus();
    }

    public void StarGemsClick()
    {
        if(Player.LoadedData.BigGems < m_price)
        {
            FindObjectOfType<StoreTransitionsManager>().StoreClick();
        }
        else
        {
            string message = Localization.Get("Upgrade" + Type.ToString() + "Message");
            // string.Empty adds no separator, so at level 2 the title ends directly with 3.
            string title = Localization.Get("UpgradeTitle").Replace("{1}", Type.ToString()) + string.Empty + (Controller.Specials[Type].CurrentLevel + 1);

            UpgradeMessageBox.Instance.Show(title, message, StarGemLabel.text, specialSprite,(e) =>
                    {
                        if (e) {
                            // The label holds m_price as set by UpdateTabStatus, so parsing it
                            // deducts that same price.
                            Player.LoadedData.BigGems -= int.Parse(StarGemLabel.text);
                            UpgradeSpecial();
                            Controller.Instance.SaveUserData(Player.LoadedData);
                        }
				    }
                );
        }
    }
}
