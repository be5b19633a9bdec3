/*
 * Drives the pause panel. It refreshes the sound label, checks mission challenges once each time
 * the panel is shown, and offers resume, a sound toggle and a confirmed exit to the menu. Resume
 * restores time scale, audio and the cart's renderer, restarts the game and hides the panel. The
 * exit path calls Resume before it loads the Menu level.
 */
using UnityEngine;
using System.Collections;
using DeltaDNA;

public class PauseControl : MonoBehaviour
{
    public GameObject quitPopUp;
    public UILabel sounds;
    private MissionBehaviour[] missionsBehaviour;

    void Awake()
    {
        StartCoroutine(CheckSound());
    }

    void OnEnable()
    {
        // Clearing the flag makes the next Update run the mission check again, once per showing of
        // the panel.
        m_initialized = false;
    }

    bool m_initialized = false;
    public void Update()
    {
        if (m_initialized) return;
        m_initialized = true;

        if (missionsBehaviour == null)
        {
            // The MissionBehaviour lookup is cached after the first showing.
            missionsBehaviour = FindObjectsOfType<MissionBehaviour>();
        }

        foreach (var mb in missionsBehaviour)
        {
            if (GameManager.Instance.Data == null)
            {
                Debug.Break();
            }

            mb.CheckChallenge(GameManager.Instance.Data);
        }
    }
    
    /// <summary>
    /// Waits for the end of the first frame, then writes the localized Sound text in upper case, a
    /// colon and the localized ON or OFF for the music state.
    /// </summary>
    IEnumerator CheckSound()
    {
        yield return new WaitForEndOfFrame();
        sounds.text = Localization.Get("Sound").ToUpper() + ":" + (AudioController.Instance.IsMusicMuted ? Localization.Get("OFF") : Localization.Get("ON"));
    }

    public void BackToMenu()
    {
        // The level only changes when the modal reports a yes; Resume runs first so audio is back to
        // normal in the menu, and time is unfrozen after the countdown it starts. The power-ups end
        // with the run, as in GameManager.GameOver.
        ExitGameModal.instance.Show( (bool e) => 
            {
                if(e)
                {
                    Resume();
                    Time.timeScale = 1;
                    Controller.ROCKET_MODE = Controller.INDESTRUCTIBLE = Controller.MAGNETIC_ACTIVE = false;
                    Application.LoadLevel("Menu");
                }
            });
    }
    
    public void ToggleSound()
    {
        if (AudioController.Instance.IsMusicMuted)
            AudioController.Instance.UnMuteAll();
        else
            AudioController.Instance.MuteAll();

        // The event reads the mute state after the toggle, so muting logs Disabled and unmuting
        // logs Enable.
        var eb = new EventBuilder()
            .AddParam("option", "Music")
            .AddParam("action", AudioController.Instance.IsMusicMuted ? "Disabled" : "Enable");

        SDK.Instance.RecordEvent("options", eb);

        sounds.text = Localization.Get("Sound").ToUpper() + ":" + (AudioController.Instance.IsMusicMuted ? Localization.Get("OFF") : Localization.Get("ON"));
    }

    public void Resume()
    {
        // Needs a MinecarScript in the scene; its Despausado flag and renderer are restored before
        // the game restarts.
        var mine = FindObjectOfType<MinecarScript>();
        mine.Despausado = true;
        Comum.ManageRenderer(mine.transform, true);
        Time.timeScale = 1;
        GameManager.Instance.StartGame();
        this.gameObject.SetActive(false);
        AudioListener.pause = false;
    }

    void ClosePopUp()
    {
        this.gameObject.SetActive(true);
        quitPopUp.SetActive(false);
    }

    void OpenPopUp()
    {
        quitPopUp.SetActive(true);
        this.gameObject.SetActive(false);
    }
}
