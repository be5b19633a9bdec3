using UnityEngine;

/// <summary>
/// Counts the frames drawn each real-time second.
/// </summary>
public class FpsManager : MonoBehaviour
{
    private int m_fps;
    private int m_frames;
    private float m_start;

    void Start()
    {
        m_start = Time.realtimeSinceStartup;
    }

    void Update()
    {
        m_frames++;
        float elapsed = Time.realtimeSinceStartup - m_start;
        if (elapsed >= 1f)
        {
            m_fps = (int)(m_frames / elapsed);
            m_frames = 0;
            m_start = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Frames per second over the last full second; 0 until a second has passed.
    /// </summary>
    public int CalculeFPS()
    {
        return m_fps;
    }
}
