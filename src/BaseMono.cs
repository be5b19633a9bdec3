/*
 * Base class that caches the GameObject, Transform and common components in short fields during
 * Awake, so subclasses can skip repeated lookups. Components missing from the object leave their
 * field null. A subclass that declares its own Awake must call base.Awake to get this caching.
 */
using UnityEngine;

public class BaseMono : MonoBehaviour
{
    [HideInInspector]
    public GameObject G;
    [HideInInspector]
    public Transform T;
    [HideInInspector]
    public Rigidbody RB;
    [HideInInspector]
    public Rigidbody2D R2;
    [HideInInspector]
    public AudioSource A;
    [HideInInspector]
    public Light L;
    [HideInInspector]
    public Collider C;
    [HideInInspector]
    public Collider2D C2;
    [HideInInspector]
    public Renderer RD;
    [HideInInspector]
    public SpriteRenderer SRD;

    protected void Awake()
    {
        G = gameObject;
        T = transform;
        RB = rigidbody;
        R2 = rigidbody2D;
        A = audio;
        L = light;
        C = collider;
        C2 = collider2D;
        RD = renderer;
        SRD = GetComponent<SpriteRenderer>();
    }
}
