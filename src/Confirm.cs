/*
 * A singleton dialog that hides itself on Start and plays its tween forward when Show stores a
 * callback. ToStore or Cancel plays the tween back, and only when that finishes is the chosen
 * ConfirmOption passed to the callback and the dialog hidden again.
 */
using System;
using UnityEngine;

public class Confirm : MonoBehaviour
{
    public UITweener m_tweener;
    public Action<ConfirmOption> ConfirmClicked;
    public static Confirm Instance;

    private GameObject m_gameObject;
    private ConfirmOption m_option;

    public void Start()
    {
        Instance = this;
        m_gameObject = gameObject;
        m_gameObject.SetActive(false);
    }

    public void Show(Action<ConfirmOption> callback)
    {
        m_gameObject.SetActive(true);
        ConfirmClicked = callback;
        m_tweener.PlayForward();
    }

    public void ToStore()
    {
        m_option = ConfirmOption.toStore;
        m_tweener.AddOnFinished(callback);
        m_tweener.PlayReverse();
    }

    private void callback()
    {
        // Clearing the events first stops this handler from firing again on the next reverse play.
        m_tweener.ClearEvents();
        ConfirmClicked(m_option);
        m_gameObject.SetActive(false);
    }

    public void Cancel()
    {
        m_option = ConfirmOption.cancel;
        m_tweener.AddOnFinished(callback);
        m_tweener.PlayReverse();
    }

}
