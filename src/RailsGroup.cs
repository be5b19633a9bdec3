/*
 * A reusable group of rail segments. Start caches its colliders, item placeholders, spawner and
 * shake, and RailsManager calls Reset when it moves the group back into play. Reset returns every
 * child collider to trigger mode, frees all placeholders and spawns new items, so it relies on
 * Start having filled those caches.
 */
using UnityEngine;
using System.Linq;

public class RailsGroup : MonoBehaviour 
{

    public bool FallingGroup = false;

    private Collider2D[] m_childColliders;
    private Transform m_transform;
    private Collider2D m_Collider;
    private ItemPlaceHolder[] m_itensPlaceholder;
    private ItemSpawner m_itemSpawner;
    private Shake m_shake;

    //
    // Properties
    //

    public ItemPlaceHolder[] ItensPlaceHolder
    {
        get { return m_itensPlaceholder; }
        set { m_itensPlaceholder = value; }
    }
    
    //
    // Unity Methods
    //

    public void Start()
    {
        m_Collider = collider2D;
        m_shake = GetComponent<Shake>();
        // GetComponentsInChildren also returns a collider on the group's own object.
        m_childColliders = GetComponentsInChildren<Collider2D>();
        m_itensPlaceholder = GetComponentsInChildren<ItemPlaceHolder>();
        m_itemSpawner = GetComponent<ItemSpawner>();

        // Only falling groups get a body on start; Reset removes it again when the group is
        // reused.
        if (FallingGroup && !rigidbody2D)
        {
            gameObject.AddComponent<Rigidbody2D>();
        }
    }

    internal void Reset()
    {
        bool hadBody = rigidbody2D;
        if (rigidbody2D)
        {
            // Removed immediately; hadBody remembers it for the shake below.
            DestroyImmediate(rigidbody2D);
        }

        for (int i = 0; i < m_childColliders.Count(); i++)
        {
            m_childColliders[i].isTrigger = true;
        }

        for (int i = 0; i < m_itensPlaceholder.Length; i++)
        {
            m_itensPlaceholder[i].Used = false;
        }

        m_Collider.isTrigger = true;
        m_itemSpawner.Spawn();

        // A group that came back with a body shakes at its new position.
        if (hadBody)
        {
            m_shake.StartShake();
        }
    }
}
