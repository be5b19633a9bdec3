/*
 * Pools the MinerOnRail children, all of them counted active at Start. Update returns any miner
 * past leftLimit or deactivated to the free list, and GetMiner reactivates a random free miner for
 * ItemSpawner's life pickups, loading it with the current Life.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LifeManager : MonoBehaviour
{
    private static LifeManager m_instance;
    public static LifeManager Instance
    {
		get
		{
			return m_instance;
		}
	}

    //miners past this left limit go back to the free pool
    public Transform leftLimit;

    private List<MinerOnRail> m_activeMiners;
    private List<MinerOnRail> m_minersFree;

    public void Start()
    {
        m_instance = this;
        m_activeMiners = transform.GetComponentsInChildren<MinerOnRail>().ToList<MinerOnRail>();
        m_minersFree = new List<MinerOnRail>();
    }

    public void Update()
    {
        // Walks backward so that RemoveAt does not skip the element after a removed one.
        for (int i = m_activeMiners.Count-1; i >=0; i--)
        {
            if(m_activeMiners[i].transform.position.x < leftLimit.position.x || !m_activeMiners[i].gameObject.activeSelf)
            {
                m_minersFree.Add(m_activeMiners[i]);
                m_activeMiners.RemoveAt(i);
            }
        }
    }

    public MinerOnRail GetMiner()
    {
        // Returns null when no miner is free; the integer Range upper bound is exclusive, so any
        // free miner can be picked.
        if (m_minersFree.Count == 0)
            return null;
        MinerOnRail g = m_minersFree[UnityEngine.Random.Range(0, m_minersFree.Count)];
        g.gameObject.SetActive(true);
        g.LoadGuy(GameManager.Instance.Data.Life);
        m_activeMiners.Add(g);
        m_minersFree.Remove(g);
        return g;
    }

   
}
