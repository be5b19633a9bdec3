/*
 * Pools big gem objects kept as children of this object. Start counts every child as active and
 * sets Instance. Update moves any active gem that is left of leftLimit or deactivated into the
 * free list. GetBigGemToSpawn reactivates a random free gem and returns it, or returns null when
 * none is free. Start must run first, since it creates both lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of big gem children, like GemManager: a big gem is freed once off screen or disabled.
/// </summary>
public class BigGemManager : MonoBehaviour
{
    private static BigGemManager m_instance;
    public static BigGemManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    public Transform leftLimit;

    private List<Transform> m_activeBigGems;
    private List<Transform> m_bigGemsFree;

    public void Start()
    {
        m_instance = this;
        m_bigGemsFree = new List<Transform>();
        m_activeBigGems = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            m_activeBigGems.Add(transform.GetChild(i));
        }
    }

    public void Update()
    {
        // Walks backwards so that RemoveAt does not skip the entry after a removed gem.
        for (int i = m_activeBigGems.Count - 1; i >= 0; i--)
        {
            if (m_activeBigGems[i].position.x < leftLimit.position.x || !m_activeBigGems[i].gameObject.activeSelf)
            {
                m_bigGemsFree.Add(m_activeBigGems[i]);
                m_activeBigGems.RemoveAt(i);
            }
        }
    }

    public Transform GetBigGemToSpawn()
    {
        if (m_bigGemsFree.Count == 0)
            return null;
        Transform t = m_bigGemsFree[UnityEngine.Random.Range(0, m_bigGemsFree.Count)];
        t.gameObject.SetActive(true);
        m_activeBigGems.Add(t);
        m_bigGemsFree.Remove(t);
        return t;
    }
}
