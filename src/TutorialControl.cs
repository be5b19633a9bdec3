/*
 * Shows the tutorial only on first launch: it pauses time, sets the FirstTime pref and steps
 * through parts on each click. On the last part it reverses both tweens. When the main tween
 * finishes, it resumes time, starts the game and destroys itself. On later launches, Start starts
 * the game right away and destroys the object.
 */
using UnityEngine;

public class TutorialControl : MonoBehaviour
{

    public GameObject[] parts;

	public UITweener m_tweener;
	public UITweener backgroundTweener;

    void Start()
    {
        if (PlayerPrefs.GetInt("FirstTime") == 1)
        {
            _firstTime = false;
			GameManager.Instance.StartGame();

            Destroy(gameObject);
        }
        else
        {
            _firstTime = true;
            Time.timeScale = 0f;
            PlayerPrefs.SetInt("FirstTime", 1);
        }

        _index = 0;
    }

    private int _index;
    private bool _firstTime;

    public void OnButtonClick()
    {
        if (_index < parts.Length - 1)
        {
            parts[_index].SetActive(false);
            _index++;
            parts[_index].SetActive(true);
        }
        else
        {
			// Acts only while the tutorial still holds time paused at 0.
			if(Time.timeScale != 0) return;
			m_tweener.PlayReverse();
			backgroundTweener.PlayReverse();
            m_tweener.AddOnFinished(callback);
        }
    }

    void callback()
    {
        _index = 0;
        Time.timeScale = 1f;
		GameManager.Instance.StartGame();
		m_tweener.ClearEvents();
        Destroy(gameObject);
    }
}
