/*
 * When StartShake is called, jiggles the object up and down for one second of real time,
 * alternating 0.05 units below and above its starting height every 0.05 seconds.
 */
using UnityEngine;
using System.Collections;

public class Shake : MonoBehaviour
{

    public Vector2 shakeOffset;
    private Transform m_transform;
    private Vector3 m_initialPosition;
    private bool m_startShake;

    public void StartShake()
    {
        m_transform = transform;
        m_initialPosition = new Vector3(m_transform.position.x,m_transform.position.y,m_transform.position.z);
        StartCoroutine(ShakeElement());
    }
    
    IEnumerator ShakeElement()
    {
        var time = Time.realtimeSinceStartup;
        var pos = transform.position;
        int count = 0;
        while(Time.realtimeSinceStartup - time < 1)
        {
            
            count++;
            // count is 1 on the first pass, so the first move is downward.
            if (count % 2 == 0)
            {
                // X is read again each step, so the object can keep moving sideways while it
                // shakes; only y and z are held to the start values.
                transform.position = new Vector3(m_transform.position.x, pos.y + .05f, pos.z);
            }
            else
            {
                transform.position = new Vector3(m_transform.position.x, pos.y - .05f, pos.z);
            }

            yield return new WaitForSeconds(0.05f);
        }
        // Back at the start height once the shake ends.
        transform.position = new Vector3(m_transform.position.x, pos.y, pos.z);
    }
}
