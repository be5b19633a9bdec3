public enum SpecialsType
{
    Magnetic,
    Rocket,
    Shield
}

/// <summary>
/// Upgrade state of one special; levels start at 1.
/// </summary>
public class Specials
{
    public int CurrentLevel = 1;
}
