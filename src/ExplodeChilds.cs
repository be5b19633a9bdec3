using UnityEngine;

/// <summary>
/// Throws every child that has a 2D body with a random force and torque in the given ranges, once,
/// when it starts (the ranges are set just after AddComponent).
/// </summary>
public class ExplodeChilds : MonoBehaviour
{
    public float XMinForce, XMaxForce;
    public float YMinForce, YMaxForce;
    public float TorqueMin, TorqueMax;

    protected void Start()
    {
        Explode();
    }

    protected virtual void Explode()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Throw(transform.GetChild(i));
        }
    }

    protected void Throw(Transform target)
    {
        if (target.rigidbody2D == null)
            return;
        target.rigidbody2D.AddForce(new Vector2(Random.Range(XMinForce, XMaxForce), Random.Range(YMinForce, YMaxForce)));
        target.rigidbody2D.AddTorque(Random.Range(TorqueMin, TorqueMax));
    }
}
