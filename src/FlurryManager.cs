/*
 * Wraps the Flurry analytics service in a Unity component that survives scene loads. Awake takes
 * the shared Flurry instance, turns on Android logging, initializes Android with AndroidKey and
 * starts a session with both platform keys. The other methods pass user details and events on to
 * that service. Other scripts reach it through Instance, which finds the manager lazily, so one
 * must exist in a loaded scene before that property is read.
 */
using UnityEngine;
using System.Collections.Generic;
using Analytics;

public class FlurryManager : MonoBehaviour {

	public string IphoneKey;
	public string AndroidKey;
	IAnalytics service;
	
	static FlurryManager _instance;
	 
	public static FlurryManager Instance {
        get {
            if(_instance == null) {
                _instance = FindObjectOfType<FlurryManager>();
                // Marking the found object persistent keeps the same manager across later scene
                // loads.
                DontDestroyOnLoad(_instance.gameObject);
            }
 
            return _instance;
        }
    }

	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(this);
		service = Flurry.Instance;
		
		FlurryAndroid.SetLogEnabled(true);
		FlurryAndroid.Init (AndroidKey);
		service.StartSession(IphoneKey,AndroidKey);
	}

	public void LogUser(string userNameId){
		service.LogUserID (userNameId);
	}

	public void LogUserAge(int age){
		IAnalytics an = Flurry.Instance;
		an.LogUserAge(age);
	}

	public void LogGenderMale(){
		service.LogUserGender(UserGender.Male);
	}

	public void LogGenderFemale(){
		service.LogUserGender(UserGender.Female);
	}

	public void CreateEvent(string eventName){
		service.LogEvent (eventName);
	}

	public void CreateEvent(string eventName, Dictionary<string, string> parameters){
		service.LogEvent (eventName, parameters);
	}

	public void BeginEvent(string eventName){
		service.BeginLogEvent (eventName);
	}

	public void CloseOrHideApplication(string eventName){
		Debug.Log ("Chamou evento do flurry mané!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
	}
}
