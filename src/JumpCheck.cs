/*
 * Watches trigger contacts with colliders tagged Segment. On entry it makes the segment's collider
 * solid, records the segment and passes it to JumpMethod. On exit it removes it, so RailColliding
 * counts the segments currently touched. The list is emptied every three seconds, so the count can
 * read zero while contact goes on.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpCheck : MonoBehaviour
{
    private List<Transform> _railsColliding;
    /// <summary>
    /// Must be set before the first Segment trigger entry, because OnTriggerEnter2D calls it
    /// directly.
    /// </summary>
    public JumpMethodDelegate JumpMethod { get; set; }
    private float _cleanTimer;
    private float _cleanTimeCD;

    public int RailColliding
    {
        get
        {
            return _railsColliding.Count;
        }
    }

    private void Awake()
    {
        _railsColliding = new List<Transform>();
        _cleanTimer = 0;
        _cleanTimeCD = 3;
        
    }

    private void Update()
    {
        if ((_cleanTimer += Time.deltaTime) > _cleanTimeCD)
        {
            _cleanTimer = 0;
            _railsColliding = new List<Transform>();
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (col.transform.tag == "Segment")
        {
            // Also switches the segment solid on every stay callback, not only on entry.
            col.isTrigger = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.transform.tag == "Segment")
        {
            col.isTrigger = false;
            _railsColliding.Add(col.transform);
            JumpMethod(col);
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.transform.tag == "Segment")
        {
            _railsColliding.Remove(col.transform);
        }
    }
}
