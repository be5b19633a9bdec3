/*
 * Puts the Android activity into sticky immersive mode whenever the app regains focus, hiding the
 * status and navigation bars. On each change of focus from false to true it walks
 * UnityPlayer.currentActivity through JNI to the window's decor view, keeps that view and disposes
 * the intermediate Java references, then sets the UI visibility flags on it. The object survives
 * scene loads, so the focus handler keeps working in every scene.
 */
using UnityEngine;

public class HideAndroidButtons : MonoBehaviour {

	const int SYSTEM_UI_FLAG_IMMERSIVE = 2048;
	const int SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 4096;
	const int SYSTEM_UI_FLAG_HIDE_NAVIGATION = 2;
	const int SYSTEM_UI_FLAG_FULLSCREEN = 4;
	const int SYSTEM_UI_FLAG_LAYOUT_STABLE = 256;
	const int SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 512;
	const int SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 1024;
	
	AndroidJavaObject decorView;
	bool m_focusStatus;
	AndroidJavaClass jc;
	AndroidJavaObject activity;
	AndroidJavaObject window;

	bool m_goToFullScreen;

	public void OnApplicationFocus(bool focusStatus)
	{
		// m_focusStatus starts false, so the first focus gain also counts as a change and applies
		// the flags.
		if(m_focusStatus == false && focusStatus == true)
		{
			AndroidJavaClass Unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = Unity.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject window = currentActivity.Call<AndroidJavaObject> ("getWindow");

			// The decor view is fetched again each time; the previous reference and the ones
			// used to reach it are disposed.
			if (decorView != null)
				decorView.Dispose ();
			decorView = window.Call<AndroidJavaObject> ("getDecorView");
			window.Dispose ();
			currentActivity.Dispose ();
			Unity.Dispose ();

			TurnImmersiveModeOn();
		}

		m_focusStatus = focusStatus;
	}

	public void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void TurnImmersiveModeOn()
	{
		// The combined flags are 4 | 2 | 4096 = 4102.
		decorView.Call("setSystemUiVisibility", SYSTEM_UI_FLAG_FULLSCREEN | SYSTEM_UI_FLAG_HIDE_NAVIGATION | SYSTEM_UI_FLAG_IMMERSIVE_STICKY);
	}

	void TurnImmersiveModeOff()
	{
		decorView.Call ("setSystemUiVisibility", SYSTEM_UI_FLAG_LAYOUT_STABLE | SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION | SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN);
	}

	void OnDestroy()
	{
		decorView.Dispose ();
	}
}
