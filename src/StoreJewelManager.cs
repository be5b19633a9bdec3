/*
 * Each frame, shows the player's gem counts. Once CarouselJewelControl has a centered jewel, it
 * fills the description from the localized DescriptionJewels format with that jewel's required
 * count from Controller.Jewels and its Nome.
 */
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;


public class StoreJewelManager : MonoBehaviour
{

    public CarouselJewelControl carousel;
    public UILabel gems;
    public UILabel bigGems;
    public UILabel description;

    // Update is called once per frame
    void Update()
    {
        // The counters update before the null check, so they show even while no jewel is centered.
        gems.text = Player.LoadedData.Gems.ToString();
        bigGems.text = Player.LoadedData.BigGems.ToString();

        if (carousel.GetCurrentItem() == null)
            return;

        // Every case runs the same scan for the Controller.Jewels entry whose key matches the
        // case; types without a case leave the description unchanged.
        switch (carousel.GetCurrentItem().ID)
        {

            case JewelsTypes.Ring:

                // The collection is walked rather than indexed, so a type missing from it leaves
                // the text as it was instead of failing a lookup.
                foreach (var jewel in Controller.Jewels)
                {
                    if (jewel.Key == JewelsTypes.Ring)
                    {
                        // The required count goes in as format argument 0 and Nome as argument 1.
                        description.text = string.Format(
                                Localization.Get("DescriptionJewels"), jewel.Value, carousel.GetCurrentItem().Nome
                                );
                    }
                }

                break;

            case JewelsTypes.Earring:

                foreach (var jewel in Controller.Jewels)
                {
                    if (jewel.Key == JewelsTypes.Earring)
                    {
                        description.text = string.Format(
                                Localization.Get("DescriptionJewels"), jewel.Value, carousel.GetCurrentItem().Nome
                                );
                    }
                }

                break;

            case JewelsTypes.Necklace:

                foreach (var jewel in Controller.Jewels)
                {
                    if (jewel.Key == JewelsTypes.Necklace)
                    {
                        description.text = string.Format(
                                Localization.Get("DescriptionJewels"), jewel.Value, carousel.GetCurrentItem().Nome
                                );
                    }
                }

                break;

            case JewelsTypes.Brooch:

                foreach (var jewel in Controller.Jewels)
                {
                    if (jewel.Key == JewelsTypes.Brooch)
                    {
                        description.text = string.Format(Localization.Get("DescriptionJewels"), jewel.Value, carousel.GetCurrentItem().Nome
                        );
                    }
                }

                break;

            case JewelsTypes.Tiara:

                foreach (var jewel in Controller.Jewels)
                {
                    if (jewel.Key == JewelsTypes.Tiara)
                    {
                        description.text = string.Format(
                                Localization.Get("DescriptionJewels"), jewel.Value, carousel.GetCurrentItem().Nome
                                );
                    }
                }
                break;
            // Kron here is a JewelsTypes value, separate from the cart of the same name.
            case JewelsTypes.Kron:

                foreach (var jewel in Controller.Jewels)
                {
                    if (jewel.Key == JewelsTypes.Kron)
                    {
                        description.text = string.Format(
                                Localization.Get("DescriptionJewels"), jewel.Value, carousel.GetCurrentItem().Nome
                                );
                    }
                }
                break;
        }
    }
}
