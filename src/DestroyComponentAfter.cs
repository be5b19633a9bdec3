using UnityEngine;

/// <summary>
/// Removes Comp, then itself, LifeTime seconds after it starts.
/// </summary>
public class DestroyComponentAfter : MonoBehaviour {

    public Component Comp;
    public float LifeTime;

	void Start () {
        Invoke("DestroyComp", LifeTime);
	}

    void DestroyComp()
    {
        Destroy(Comp);
        Destroy(this);
    }
}
