/*
 * Plays a full-screen intro movie, then loads the scene named by NextSceneName and removes this
 * object's camera and script; Update also starts loading after SplashTime seconds or a click.
 */
using UnityEngine;
using Velvetra.Game.Engine.Unity.Plugin;

[RequireComponent (typeof(AudioSource))]
public class VelvetraIntroScene : MonoBehaviour 
{
	public float SplashTime = 2.0f;
	public string NextSceneName = string.Empty;

	public Texture Splash;
	private float _time = 0.0f;
	private Rect _splashPosition;

	private bool _drawLoading = false;
	
	public void Start()
	{				
		// Integer division centers the splash, e.g. a 256-pixel-wide texture on a 960-wide screen
		// gives X = 480 - 128 = 352.
		_splashPosition = new Rect(Screen.width / 2 - Splash.width / 2, // X
									Screen.height / 2 - Splash.height / 2, // Y
									Splash.width, // Width
									Splash.height); // Height
		
		Handheld.PlayFullScreenMovie("Assina_Cave_960_x264.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
		
		LoadNextScene();
	}
	
	private void Update()
	{
		_time += Time.deltaTime;			
		
		if(Input.GetMouseButtonDown(0) || _time > SplashTime)
		{					
			// Guards against loading the next scene more than once.
			if(_drawLoading)
				return;
					
			_drawLoading = true;
			
			_time = 0.0f;
						
			LoadNextScene();
		}			
	}
	
	public void LoadNextScene()
	{
		Application.LoadLevel(NextSceneName);
		
		Destroy(GetComponent<Camera>());
		
		Destroy(this);
	}
	
	public void OnGUI()
	{
	}
}
