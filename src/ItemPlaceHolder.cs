/*
 * Flags a spawn point as Used; ItemSpawner skips flagged points, and only its gem spawning sets
 * the flag.
 */
using UnityEngine;

public class ItemPlaceHolder : MonoBehaviour
{
    public bool Used { get; set; }
}
