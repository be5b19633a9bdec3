/*
 * Runs the game-over screen: it shows the distance and gem counts, sends analytics, sometimes
 * shows an ad and reports the stored high score when signed in to Google Play. NextClick follows a
 * small state machine. From Achieves it either loads the leaderboards or opens the jewel panel,
 * and from Jewels it shows the leaderboard UI. ChangeToJewels asks JewelManager whether the
 * current jewel is complete. If it is, it awards and saves big gems, then either records that all
 * jewels are done or shows a reward message.
 */
using UnityEngine;
using GooglePlayGames;
using Velvetra.Game.CaveCoasterScore;
using Velvetra.CaveCoaster.Velvetra.Game.CaveCoaster.Assets.Scripts.DeltaDNA;

public class GameOverManager : MonoBehaviour {
	
	enum GameOverState{Achieves,Jewels,HighScore}
	
	public UILabel     lblDistance;
	public UILabel     lblGems;
	public UILabel     lblBigGems;
	public GameObject  achieves;
	public GameObject  jewels;
	public GameObject  nextButton;
	public GameObject  quitButton;
	public GameObject  jewelsButtons;
	public GameObject  messageBoxGems;
	public AudioClip   gameOverBGM;

	GameOverState m_state;
	bool m_NextClick;

	public static GameOverManager Instance;

    void Awake(){
        // A stored value of 0, or no stored value, means false and anything else means true. When
        // it is true, the quit and next buttons give way to the jewel buttons.
        Player.JewelsOver = PlayerPrefs.GetInt("JewelsOver") == 0 ? false : true;
        if (Player.JewelsOver)
        {
            EnableDisableButtons();
        }
    }

	// Use this for initialization
	public void Start () {
		Instance = this;
		m_state = GameOverState.Achieves;
		lblDistance.text = Mathf.Round(Player.Data.Distance).ToString();
		lblGems.text = Player.LoadedData.Gems.ToString ();
		lblBigGems.text = Player.LoadedData.BigGems.ToString ();
		LoadAnalytics();
		AudioController.Instance.Play (gameOverBGM, AudioController.SoundType.Music);
		// Random.Range(0, 100) with ints returns 0 to 99, so 0 through 30 gives 31 of 100
		// outcomes, about a 31% chance per game over. No ad is shown once RemoveAds is stored.
		if (!PlayerPrefs.HasKey("RemoveAds") && UnityEngine.Random.Range(0, 100) <= 30)
		{
			HeyZapBehaviour.instance.ShowAd ();
		}
		if(Social.localUser.authenticated) {	
			int internalHighScore = PlayerPrefs.GetInt("HighScore", 0);
			Social.ReportScore(internalHighScore,Controller.GOOGLE_PLAY_BOARD_ID,((bool success) => {}));
		}
	}

	void Update () {
		lblGems.text = Player.LoadedData.Gems.ToString ();
		lblBigGems.text = Player.LoadedData.BigGems.ToString ();
	}

	public void BackToMenuClick()
	{
		FlurryManager.Instance.CreateEvent ("Quests_Quit_Menu");
		Application.LoadLevel("Menu");
	}
	
	public void PlayAgainClick()
	{
		FlurryManager.Instance.CreateEvent ("Run_Results_Play_Again");
		Application.LoadLevel("Loading");
	}
	
	public void NextClick()
	{
		// Run_Results begins only on the first Next press of this screen.
		if (!m_NextClick) {
			FlurryManager.Instance.BeginEvent ("Run_Results");
			m_NextClick = true;
		}
		switch(m_state)
		{
		case GameOverState.Achieves:
			FlurryManager.Instance.CreateEvent ("Run_Results_Leaderboards");
			// GetHashCode on an enum returns its underlying integer, so this compares the jewel's
			// index with the status count. For example, with 6 statuses and an index of 6, the
			// leaderboards scene loads.
			if(Player.JewelsStatus.Count <= Player.CurrentJewel.GetHashCode() )
				Application.LoadLevel("LeaderBoards");
			else
				ChangeToJewels();
			break;
		case GameOverState.Jewels:
			if (Social.localUser.authenticated) {
		   		((PlayGamesPlatform) Social.Active).ShowLeaderboardUI(Controller.GOOGLE_PLAY_BOARD_ID);
     		}
			break;
		case GameOverState.HighScore:
			break;
		}
	}
	
	public void ChangeToJewels()
	{
		quitButton.SetActive(false);
		nextButton.SetActive(false);
		achieves.SetActive(false);
		jewels.SetActive(true);
		m_state = GameOverState.Jewels;
		jewelsButtons.SetActive(true);
		JewelManager.Instance.CheckJewelCompleted (e => {
			if(e){
				Player.LoadedData.BigGems += Controller.BigGemReward[Player.CurrentJewel];
				lblBigGems.text = Player.LoadedData.BigGems.ToString ();
				Controller.Instance.SaveUserData(Player.LoadedData);
                DataAnalytics.NumberBigGems++;
                // Kron stores JewelsOver, so later game-over screens open with the jewel buttons,
                // and no message is shown.
                if (Player.CurrentJewel == JewelsTypes.Kron)
                {
                    PlayerPrefs.SetInt("JewelsOver", 1);
                    EnableDisableButtons();
                }
                else
                {
				    ShowMessage ();
                }
			}else{
				Debug.Log("Não completou a joia");
			}
		});
	}

	void ShowMessage(){
		string messageKey = string.Empty;
		switch (Player.CurrentJewel) {
		case JewelsTypes.Ring:
			messageKey = "RingCompletedMessage";
			break;
		case JewelsTypes.Brooch:
			messageKey = "BroochCompletedMessage";
			break;
		case JewelsTypes.Earring:
			messageKey = "EarringCompletedMessage";
			break;
		case JewelsTypes.Necklace:
			messageKey = "NecklaceCompletedMessage";
			break;
		case JewelsTypes.Tiara:
			messageKey = "TiaraCompletedMessage";
			break;
		case JewelsTypes.Kron:
			messageKey = "KronCompletedMessage";
			break;
		}
		messageBoxGems.SetActive (true);
		// The label is found by its child path, so renaming Background or lblGems in the hierarchy
		// breaks this lookup.
		messageBoxGems.transform.FindChild ("Background/lblGems").GetComponent<UILabel>().text = string.Empty + Controller.BigGemReward[Player.CurrentJewel];
	}

	public void MoveToStore(){
		// Moves to the next jewel by integer value, so a jewel with value 2 becomes 3. The enum's
		// order decides which jewel comes next.
		Player.CurrentJewel = (JewelsTypes)(Player.CurrentJewel.GetHashCode () + 1);
		Controller.Instance.SaveCurrentJewel ();
		Application.LoadLevel ("Store");
	}
	
	public void LoadAnalytics()
	{		
		AnalyticsManager.Instance.SendAnalyticsGameplay();
		AnalyticsManager.Instance.SendAnalyticsPerformance();
	}

    public void EnableDisableButtons()
    {
        quitButton.SetActive(false);
        nextButton.SetActive(false);
        jewelsButtons.SetActive(true);
    }
}
