/*
 * At scene start, sets the global AudioListener volume to 0 when the audio controller reports
 * music muted, and to 1 otherwise.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class IntroSound : MonoBehaviour
{
    void Start()
    {
        if (AudioController.Instance.IsMusicMuted)
        {
            AudioListener.volume = 0f;
        }
        else
        {
            AudioListener.volume = 1f;
        }
    }
}
