/*
 * Shows the leaderboard screen. When a user is logged in, it submits the saved high score, waits
 * for the score manager's rank result and fills the on-screen rows with it. Each event handler
 * removes itself when it runs, so every request re-subscribes before it starts. Submit and
 * retrieve errors trigger a connectivity check that, on success, starts a Facebook login; that
 * login's result submits the score again. The spinner, login panel and list visibility are
 * switched through these steps.
 */
using static Velvetra.Device.Engine.ManagerHelper;
using Velvetra.Device.Engine.Services;
using Velvetra.Game.CaveCoasterScore;
using Velvetra.Game.Engine.Unity.Plugin;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeaderBoards : MonoBehaviour
{
    public GameObject WorldWide;
    public GameObject Friends;
    public GameObject ScrollView;
    public GameObject LogIn;
    public GameObject PopUpLogin;
    public GameObject Spinner;
    public GameObject BtnPlay;
    public GameObject BtnBack;
    public GameObject TopPlayersLabel;
    public GameObject loginFacebookButton;

    public UILabel MyName;
    public UILabel MyPoints;
    public UILabel topPlayers;

    public UIPanel WWFriends;

    private Velvetra.Game.CaveCoasterScore.VelvetraScoreManager m_scoreManager;
    bool _loggedIn;
    bool _friendsOnly;
    bool _didHighScoreYeeeey;
    string _leaderboardsTime;
    VelvetraLoginManager _loginMngr;

    void Start()
    {
        // Kept dimmed until the first rank result sets it to 1.
        WWFriends.alpha = 0.3f;
        _friendsOnly = false;
        _loginMngr = FindObjectOfType<VelvetraLoginManager>();
        _loggedIn = VelvetraID.CurrentUser != null;

        LoginStages();
        OrderButtons();

        m_scoreManager = new Velvetra.Game.CaveCoasterScore.VelvetraScoreManager();

        // Cleared before this instance subscribes its handlers to the static events.
        VelvetraScore.RemoveEvents();

        m_scoreManager.OnGetRankCompleted += _ssManager_OnGetRankCompleted;
        VelvetraScore.OnSubmitScoreCompleted += VelvetraScore_OnSubmitScoreCompleted;
        VelvetraScore.OnRetrieveScoreError += VelvetraScore_OnRetrieveScoreError;
        VelvetraScore.OnSubmitScoreError += VelvetraScore_OnSubmitScoreError;
        if (_loggedIn)
        {
            Spinner.SetActive(true);
            loginFacebookButton.SetActive(false);
            // The high score defaults to 0 when nothing is stored.
            m_scoreManager.SubmitScore(PlayerPrefs.GetInt("HighScore", 0));
        }

        WorldWide.SetActive(true);
        Friends.SetActive(false);

        // Uses the localized "Me" when logged out or when the user's name is null.
        MyName.text = (_loggedIn ? VelvetraID.CurrentUser.Name : null) ?? Localization.Get("Me");
        MyPoints.text = PlayerPrefs.GetInt("HighScore", 0).ToString() + "M";
    }

    private void VelvetraScore_OnSubmitScoreError(object sender, SubmitScoreArgs e)
    {
        VelvetraScore.OnSubmitScoreError -= VelvetraScore_OnSubmitScoreError;

        StartCoroutine(NetworkCheck(true));
    }

    void Update()
    {
        _leaderboardsTime = LeaderboardTime();
    }

    void VelvetraScore_OnSubmitScoreCompleted(object sender, SubmitScoreArgs e)
    {
        VelvetraScore.OnSubmitScoreCompleted -= VelvetraScore_OnSubmitScoreCompleted;

        if (e.ScoreReturnCode == 0)
            loginFacebookButton.SetActive(false);
    }

    private void VelvetraScore_OnRetrieveScoreError(object sender, RetrieveScoreArgs e)
    {
        VelvetraScore.OnRetrieveScoreError -= VelvetraScore_OnRetrieveScoreError;

        StartCoroutine(NetworkCheck(true));
    }

    /// <summary>
    /// Requests a fixed web page only to test connectivity and ignores its content; the login
    /// starts only when the request has no error and loginWithFacebook is true.
    /// </summary>
    IEnumerator NetworkCheck(bool loginWithFacebook)
    {
        WWW www = new WWW("http://www.google.com.br");
        yield return www;

        if(string.IsNullOrEmpty(www.error) && loginWithFacebook)
        {
            LogInFacebook();
        }
    }

    public void ChangeFriendsOnly()
    {
        // Ignored while a request is in flight, shown by the active spinner, or while logged out.
        if (!Spinner.activeSelf && _loggedIn)
        {
            _friendsOnly = !_friendsOnly;
            if (!_friendsOnly)
                topPlayers.text = Localization.Get("TopWorldWide");
            else
                topPlayers.text = Localization.Get("TopFriends");
            // Re-subscribed because the handler unsubscribes itself after each result.
            m_scoreManager.OnGetRankCompleted += _ssManager_OnGetRankCompleted;
            Spinner.SetActive(true);
            m_scoreManager.Show(_friendsOnly);

            OrderButtons();
            // Hides the list until the rank handler reveals it again.
            LoginStages();
        }
    }

    void OrderButtons()
    {
        Friends.SetActive(_friendsOnly);
        WorldWide.SetActive(!_friendsOnly);
    }

    public void LogInFacebook()
    {
        loginFacebookButton.SetActive(false);
        Spinner.SetActive(true);
        _loginMngr.OnLoginCompleted += _loginMngr_OnLoginCompleted;
        _loginMngr.LoginWithFacebook();
    }

    /// <summary>
    /// Handles success and failure alike. On failure it hides the spinner and restores the login
    /// button, and the score is still submitted.
    /// </summary>
    void _loginMngr_OnLoginCompleted(VelvetraLoginArgs args)
    {
        if (!args.UserLogged) { HideLoading(); loginFacebookButton.SetActive(true); }
        _loginMngr.OnLoginCompleted -= _loginMngr_OnLoginCompleted;
        _loggedIn = args.UserLogged;
        // Subscribed once again: the handler removes itself after every result, a failed login's too.
        m_scoreManager.OnGetRankCompleted -= _ssManager_OnGetRankCompleted;
        m_scoreManager.OnGetRankCompleted += _ssManager_OnGetRankCompleted;
        m_scoreManager.SubmitScore(PlayerPrefs.GetInt("HighScore", 0));

        LoginStages();
    }

    void _ssManager_OnGetRankCompleted(bool sucess, List<ScoreItem> scoreItens)
    {
        WWFriends.alpha = 1f;
        // Falls back to the localized "Me" when not logged in, as after a failed login.
        MyName.text = (VelvetraID.CurrentUser != null ? VelvetraID.CurrentUser.Name : null) ?? Localization.Get("Me");
        TopPlayersLabel.SetActive(true);
        ScrollView.GetComponent<UIPanel>().alpha = 1;
        m_scoreManager.OnGetRankCompleted -= _ssManager_OnGetRankCompleted;

        // Rows are sorted from top to bottom on screen, so item i goes to the i-th row from the
        // top, and rows beyond the result count are cleared.
        LeaderLine[] lines = FindObjectsOfType<LeaderLine>().OrderByDescending(x => x.transform.position.y).ToArray();

        for (int i = 0; i < lines.Length; i++)
        {
            if (scoreItens.Count > i)
                lines[i].SetLine(scoreItens[i].Username, scoreItens[i].Score.ToString(), scoreItens[i].Position.ToString());
            else
                lines[i].ClearLine();

        }

        if (!_friendsOnly)
            topPlayers.text = Localization.Get("TopWorldWide");
        else
            topPlayers.text = Localization.Get("TopFriends");

        ScrollView.GetComponent<UIScrollView>().Scroll(0.5f);

        // Invoked by name after 2 seconds, so renaming RemoveLoading stops the spinner from being
        // hidden.
        Invoke("RemoveLoading", 2f);
    }

    public void RemoveLoading()
    {
        Spinner.SetActive(false);
    }

    /// <summary>
    /// Subscribes before starting the login and shows the login pop-up; CancelLogin removes the
    /// subscription and closes the pop-up.
    /// </summary>
    public void LogInEvritroID()
    {
        _loginMngr.OnLoginCompleted += _loginMngr_OnLoginCompleted;
        _loginMngr.LoginWithVelvetraID();
        PopUpLogin.SetActive(true);
    }

    public void CancelLogin()
    {
        _loginMngr.OnLoginCompleted -= _loginMngr_OnLoginCompleted;
        LoginStages();
    }

    /// <summary>
    /// Shows the login panel only when logged out and hides the list, its label and the pop-up; the
    /// rank handler shows the list again.
    /// </summary>
    public void LoginStages()
    {
        LogIn.SetActive(!_loggedIn);
        TopPlayersLabel.SetActive(false);
        ScrollView.GetComponent<UIPanel>().alpha = 0;
        PopUpLogin.SetActive(false);
    }

    public void LoadMenu()
    {
        Application.LoadLevel("Menu");
    }

    public void LoadLoading()
    {
        Application.LoadLevel("Loading");
    }

    void HideLoading()
    {
        // Unity's bool conversion of an object is false when it is null or destroyed.
        if (Spinner)
            Spinner.SetActive(false);
    }

    void TryShowAgain()
    {
        m_scoreManager.Show(_friendsOnly);
    }

    /// <summary>
    /// Returns the time since start as minutes and seconds, with no zero padding; for example,
    /// 125.7 s gives "2 : 5".
    /// </summary>
    string LeaderboardTime()
    {
        float currentTime = Time.time;
        int minutes, seconds;

        minutes = ((int)currentTime) / 60;
        seconds = ((int)currentTime) % 60;

        return minutes + " : " + seconds;
    }
}
