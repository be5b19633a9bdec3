/// <summary>
/// Nine spawnable kinds, from gems (0) to life (8), by declaration order.
/// </summary>
public enum SpawnObjects
{
    gems,
    bigGems,
    explosiveBarrel,
    wreckedCart,
    toolsBarrels,
    railBarrier,
    fallingRails,
    rope,
    life
}
