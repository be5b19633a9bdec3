/*
 * Turns colliders tagged "Segment" into triggers when they enter this trigger, unless their
 * object's name contains "Corda"; leaving changes nothing.
 */
using UnityEngine;

public class TopJumpCheck : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.transform.tag == "Segment" && !col.transform.gameObject.name.Contains("Corda"))
        {
            col.isTrigger = true;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
    }
}
