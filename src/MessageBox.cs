/*
 * Fills a popup's title and text, stores a click callback and plays both tweeners forward to show
 * it; OnClick runs the callback, then plays both tweeners in reverse to hide it.
 */
using UnityEngine;
using System;

public class MessageBox : MonoBehaviour 
{

	public UILabel title;
	public UILabel text;
	public UI2DSprite sprite;
	private Action _onClick;
	public UITweener backgroundTweener;
	public UITweener tweener;

	public void Initialize(string title, string text, Action onclick)
	{
		this.title.text = title;
		this.text.text = text;
		this._onClick = onclick;
		this.tweener.PlayForward();
		this.backgroundTweener.PlayForward();
	}
	
	public void Initialize(string title, string text, Sprite sprite, Action onClick)
	{
		this.Initialize(title,text, onClick);
	}
	
	public void OnClick()
	{
		// Needs an earlier Initialize call, because that is the only place _onClick is set.
		this._onClick();

		this.tweener.PlayReverse();
		this.backgroundTweener.PlayReverse();
	}
}
