/// <summary>
/// Four store windows, MainMenu (0) through CartStore (3), by declaration order.
/// </summary>
public enum StoreWindows
{
    MainMenu,
    Upgrade,
    JewelStore,
    CartStore
}
