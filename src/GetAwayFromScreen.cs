using UnityEngine;

/// <summary>
/// Moves the object steadily along Direction; DestroyComponentAfter is handed this component.
/// </summary>
public class GetAwayFromScreen : MonoBehaviour {

    public Vector3 Direction = new Vector3(0, 1, 0);
    public float Velocity = 30f;
    public float LifeTime = 2f;

	// Use this for initialization
	void Start () {
        var after = gameObject.AddComponent<DestroyComponentAfter>();
        after.Comp = this;
        after.LifeTime = LifeTime;
	}
	
	// Update is called once per frame
	void Update () {
        // Scaled by deltaTime so the speed is in units per second, independent of frame rate.
        transform.position += Direction * Velocity * Time.deltaTime;
	}
}
