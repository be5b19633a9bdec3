/*
 * Keeps a static registry of Sound objects keyed by resource path or clip name, and reuses an
 * entry while it belongs to the same GameObject. The manager survives scene loads, and whenever
 * Update sees a new scene name it empties the registry and the temporary-object list. Awake
 * creates both collections, so a manager must be awake before either static AddSound method is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	
	#region Attributes
	static Dictionary<string, Sound> _sounds;
	static List<GameObject> _gameObjTemp;
	string _currentScene;
	#endregion
	
	#region Methods
	// Use this for initialization
	void Awake () 
	{
		_sounds = new Dictionary<string, Sound> ();
		_gameObjTemp = new List<GameObject>();
		DontDestroyOnLoad(gameObject);
	}
	
	void Update ()
	{
		if(_currentScene != Application.loadedLevelName)
		{
			_currentScene = Application.loadedLevelName;
			_sounds.Clear();
			_gameObjTemp.Clear();
		}
	}
	
	public static Sound AddSound(string path, GameObject gameObj, bool loop, float volume, bool playAfterLoad = true)
	{
		if (!_sounds.ContainsKey (path)) {
			_sounds.Add (path, new Sound (Resources.Load<AudioClip> (path), gameObj));
		} else if(_sounds[path].GameObj == null || _sounds[path].GameObj != gameObj)
		{
			// The entry is rebuilt when its owner was destroyed, which Unity's null comparison
			// reports as null, or when the owner is a different object.
			_sounds[path] = new Sound(Resources.Load<AudioClip> (path), gameObj);
		}
		_sounds[path].Volume = volume;
		_sounds[path].Loop = loop;
		if (playAfterLoad)
			_sounds [path].Play ();
		return _sounds [path];
	}
	
	public static Sound AddSound(AudioClip audio, GameObject gameObj, bool loop, float volume)
	{
		if (!_sounds.ContainsKey (audio.name)) {
			_sounds.Add (audio.name, new Sound (audio, gameObj));
		} else if(_sounds[audio.name].GameObj == null || _sounds[audio.name].GameObj != gameObj)
		{
			_sounds[audio.name] = new Sound(audio, gameObj);
		}
		_sounds[audio.name].Loop = loop;
		_sounds [audio.name].Volume = volume;
		_sounds [audio.name].Play ();
		return _sounds [audio.name];
	}
	
	public static Sound AddSoundFromNewGameObject(string path, GameObject gameObject, bool loop, float volume)
	{
		// The temporary object copies only the source's position; it is tracked in _gameObjTemp
		// but not marked to survive scene loads.
		GameObject gameObjecttemp = new GameObject ();
		gameObjecttemp.transform.position = gameObject.transform.position;
		_gameObjTemp.Add (gameObjecttemp);
		return AddSound (path, gameObjecttemp, loop, volume);
	}
	#endregion
}
