/*
 * Fades the intro logo in, waits one second, fades it out, and a second later loads the "Menu"
 * scene, chaining the steps with Invoke by method name.
 */
using UnityEngine;

public class IntroSceneController : MonoBehaviour
{
    public TweenAlpha m_VelvetraTween;
    public GoogleAnalyticsV3 GoogleAnalystics;

    EventDelegate currentDelegate;
	void Start () 
	{

		m_VelvetraTween.PlayForward();

        currentDelegate = new EventDelegate(delegate
        {
            Invoke("WaitForReverseVelvetra", 1f);
        });

		m_VelvetraTween.AddOnFinished(currentDelegate);
	}

    void WaitForReverseVelvetra()
    {
        m_VelvetraTween.PlayReverse();

        // Removed so that the reverse tween's finish does not schedule this step again.
        m_VelvetraTween.RemoveOnFinished(currentDelegate);

        Invoke("ChangeScene", 1f);
    }

	void ChangeScene()
	{
		Application.LoadLevel("Menu");
	}
}
