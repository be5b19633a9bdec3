using UnityEngine;

/// <summary>
/// Called by JumpCheck with the rail segment the cart touched.
/// </summary>
public delegate void JumpMethodDelegate(Collider2D col);
