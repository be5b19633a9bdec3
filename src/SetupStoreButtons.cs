/*
 * Fills a gem pack's labels from the IAPSkus tables for the chosen item, formatting the price as
 * currency for Portuguese and padding it with zeros otherwise.
 */
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;

public class SetupStoreButtons : MonoBehaviour
{
    public IAPSkus.Itens item;
    public UILabel lblValue;
    public UILabel lblText;

    public void Start()
    {
        lblValue.text = IAPSkus.GEMS_TIERS[item].ToString();
        if (Localization.language == "Portugues")
        {
            lblText.text = IAPSkus.GEMS_TIERS[item].ToString() + " " + Localization.Get("GemsFor") + " R" + string.Format("{0:C}", IAPSkus.GEMS_PRICE_BR[item]);
        }
        else { 
            // PadRight pads to three characters, so a price string of three or more characters,
            // such as 0.99, is left as it is.
            lblText.text = IAPSkus.GEMS_TIERS[item].ToString() + " " + Localization.Get("GemsFor") + " $ " + IAPSkus.GEMS_PRICE_EN[item].ToString().PadRight(3, '0');
        }
    }
}
