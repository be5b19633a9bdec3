using UnityEngine;

/// <summary>
/// Holds the local x this object has after its first frame, so it only slides along y.
/// </summary>
public class FixXLocalPos : MonoBehaviour
{
    private float m_x;
    private bool m_taken;

    void LateUpdate()
    {
        if (!m_taken)
        {
            m_x = transform.localPosition.x;
            m_taken = true;
        }
        transform.localPosition = new Vector3(m_x, transform.localPosition.y, transform.localPosition.z);
    }
}
