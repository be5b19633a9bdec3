using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the music on one source and the effects on as many sources as are playing at once. It is
/// made on first use and kept across scenes. The mute state is saved.
/// </summary>
public class AudioController : MonoBehaviour
{
    public enum SoundType
    {
        Music,
        SoundEffect2D
    }

    private static AudioController m_instance;
    public static AudioController Instance
    {
        get
        {
            if (m_instance == null)
                new GameObject("AudioController").AddComponent<AudioController>();
            return m_instance;
        }
    }

    private AudioSource m_music;
    private List<AudioSource> m_effects;

    public bool IsMusicMuted
    {
        get { return PlayerPrefs.GetInt("MusicMuted", 0) == 1; }
    }

    void Awake()
    {
        m_instance = this;
        DontDestroyOnLoad(gameObject);
        m_music = gameObject.AddComponent<AudioSource>();
        m_music.playOnAwake = false;
        m_effects = new List<AudioSource>();
    }

    /// <summary>
    /// Plays clip on the music source or on a free effect source. With restart false a clip that
    /// is already playing there goes on undisturbed. A duration above 0 stops it after that many
    /// seconds, even when it loops.
    /// </summary>
    public void Play(AudioClip clip, SoundType type, float volume = 1f, bool loop = false, bool restart = true, float duration = 0f)
    {
        AudioSource source = type == SoundType.Music ? m_music : FreeEffectSource();
        if (!restart && source.clip == clip && source.isPlaying)
            return;
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.mute = IsMusicMuted;
        source.Play();
        if (duration > 0f)
            StartCoroutine(StopAfter(source, clip, duration));
    }

    private AudioSource FreeEffectSource()
    {
        foreach (AudioSource source in m_effects)
        {
            if (!source.isPlaying)
                return source;
        }
        AudioSource newSource = gameObject.AddComponent<AudioSource>();
        newSource.playOnAwake = false;
        m_effects.Add(newSource);
        return newSource;
    }

    private IEnumerator StopAfter(AudioSource source, AudioClip clip, float duration)
    {
        yield return new WaitForSeconds(duration);
        // The source may have been handed another clip meanwhile.
        if (source.clip == clip)
            source.Stop();
    }

    public void Pause(SoundType type)
    {
        if (type == SoundType.Music)
        {
            m_music.Pause();
            return;
        }
        foreach (AudioSource source in m_effects)
        {
            source.Pause();
        }
    }

    public void MuteAll()
    {
        SetMuted(true);
    }

    public void UnMuteAll()
    {
        SetMuted(false);
    }

    private void SetMuted(bool muted)
    {
        PlayerPrefs.SetInt("MusicMuted", muted ? 1 : 0);
        PlayerPrefs.Save();
        m_music.mute = muted;
        foreach (AudioSource source in m_effects)
        {
            source.mute = muted;
        }
        // IntroSound silences the listener at start when muted, so unmuting turns it back up.
        AudioListener.volume = muted ? 0f : 1f;
    }
}
