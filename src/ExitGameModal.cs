using UnityEngine;
using System;

/// <summary>
/// Asks whether to leave the run; the answer goes to the callback given to Show.
/// </summary>
public class ExitGameModal : MonoBehaviour
{
    public static ExitGameModal instance;

    public UITweener backgroundImage;
    public UITweener tweener;

    private Action<bool> m_answer;

    public void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        gameObject.SetActive(false);
    }

    public void Show(Action<bool> answer)
    {
        gameObject.SetActive(true);
        backgroundImage.PlayForward();
        tweener.PlayForward();
        m_answer = answer;
    }

    public void Yes()
    {
        Close(true);
    }

    public void No()
    {
        Close(false);
    }

    private void Close(bool leave)
    {
        m_answer.Invoke(leave);
        tweener.PlayReverse();
        backgroundImage.PlayReverse();
    }
}
