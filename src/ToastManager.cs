using System.Collections;
using UnityEngine;

/// <summary>
/// Shows one text message that tweens in, stays for a given time, then tweens out and hides itself.
/// </summary>
public class ToastManager : MonoBehaviour
{
    private UILabel m_text;
    private UITweener m_tweener;

    public static ToastManager Instance;

    private GameObject m_gameObject;

    public void Start()
    {
        // Instance is set in Start, so calls to Show from other Awake or Start methods may find it
        // null.
        Instance = this;
        m_text = GetComponentInChildren<UILabel>();
        m_tweener = GetComponent<UITweener>();

        m_gameObject = gameObject;
        m_gameObject.SetActive(false);
    }

    public void Show(string text, float duration)
    {
        m_gameObject.SetActive(true);
        m_text.text = text;
        m_tweener.PlayForward();
        StartCoroutine(HandleAnimation(duration));
    }

    IEnumerator HandleAnimation(float duration)
    {
        yield return new WaitForSeconds(duration);
        // The callback is added on every Show and removes itself when it runs, so a later toast's
        // fade-in does not hide it.
        m_tweener.AddOnFinished(new EventDelegate.Callback(callback));
        m_tweener.PlayReverse();
        
	}

    void callback()
    {
        m_tweener.RemoveOnFinished(new EventDelegate(callback));
        m_gameObject.SetActive(false);
    }
}
