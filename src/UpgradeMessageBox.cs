using UnityEngine;
using System;

public class UpgradeMessageBox : MonoBehaviour {
	
	/// <summary>
	/// Gets the singleton instance of <see cref="UpgradeMessageBox"/>
	/// </summary>
	public static UpgradeMessageBox Instance;
	
	public UILabel lblTitle;
	public UILabel lblMessage;
	public UILabel lblCost;
	public UI2DSprite element;
	
	public UITweener backgroundImage;
	public UITweener tweener;
	
	private Action<bool> m_confirmClick;
	private GameObject m_gameObject;
	
	// Use this for initialization
	public void Start()
	{
		// Instance and m_gameObject are set only here, and the box hides itself at once. Show
		// cannot be called before Start has run.
		Instance = this;
		m_gameObject = gameObject;
		m_gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Show Message box with the specified title, message and confirmClick event
	/// </summary>
	/// <param name='title'> The title of the message box </param>
	/// <param name='message'> The message </param>
	/// <param name='confirmClick'> The action that will be run when the ok button is pressed</param>
	public void Show( string title, string message, string cost , Sprite element , Action<bool> confirmClick )
	{
		m_gameObject.SetActive( true );
		backgroundImage.PlayForward();
		tweener.PlayForward();
		// Replaces any earlier callback, so only the latest caller is answered.
		m_confirmClick = confirmClick;
		
		lblTitle.text = title;
		lblMessage.text = message;
		lblCost.text = cost;
		this.element.sprite2D = element;
	}
	
	public void Upgrade()
	{
		// The caller's callback runs before the close tweens start. Show must have been called
		// first to set m_confirmClick.
		m_confirmClick.Invoke(true);
		tweener.PlayReverse();
		backgroundImage.PlayReverse();
	}
	
	public void Cancel()
	{
		m_confirmClick.Invoke(false);
		tweener.PlayReverse();
		backgroundImage.PlayReverse();
	}
}
