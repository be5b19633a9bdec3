using UnityEngine;

public class DestroyAfter : MonoBehaviour {

    public float LifeTime;

	// LifeTime is set just after AddComponent, so counting starts in Start.
	void Start () {
        Invoke("DestroyIt", LifeTime);
	}

    void DestroyIt()
    {
        Destroy(gameObject);
    }
}
