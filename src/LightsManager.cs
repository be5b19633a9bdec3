/*
 * Fades the scene's directional light down for dark zones and back up afterwards, switching the
 * car lights to match. TurnOff and TurnOn set IsDark, stop any fade still running and start
 * ChangeLights, which eases the intensity toward its target each frame. While IsDark is set,
 * Update records the frame rate for analytics.
 */
using UnityEngine;
using System.Collections;
using System;


public class LightsManager : MonoBehaviour
{
    public Light directional;
    public Light[] carLight;
    public bool IsDark { get; set; }
    private FpsManager m_fps;
    private BackgroundTile[] _lampioes;

    private float m_intensity;
    public float speed = 5;
    private float duration = 5;

    void Start()
    {
        // The starting intensity is kept as the daylight target that TurnOn fades back to;
        // TurnOnScenaryLight does not change it.
        m_intensity = directional.light.intensity;
        m_fps = FindObjectOfType<FpsManager>();
    }

    void Update()
    {
        if (IsDark)
        {
            DataAnalytics.DarkZoneFPS = m_fps.CalculeFPS();
        }
    }

    public void TurnOff()
    {
        IsDark = true;
        // A fade still running the other way is stopped, or the two would pull against each other.
        StopAllCoroutines();
        StartCoroutine(ChangeLights(false));
    }

    public void TurnOn()
    {
        IsDark = false;
        StopAllCoroutines();
        StartCoroutine(ChangeLights(true));
    }

    IEnumerator ChangeLight(Light light, bool state)
    {
        float destination = state ? m_intensity : 0f;

        float time = Time.realtimeSinceStartup;
        while (Math.Round(light.intensity, 3) != destination)
        {
            yield return new WaitForEndOfFrame();
            light.intensity = Mathf.Lerp(light.intensity, destination, speed * (Time.realtimeSinceStartup - time) / duration);
            time = Time.realtimeSinceStartup;
        }

    }

    IEnumerator ChangeLights(bool turnOn)
    {
        // On the bike cart darkness is not total, so the light dims to 0.2 instead of 0.
        float destination = turnOn ? m_intensity : Controller.SelectedCart() == Controller.Carts.bike ? 0.2f : 0f;

        for (int i = 0; i < carLight.Length; i++)
        {
            if (carLight[i] == null) continue;
            // Car lights are shown in the dark and hidden in daylight; null slots in the array are
            // skipped.
            carLight[i].gameObject.SetActive(!turnOn);
        }


        float time = Time.realtimeSinceStartup;

        if (turnOn)
        {
            while (Math.Round(directional.light.intensity, 3) < Math.Round(destination, 3))
            {
                yield return null;
                // With speed and duration both 5, the blend factor equals the seconds since the
                // last frame, so at 60 fps each frame closes about 1.7% of the remaining gap, an
                // easing curve that never quite reaches the target.
                directional.light.intensity = Mathf.Lerp(directional.light.intensity, destination, speed * (Time.realtimeSinceStartup - time) / duration);
                time = Time.realtimeSinceStartup;
            }
            // Because the Lerp never lands exactly, the loop stops once the values match to three
            // decimals, and the intensity is then snapped to the exact target.
            directional.light.intensity = destination;
        }
        else
        {
            while (Math.Round(directional.light.intensity, 3) > Math.Round(destination, 3))
            {
                yield return null;
                directional.light.intensity = Mathf.Lerp(directional.light.intensity, destination, speed * (Time.realtimeSinceStartup - time) / duration);
                time = Time.realtimeSinceStartup;
            }
            directional.light.intensity = destination;
        }
    }

    public void TurnOnScenaryLight()
    {
        directional.light.intensity = .5f;
    }
}
