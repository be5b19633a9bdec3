/// <summary>
/// The kinds a Mission's Type can take; CreateMissions uses seven of these nine.
/// </summary>
public enum MissionsTypes
{
    Meters,
    Diamonds,
    RopesGrabbed,
    GuysPicked,
    Sectors,
    MetersFullCart,
    MetersWithoutDiamonds,
    DeathBetween,
    TimesRunned
}
