using UnityEngine;
using System;

/// <summary>
/// Offers a continue for a price in big gems after a death. The answer goes to the callback given
/// to Show; a paid continue is taken from the run's big gems.
/// </summary>
public class ContinueManager : MonoBehaviour
{
    public static ContinueManager Instance;

    public UILabel lblPrice;
    public UITweener backgroundImage;
    public UITweener tweener;

    // Continues paid for in this run.
    public int ContinueTimes { get; private set; }

    private Action<bool> m_answer;
    private int m_price;

    public void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        gameObject.SetActive(false);
    }

    public void Show(Action<bool> answer, int price)
    {
        gameObject.SetActive(true);
        backgroundImage.PlayForward();
        tweener.PlayForward();
        m_answer = answer;
        m_price = price;
        lblPrice.text = price.ToString();
    }

    /// <summary>
    /// Pays and continues; with too few big gems the button does nothing.
    /// </summary>
    public void Continue()
    {
        if (GameManager.Instance.Data.BigGems < m_price)
            return;
        GameManager.Instance.Data.BigGems -= m_price;
        ContinueTimes++;
        Close(true);
    }

    public void GiveUp()
    {
        Close(false);
    }

    private void Close(bool continued)
    {
        m_answer.Invoke(continued);
        tweener.PlayReverse();
        backgroundImage.PlayReverse();
    }
}
