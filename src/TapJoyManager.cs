/*
 * Connects to the Tapjoy plugin on Android and iPhone and keeps a preloaded video_unit event
 * ready. Awake subscribes the success handler, and Unity runs it before Start sends the connect
 * request, so the handler is in place for the reply. On success the handler requests tap points
 * and sends the first preloaded event; whenever that event's content closes, a fresh one is
 * created and sent. The other interface callbacks only log, and OfferWall opens the offer wall.
 */
using UnityEngine;

public class TapJoyManager : MonoBehaviour, ITapjoyEvent {

	private string AppID;
	private string SecretKey;

	//Custom event object for directPlay video
	private TapjoyEvent diectPlayEvent;

	// Use this for initialization
	void Start () {
		if(Application.platform == RuntimePlatform.Android)
		{
			// Attaches the current thread to the Java VM before the plugin is called.
			AndroidJNI.AttachCurrentThread();
			AppID = "ANDROID_TAPJOY_APP_ID";
			SecretKey = "ANDROID_TAPJOY_SECRET_KEY";
			TapjoyPlugin.RequestTapjoyConnect(AppID, SecretKey);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			AppID = "IOS_TAPJOY_APP_ID";
			SecretKey = "IOS_TAPJOY_SECRET_KEY";
			TapjoyPlugin.RequestTapjoyConnect(AppID, SecretKey);
		}
	}

	void Awake() 
	{
		TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
	}

	public void HandleTapjoyConnectSuccess()
	{
		Debug.Log("C#: HandleTapjoyConnectSuccess");
		TapjoyPlugin.GetTapPoints();
		
		//Instantiate a new event object
		
		diectPlayEvent = new TapjoyEvent("video_unit", this);
		diectPlayEvent.EnablePreload(true);
		diectPlayEvent.Send();
	}


	public void OfferWall(){
		Debug.Log ("Comming Soon");
		TapjoyPlugin.ShowOffers ();

	}

	public void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable)
	{
		Debug.Log("C#: SendEventSucceeded, contentIsAvailable: " + contentIsAvailable + " for event: " + tapjoyEvent.GetName());
	}

	public void ContentIsReady(TapjoyEvent tapjoyEvent, int status)
	{
		Debug.Log("C#: ContentIsReady for event: " + tapjoyEvent.GetName() + " with status: " + status);
	}

	public void SendEventFailed(TapjoyEvent tapjoyEvent, string error)
	{
		Debug.Log("C#: SendEventFailed for event: " + tapjoyEvent.GetName() + " with error: " + error);
	}

	public void ContentDidAppear(TapjoyEvent tapjoyEvent)
	{
		Debug.Log("C#: ContentDidAppear for event: " + tapjoyEvent.GetName());
	}

	public void ContentDidDisappear(TapjoyEvent tapjoyEvent)
	{
		// if the event is for directPlay, then a new content should be prefetched
		if (tapjoyEvent.GetName() == diectPlayEvent.GetName())
		{
			diectPlayEvent = new TapjoyEvent("video_unit", this);
			diectPlayEvent.EnablePreload(true);
			diectPlayEvent.Send();
		}
	}

	public void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest request)
	{
		// Marks every action request as completed without acting on it.
		request.EventRequestCompleted();
	}
}
