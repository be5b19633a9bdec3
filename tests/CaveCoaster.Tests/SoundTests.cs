/*
 * Exercises AudioController's singleton playback and mute state and SoundManager's reuse of sounds
 * by path, advancing simulated time with EngineHost to check an effect's duration, that mute lasts
 * across a reset, and that the cache is cleared on a scene load.
 */
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
    [Fact]
    public void MusicPlaysAndALoopingEffectStopsAfterItsDuration()
    {
        var music = new AudioClip();
        var effect = new AudioClip();
        AudioController.Instance.Play(music, AudioController.SoundType.Music, 0.5f, true, false);
        // The effect is played looping with a duration of 2; the checks at 1.9 s and 2.1 s bracket
        // that limit while the music keeps playing.
        AudioController.Instance.Play(effect, AudioController.SoundType.SoundEffect2D, 1f, true, true, 2f);
        AudioSource[] sources = AudioController.Instance.GetComponents<AudioSource>();
        AudioSource effectSource = System.Array.Find(sources, s => s.clip == effect);
        Assert.True(System.Array.Find(sources, s => s.clip == music).isPlaying);
        Assert.True(effectSource.isPlaying && effectSource.loop);

        EngineHost.Run(1.9f);
        Assert.True(effectSource.isPlaying);
        EngineHost.Run(0.2f);
        Assert.False(effectSource.isPlaying);
        Assert.True(System.Array.Find(sources, s => s.clip == music).isPlaying);
    }

    [Fact]
    public void MuteSurvivesARestartAndIntroSoundAppliesIt()
    {
        AudioController.Instance.MuteAll();
        Assert.True(AudioController.Instance.IsMusicMuted);
        EngineHost.Reset();
        // Volume is forced back to 1 after the reset, so only IntroSound applying the saved mute
        // can bring it down to 0.
        AudioListener.volume = 1f;

        new GameObject("Intro").AddComponent<IntroSound>();
        EngineHost.Step();
        Assert.True(AudioController.Instance.IsMusicMuted);
        Assert.Equal(0f, AudioListener.volume);

        AudioController.Instance.UnMuteAll();
        Assert.Equal(1f, AudioListener.volume);
        Assert.False(AudioController.Instance.IsMusicMuted);
    }

    [Fact]
    public void SoundManagerReusesOneSoundPerPathAndForgetsThemOnASceneChange()
    {
        new GameObject("SoundManager").AddComponent<SoundManager>();
        var cart = new GameObject("Cart");
        // The cart is kept across the scene load so the same owner can be passed again after it.
        Object.DontDestroyOnLoad(cart);
        EngineHost.Step();
        Sound first = SoundManager.AddSound("Sounds/sfx_gema", cart, false, 1f);
        // A second request for the same path returns the same Sound and updates it to play
        // looping.
        Assert.Same(first, SoundManager.AddSound("Sounds/sfx_gema", cart, true, 0.5f));
        Assert.True(first.IsPlaying && first.Loop);

        Application.LoadLevel("Game");
        EngineHost.Step();
        Assert.NotSame(first, SoundManager.AddSound("Sounds/sfx_gema", cart, false, 1f));
    }
}
