/*
 * Wraps an AudioSource that each constructor adds to the given GameObject, either loading the clip
 * from Resources by path or taking it directly. playOnAwake is off, so nothing plays until Play is
 * called. Properties pass straight through to the source. RemoveThis destroys only the
 * AudioSource, not the GameObject.
 */
using System;
using UnityEngine;

public class Sound
{
	private AudioSource audio;
	private AudioClip audioClip;
	private bool isPlaying = false;
    private GameObject gameObject;


	public Sound(string path,GameObject gameObject)
	{
        this.gameObject = gameObject;

        audio = gameObject.AddComponent<AudioSource>();
		audio.playOnAwake = false;
		audioClip = Resources.Load(path) as AudioClip;
		audio.clip = audioClip;
        // DestroyOnStop starts true but is only stored by this class.
        DestroyOnStop = true;
    }

	public Sound(AudioClip sound, GameObject gameObject)
	{
		this.gameObject = gameObject;

		audio = gameObject.AddComponent<AudioSource>();
		audio.playOnAwake = false;
		audioClip = sound;
		audio.clip = audioClip;
		DestroyOnStop = true;
	}

	public AudioSource Audio
	{
		get{ return audio;}
		set{ audio = value;}
	}
	
	public bool IsPlaying
	{
		get{return audio.isPlaying;}
	}
	
	public float Volume
	{
		get{return audio.volume;}
		set{audio.volume = value;}

	}
	
	public bool Loop
	{
		get{return audio.loop;}
		set{audio.loop = value;}
	}

    public GameObject GameObj
    {
        get
        {
            return gameObject;
        }
    }

	public float DopplerLevel
	{
		get {return audio.dopplerLevel;}
		set {audio.dopplerLevel = value;}
	}

	public bool DestroyOnStop{ get; set;}

	public void Play()
	{
		audio.Play();
	}
	public void Stop()
	{
		audio.Stop();
	}
	
	public void Pause()
	{
		// Pause checks that the source still exists, while Play and Stop do not.
		if(audio)
			audio.Pause();
	}
	public void RemoveThis()
	{
		UnityEngine.Object.Destroy(audio);
	}
}
