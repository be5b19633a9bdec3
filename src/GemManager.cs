/*
 * Pools the gem transforms placed as children of this object, all of them counted active at Start.
 * Update moves any gem that has passed leftLimit or been deactivated into the free list, and
 * GetGemToSpawn reactivates a random free gem for ItemSpawner. While the magnet is active, Update
 * also calls each active gem's Reset so it is pulled toward the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class GemManager : MonoBehaviour
{
    private static GemManager m_instance;
    public static GemManager Instance
    {
		get
		{
			return m_instance;
		}
	}

    public Transform leftLimit;

    private List<Transform> m_activeGems;
    private List<Transform> m_gemsFree;

	public void Start()
    {
        m_instance = this;
        m_gemsFree = new List<Transform>();
        m_activeGems = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            m_activeGems.Add(transform.GetChild(i));
        }
	}
	
	public void Update()
    {
        // Walks backward so that RemoveAt does not skip the element after a removed one.
        for (int i = m_activeGems.Count - 1; i >= 0; i--)
        {
            if(Controller.MAGNETIC_ACTIVE)
            {
                m_activeGems[i].GetComponent<Gem>().Reset();
            }
            if (m_activeGems[i].position.x < leftLimit.position.x || !m_activeGems[i].gameObject.activeSelf)
            {
                m_gemsFree.Add(m_activeGems[i]);
                m_activeGems.RemoveAt(i);
            }
        }
	}

    public Transform GetGemToSpawn()
    {
        // Returns null when no gem is free, so callers must check the result.
        if (m_gemsFree.Count == 0)
            return null;
        // The integer Range upper bound is exclusive, so Count lets every free gem be picked.
        Transform t = m_gemsFree[UnityEngine.Random.Range(0, m_gemsFree.Count)];
        t.gameObject.SetActive(true);
        t.GetComponent<Gem>().Reset();
        m_activeGems.Add(t);
        m_gemsFree.Remove(t);
        return t;
    }
}
