using UnityEngine;
using System;

/// <summary>
/// Each time it is enabled it fades in over half of Duration, calls OnHalfWay while fully shown,
/// fades out over the other half and disables itself.
/// </summary>
public class FadeGuy : MonoBehaviour
{
    public float Duration = 1f;
    public Action OnHalfWay;

    private float m_timer;
    private bool m_halfWay;

    void OnEnable()
    {
        m_timer = 0;
        m_halfWay = false;
        Comum.ChangeAlfa(transform, 0);
    }

    void Update()
    {
        m_timer += Time.deltaTime;
        float half = Duration / 2f;
        if (!m_halfWay && m_timer >= half)
        {
            m_halfWay = true;
            if (OnHalfWay != null)
                OnHalfWay();
        }
        Comum.ChangeAlfa(transform, m_timer < half ? m_timer / half : Mathf.Max(0f, 2f - m_timer / half));
        if (m_timer >= Duration)
            gameObject.SetActive(false);
    }
}
