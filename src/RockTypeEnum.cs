/// <summary>
/// Kind of rock, one of three values numbered 0 to 2 in declaration order.
/// </summary>
public enum RockTypeEnum
{
    RailDestroyer,
    Low,
    High
}
