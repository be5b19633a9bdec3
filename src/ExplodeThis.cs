using UnityEngine;

/// <summary>
/// Throws this object itself, with the ranges of ExplodeChilds.
/// </summary>
public class ExplodeThis : ExplodeChilds
{
    protected override void Explode()
    {
        Throw(transform);
    }
}
