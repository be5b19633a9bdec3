/*
 * On Awake, instantiates one randomly chosen entry of Prefabs as a child of this transform, at its
 * position and rotation, with unit local scale.
 */
using UnityEngine;

public class RandomPrefab : MonoBehaviour {

    public GameObject[] Prefabs;

	// Use this for initialization
    void Awake()
    {
        Random.seed++;
        var bg = Instantiate(Prefabs[Random.Range(0, Prefabs.Length)], transform.position, transform.rotation) as GameObject;
        bg.transform.parent = transform;
        bg.transform.localScale = Vector3.one;
	}
}
