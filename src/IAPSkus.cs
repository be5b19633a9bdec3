using System.Collections.Generic;

/// <summary>
/// The gem packs of the store: the names of Itens are the store SKUs.
/// </summary>
public static class IAPSkus
{
    public enum Itens
    {
        gem_tier_01,
        gem_tier_02,
        gem_tier_03,
        gem_tier_04
    }

    // Big gems in each pack.
    public static Dictionary<Itens, int> GEMS_TIERS = new Dictionary<Itens, int>
    {
        { Itens.gem_tier_01, 100 },
        { Itens.gem_tier_02, 300 },
        { Itens.gem_tier_03, 700 },
        { Itens.gem_tier_04, 1500 }
    };

    // Prices in dollars.
    public static Dictionary<Itens, float> GEMS_PRICE_EN = new Dictionary<Itens, float>
    {
        { Itens.gem_tier_01, 0.99f },
        { Itens.gem_tier_02, 2.99f },
        { Itens.gem_tier_03, 4.99f },
        { Itens.gem_tier_04, 9.99f }
    };

    // Prices in reais.
    public static Dictionary<Itens, float> GEMS_PRICE_BR = new Dictionary<Itens, float>
    {
        { Itens.gem_tier_01, 2.99f },
        { Itens.gem_tier_02, 8.99f },
        { Itens.gem_tier_03, 14.99f },
        { Itens.gem_tier_04, 29.99f }
    };
}
