/*
 * Loads spawnable prefabs from Resources in Awake, so other scripts can read them from this
 * component from Start on. The fields are hidden in the inspector and set by code.
 */
using UnityEngine;

public class SpawnPointResources : MonoBehaviour {
	[HideInInspector]
	public GameObject GemPrefab;
	[HideInInspector]
	public GameObject ObstaculoPrefab;
	[HideInInspector]
	public GameObject MinerPrefab;
	[HideInInspector]
	public GameObject BigGemPrefab;
	[HideInInspector]
	public GameObject MagneticPrefab;
	[HideInInspector]
	public GameObject ShieldPrefab;
	[HideInInspector]
	public GameObject RockPrefab;
	[HideInInspector]
	public GameObject RocketPrefab;
	[HideInInspector]
    public GameObject RopeBridgePrefab;
    [HideInInspector]
    public GameObject SegGroupPrefab;
    [HideInInspector]
    public GameObject[] Rocks;
    

    void Awake()
    {
        // Resources.Load returns null for a path with no matching asset, which leaves that field
        // null.
        RockPrefab = Resources.Load<GameObject>("Prefabs/Rock");
        GemPrefab = Resources.Load<GameObject>("Prefabs/Diamond");
        MinerPrefab = Resources.Load<GameObject>("Prefabs/Carinha");
        BigGemPrefab = Resources.Load<GameObject>("Prefabs/DiamondBag");
        ObstaculoPrefab = Resources.Load<GameObject>("Prefabs/Obstaculo");
        RopeBridgePrefab = Resources.Load<GameObject>("Prefabs/RopeBridge");
        // Rocks is ordered small, medium, then large; the last entry and RockPrefab load the same
        // Prefabs/Rock asset.
        Rocks = new GameObject[3];
        Rocks[0] = Resources.Load<GameObject>("Prefabs/Rock_Small");
        Rocks[1] = Resources.Load<GameObject>("Prefabs/Rock_Medium");
        Rocks[2] = Resources.Load<GameObject>("Prefabs/Rock");
    }
}
