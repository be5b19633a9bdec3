using UnityEngine;

/// <summary>
/// Keeps this object on Target: on both axes, or only on x when X is set. With OnlyAfterPass it
/// starts following once Target has passed it.
/// </summary>
public class FollowTarget : MonoBehaviour
{
    public Transform Target;
    public bool X;
    public bool OnlyAfterPass;

    private bool m_passed;

    void LateUpdate()
    {
        if (Target == null)
            return;
        if (OnlyAfterPass && !m_passed)
        {
            if (Target.position.x < transform.position.x)
                return;
            m_passed = true;
        }
        transform.position = new Vector3(Target.position.x, X ? transform.position.y : Target.position.y, transform.position.z);
    }
}
