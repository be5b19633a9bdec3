/// <summary>
/// Size of a rock, as one of three values numbered 0 to 2.
/// </summary>
public enum RockSize
{
    small,
    medium,
    large
}
