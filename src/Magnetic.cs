/*
 * Runs a timed magnet power-up: on Awake it spawns the effect prefab attached to this object,
 * raises the global magnetic flag and starts a countdown whose length comes from the Magnetic
 * special's current level. When the countdown ends, the flag is cleared and both the effect and
 * this component are destroyed.
 */
using UnityEngine;
using System.Collections;

public class Magnetic : MonoBehaviour
{
    private float m_maxTime;

    private GameObject m_magneticEffect;


    public void Awake()
    {
        m_magneticEffect = Instantiate(Resources.Load("Prefabs/MagneticEffect"), transform.position, Quaternion.identity) as GameObject;
        m_magneticEffect.transform.parent = transform;
        m_magneticEffect.GetComponent<FollowTarget>().Target = transform;

        m_maxTime = Controller.Instance.CalculateTime(Controller.Specials[SpecialsType.Magnetic].CurrentLevel);
        
        Controller.MAGNETIC_ACTIVE = true;
        StartCoroutine(CancelMagnetic(m_maxTime));

    }

    private IEnumerator CancelMagnetic(float time)
    {
        // Real time since startup is used, so the countdown ignores Time.timeScale.
        float t = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - t < time)
        {
            yield return null;
        }

        Controller.MAGNETIC_ACTIVE = false;
        Destroy(m_magneticEffect);
        Destroy(this);
    }

}
