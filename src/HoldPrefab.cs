/*
 * Component that only stores one public prefab reference and has no behavior.
 */
using UnityEngine;

public class HoldPrefab : MonoBehaviour {

    public GameObject HoldingPrefab;

}
