/*
 * Plays the attached tweener forward when the object is enabled and in reverse when it is
 * disabled.
 */
using UnityEngine;

public class NGUIAnimation : MonoBehaviour {

	public bool resetOnAwake;
	private UITweener m_tweener;
	
	public  void Awake () {
		m_tweener = GetComponent<UITweener>();
	}

	public void OnEnable()
	{
		m_tweener.PlayForward();
	}

	public void OnDisable()
	{
		// callback clears the tweener's events after resetting it, so registrations don't pile up
		// across disables.
		m_tweener.AddOnFinished(new EventDelegate.Callback(callback));
		m_tweener.PlayReverse();
	}
	
	void callback ()
	{
		m_tweener.ResetToBeginning();
		m_tweener.ClearEvents();
	}
}
