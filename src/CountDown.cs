using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the seconds left before the run goes on. It counts in real time, so it runs while the
/// game is frozen.
/// </summary>
public class CountDown : MonoBehaviour
{
    public static CountDown Instance;

    public UILabel label;
    public float seconds = 2f;

    void Awake()
    {
        Instance = this;
    }

    public void StartCountDown()
    {
        StopAllCoroutines();
        StartCoroutine(Count());
    }

    IEnumerator Count()
    {
        label.gameObject.SetActive(true);
        float start = Time.realtimeSinceStartup;
        float left;
        while ((left = seconds - (Time.realtimeSinceStartup - start)) > 0)
        {
            label.text = Mathf.CeilToInt(left).ToString();
            yield return null;
        }
        label.gameObject.SetActive(false);
    }
}
