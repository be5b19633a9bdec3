using System.Collections;
using UnityEngine;

/// <summary>
/// This Class turns the screen more bright, simulate something like "Flash"
/// with duration = the time that the Flash will acours
/// </summary>
public class Brightness : MonoBehaviour
{
    private Light m_light;
    private bool m_bright;
    private float m_duration;

    public void Awake()
    {
        m_light = GetComponent<Light>();
        StopBright();
    }

    public void StartBright(float duration = 2)
    {
        m_duration = duration;
        m_bright = true;
        m_light.enabled = true;
        StartCoroutine(Bright());
    }

    private IEnumerator Bright()
    {
        while (m_bright && m_light.intensity > 0)
        {
            yield return new WaitForEndOfFrame();
            // Takes 8 off per frame over duration × 60 frames, so at 60 fps a 2-second flash fades
            // from 8 in about 120 frames.
            m_light.intensity -= 8 / (m_duration * 60);
        }
        StopBright();
    }

    public void StopBright()
    {
        m_bright = false;
        // Intensity is reset to 8 so the next flash starts at full brightness.
        m_light.intensity = 8;
        m_light.enabled = false;
    }
}
