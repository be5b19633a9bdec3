/*
 * Initialize lines the children up left to right, each Distance units after the one before; the
 * first child stays where it is.
 */
using UnityEngine;

public class RopeBridgeScript : MonoBehaviour {

    public float Distance = 15;

    public void Initialize()
    {
        for (int i = 1; i < transform.childCount; i++)
        {
            transform.GetChild(i).position = transform.GetChild(i - 1).position + Vector3.right*Distance;
        }
    }

}
