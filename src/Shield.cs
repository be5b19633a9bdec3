/*
 * Adding this component grants a timed shield. A Shield prefab follows the object and
 * INDESTRUCTIBLE is set. After the level-based time, the flag is cleared and both the visual and
 * the component are removed. The flag is a shared static that RocketIt also sets and clears.
 */
using UnityEngine;

public class Shield : MonoBehaviour {

    GameObject m_shield;
	// Use this for initialization
	public void Start ()
	{
        m_shield = Instantiate(Resources.Load("Prefabs/Shield"),transform.position,Quaternion.identity) as GameObject;
        m_shield.GetComponent<FollowTarget>().Target = transform;
	    Controller.INDESTRUCTIBLE = true;
        Invoke("RemoveShield",Controller.Instance.CalculateTime(Controller.Specials[SpecialsType.Shield].CurrentLevel));
	}

    void RemoveShield()
    {
        Controller.INDESTRUCTIBLE = false;
        Destroy(m_shield);
        Destroy(this);
    }
}
