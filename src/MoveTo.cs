using UnityEngine;

/// <summary>
/// Flies this object to Target and destroys it there. With Effect it first bursts out in a random
/// direction, slowing by Desacceleration each frame until MinVelocity or MaxRange is reached, then
/// speeds up again towards Target. Velocities are in units per frame.
/// </summary>
public class MoveTo : MonoBehaviour
{
    public Transform Target;
    public float InitialVelocity;
    public float MaxRange;
    public float Desacceleration;
    public float MinVelocity;
    public bool Effect;

    private Vector3 m_start;
    private Vector3 m_direction;
    private float m_velocity;
    private bool m_bursting;

    void Start()
    {
        m_start = transform.position;
        m_velocity = InitialVelocity;
        m_bursting = Effect;
        m_direction = Random.insideUnitCircle.normalized;
    }

    void Update()
    {
        if (m_bursting)
        {
            transform.position += m_direction * m_velocity;
            m_velocity -= Desacceleration;
            if (m_velocity <= MinVelocity || Vector3.Distance(m_start, transform.position) >= MaxRange)
            {
                m_bursting = false;
                m_velocity = MinVelocity;
            }
            return;
        }
        if (Target == null)
        {
            Destroy(gameObject);
            return;
        }
        if (Effect)
            m_velocity = Mathf.Min(m_velocity + Desacceleration, InitialVelocity);
        Vector3 toTarget = Target.position - transform.position;
        if (toTarget.magnitude <= m_velocity)
        {
            transform.position = Target.position;
            Destroy(gameObject);
            return;
        }
        transform.position += toTarget.normalized * m_velocity;
    }
}
