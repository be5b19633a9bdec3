/*
 * Holds inspector settings for playing Clip over the Target AudioSource, with fade-in and fade-out
 * speeds and volume bounds; Start, Update and Intercalate have empty bodies, so the component
 * changes no audio.
 */
using UnityEngine;

public class SoundSmoothIntercalation : MonoBehaviour {
	#region Attributes
	public AudioClip Clip;
	public AudioSource Target;
	public float VelocityFadeOut;
	public float VelocityFadeIn;
	public float ClipVolume;
	public float MinVolume;
	[HideInInspector]
	public float MaxVolume;
	
	bool _intercalating;
	bool _alreadyPlayedClip;
	bool _onMinVolume;
	Sound _audioPlaying;
	#endregion
	#region Methods
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Intercalate()
	{
	}
	#endregion
}
