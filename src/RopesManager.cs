/*
 * Pools the vine objects under this transform. Start lists every child as active but switches it
 * off, so the first Update moves them all to the free list. Update recycles any rope that passed
 * leftLimit or was deactivated. GetRopeToSpawn hands out a random free rope, switched on, or null
 * when none is free.
 */
using UnityEngine;
using System.Collections.Generic;

public class RopesManager : MonoBehaviour 
{
    private static RopesManager m_instance;

    public Transform leftLimit;

    private List<Transform> m_activeRopes;
    private List<Transform> m_RopesFree;
    
    //
    // Properties
    //
    public static RopesManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    //
    // Unity Methods
    //

    public void Start ()
	{
	    m_instance = this;

        m_RopesFree = new List<Transform>();
        m_activeRopes = new List<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            m_activeRopes.Add(child);
            child.gameObject.SetActive(false);
        }
	}

	// Update is called once per frame
	public void Update () 
    {
        // Walks backwards so that RemoveAt does not skip entries.
        for (int i = m_activeRopes.Count - 1; i >= 0; i--)
        {
            if (m_activeRopes[i].position.x < leftLimit.position.x || !m_activeRopes[i].gameObject.activeSelf)
            {
                m_activeRopes[i].gameObject.SetActive(false);
                m_RopesFree.Add(m_activeRopes[i]);
                m_activeRopes.RemoveAt(i);
                
            }
        }
	}
    
    public Transform GetRopeToSpawn()
    {
        if (m_RopesFree.Count == 0)
            return null;

        // The caller has to place the returned rope; it keeps whatever position it had.
        var item = m_RopesFree[Random.Range(0,m_RopesFree.Count)];
        item.gameObject.SetActive(true);
        item.gameObject.SetActive(true);
        m_activeRopes.Add(item);
        m_RopesFree.Remove(item);


        return item;
    }

	
}
