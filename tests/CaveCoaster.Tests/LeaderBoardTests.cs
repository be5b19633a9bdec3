/*
 * Drives the leaderboard screen end to end against the test services server. Each test starts the
 * library with a login manager, seeds ranked scores through real submissions, builds the screen's
 * object tree by hand and then steps the engine until the screen shows its result. The static
 * round counter gives each test a score band above all earlier ones, so a test's accounts fill the
 * top rows. Tests call StartGame before Scored or SignIn, since both go through the library it
 * starts. They call OpenScreen only after the accounts and the PlayerPrefs high score are in
 * place, because the screen acts on them once it opens.
 */
using System.IO;
using System.Linq;
using Services;
using UnityEngine;
using Velvetra.Device.Engine;
using Velvetra.Device.Engine.Services;
using Velvetra.Game.Engine.Unity.Plugin;
using Xunit;

public class LeaderBoardTests : GameTest
{
    /// <summary>
    /// Shared by every test in the run, and Top pre-increments it: the first call yields
    /// 1,000,001,000 and the second 1,000,002,000, so a test's offsets of up to +40 stay below the
    /// next test's base.
    /// </summary>
    static int round;
    /// <summary>
    /// Added by StartGame. SignIn and the pop-up test write its email and password inputs.
    /// </summary>
    VelvetraLoginManager login;
    LeaderBoards screen;
    /// <summary>
    /// rows[i] holds the name, points and position labels of the row placed i-th from the top,
    /// whatever order the rows were created in.
    /// </summary>
    UILabel[][] rows;

    /// <summary>Scores above every earlier test's (the server keeps them all for the run).</summary>
    static int Top() => 1_000_000_000 + ++round * 1000;

    /// <summary>
    /// Puts the login manager on the library's start object and gives it the two inputs that its
    /// sign-in call reads.
    /// </summary>
    void StartGame()
    {
        login = LibraryTests.StartLibrary().gameObject.AddComponent<VelvetraLoginManager>();
        login.EmailInput = new GameObject("Email").AddComponent<UIInput>();
        login.PasswordInput = new GameObject("Password").AddComponent<UIInput>();
    }

    /// <summary>
    /// Creates an account and submits its score directly, blocking until the submit completes so
    /// the ranking already holds it when the screen asks.
    /// </summary>
    static ServicesServer.Account Scored(string name, int score)
    {
        var account = LibraryTests.NewAccount(name);
        bool done = false;
        ManagerHelper.VelvetraScore.OnSubmitScoreCompleted += (s, e) => done = true;
        ManagerHelper.VelvetraScore.SubmitScoreAsync(new SubmitScoreRequest { VelvetraID = account.Key, AuthToken = account.AuthToken, Score = score });
        Assert.True(StepUntil(() => done));
        return account;
    }

    /// <summary>
    /// Signs in through the login manager's inputs and fails the test unless the completion reports
    /// a logged-in user.
    /// </summary>
    void SignIn(ServicesServer.Account account)
    {
        VelvetraLoginArgs result = null;
        login.OnLoginCompleted += a => result = a;
        login.EmailInput.value = account.Email;
        login.PasswordInput.value = account.Password;
        login.LoginWithVelvetraID();
        Assert.True(StepUntil(() => result != null));
        Assert.True(result.UserLogged);
    }

    /// <summary>The "LeaderBoards" scene: the screen, its panels and four rows placed out of order.</summary>
    void OpenScreen()
    {
        var root = new GameObject("LeaderBoards");
        // Parents each new object to the scene root unless another parent is given, as it is for
        // the row labels.
        GameObject Child(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            go.transform.parent = (parent ?? root).transform;
            return go;
        }
        screen = root.AddComponent<LeaderBoards>();
        screen.WorldWide = Child("WorldWide");
        screen.Friends = Child("Friends");
        screen.LogIn = Child("LogIn");
        screen.PopUpLogin = Child("PopUpLogin");
        screen.Spinner = Child("Spinner");
        // Starts hidden so the tests can see the screen turn it on.
        screen.Spinner.SetActive(false);
        screen.BtnPlay = Child("BtnPlay");
        screen.BtnBack = Child("BtnBack");
        screen.TopPlayersLabel = Child("TopPlayers");
        screen.loginFacebookButton = Child("Facebook");
        screen.ScrollView = Child("ScrollView");
        screen.ScrollView.AddComponent<UIPanel>();
        screen.ScrollView.AddComponent<UIScrollView>();
        screen.MyName = Child("MyName").AddComponent<UILabel>();
        screen.MyPoints = Child("MyPoints").AddComponent<UILabel>();
        screen.topPlayers = Child("Title").AddComponent<UILabel>();
        screen.WWFriends = Child("WWFriends").AddComponent<UIPanel>();
        rows = new UILabel[4][];
        // Rows are created in the order 2, 0, 3, 1 but placed at y = -60 * i (0, -60, -120, -180),
        // so filling them in creation order would put names in the wrong rows.
        foreach (int i in new[] { 2, 0, 3, 1 })
        {
            var line = Child("Line" + i, screen.ScrollView);
            line.AddComponent<LeaderLine>();
            line.transform.localPosition = new Vector3(0, -60 * i, 0);
            rows[i] = new[] { "lblName", "lblPoints", "lblPos" }.Select(n =>
            {
                var label = Child(n, line).AddComponent<UILabel>();
                // "-" marks a label the screen never touched, while a label it cleared reads "",
                // as the friends check relies on.
                label.text = "-";
                return label;
            }).ToArray();
        }
    }

    /// <summary>
    /// Texts of row i, in the order name, points, position.
    /// </summary>
    string[] Row(int i) => rows[i].Select(l => l.text).ToArray();

    /// <summary>
    /// Decrypts the local score file the screen writes; the tests expect it to hold "," + score +
    /// ";".
    /// </summary>
    static string LocalScores() => ManagerHelper.Cryptography.DecryptString(
        File.ReadAllText(Path.Combine(Application.persistentDataPath, "Localscore.evritro")));

    [Fact]
    public void SignedInTheHighScoreIsSubmittedTheRowsFillTopDownAndTheToggleAsksAgain()
    {
        // Ada (top+30) and Cid (top+10) are on the server, but Bea's top+20 exists only as the
        // local high score, so her row at position 2 shows the screen submitted it for the
        // signed-in player.
        int top = Top();
        StartGame();
        Scored("Ada", top + 30);
        Scored("Cid", top + 10);
        SignIn(LibraryTests.NewAccount("Bea"));
        PlayerPrefs.SetInt("HighScore", top + 20);

        OpenScreen();
        // After one step the spinner is up and the login panel stays hidden because a user is
        // signed in.
        EngineHost.Step();
        Assert.True(screen.Spinner.activeSelf);
        Assert.False(screen.LogIn.activeSelf);
        Assert.True(StepUntil(() => screen.TopPlayersLabel.activeSelf));
        Assert.Equal(new[] { "Ada", (top + 30).ToString(), "1" }, Row(0));
        Assert.Equal(new[] { "Bea", (top + 20).ToString(), "2" }, Row(1));
        Assert.Equal(new[] { "Cid", (top + 10).ToString(), "3" }, Row(2));
        // MyPoints shows the score with an "M" suffix, and the scroll view's panel ends fully
        // opaque.
        Assert.Equal(("Bea", (top + 20) + "M", 1f), (screen.MyName.text, screen.MyPoints.text, screen.ScrollView.GetComponent<UIPanel>().alpha));
        Assert.Equal("," + (top + 20) + ";", LocalScores());
        // The spinner lasts about two seconds: it is still shown at 1.9 s and gone after 0.2 s
        // more.
        EngineHost.Run(1.9f);
        Assert.True(screen.Spinner.activeSelf);
        EngineHost.Run(0.2f);
        Assert.False(screen.Spinner.activeSelf);

        // Switching to friends hides the top-players label until the friends list arrives. Bea has
        // no friends, so only her row fills, keeping her world position 2, and the other rows are
        // cleared.
        screen.ChangeFriendsOnly();
        Assert.Equal(Localization.Get("TopFriends"), screen.topPlayers.text);
        Assert.True(screen.Friends.activeSelf && !screen.WorldWide.activeSelf);
        Assert.False(screen.TopPlayersLabel.activeSelf);
        Assert.True(StepUntil(() => screen.TopPlayersLabel.activeSelf));
        Assert.Equal(new[] { "Bea", (top + 20).ToString(), "2" }, Row(0));
        Assert.All(rows.Skip(1).SelectMany(r => r), l => Assert.Equal("", l.text));

        // Lets the spinner period of the friends load pass before toggling back to the world list.
        EngineHost.Run(2.1f);
        screen.ChangeFriendsOnly();
        Assert.Equal(Localization.Get("TopWorldWide"), screen.topPlayers.text);
        Assert.True(StepUntil(() => screen.TopPlayersLabel.activeSelf));
        Assert.Equal(new[] { "Bea", (top + 20).ToString(), "2" }, Row(1));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SignedOutTheLoginShowsAndFacebookSignsInAndFillsTheRows()
    {
        int top = Top();
        StartGame();
        Scored("Ada", top + 30);
        // Waits for the usage report to fill the sign-in providers before the screen opens.
        Assert.True(StepUntil(() => ManagerHelper.VelvetraID.Providers.Count > 0));
        PlayerPrefs.SetInt("HighScore", top + 40);

        OpenScreen();
        // Signed out, the login panel shows, the name reads the localized "Me", the points come
        // from the local high score, and no ranking is loaded.
        EngineHost.Run(0.5f);
        Assert.True(screen.LogIn.activeSelf);
        Assert.Equal((Localization.Get("Me"), (top + 40) + "M"), (screen.MyName.text, screen.MyPoints.text));
        Assert.Equal("-", Row(0)[0]);

        screen.LogInFacebook();
        Assert.True(screen.Spinner.activeSelf);
        Assert.True(StepUntil(() => screen.TopPlayersLabel.activeSelf));
        var user = ManagerHelper.VelvetraID.CurrentUser;
        Assert.False(string.IsNullOrEmpty(user.FacebookId));
        Assert.False(screen.LogIn.activeSelf);
        // The new user's local best of top+40 outranks Ada's top+30, so that user's row is first
        // with position 1.
        Assert.Equal(new[] { user.UserName, (top + 40).ToString(), "1" }, Row(0));
        Assert.Equal(new[] { "Ada", (top + 30).ToString(), "2" }, Row(1));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AWrongPasswordInThePopUpStillFillsTheRowsWithThePlayerAsMe()
    {
        int top = Top();
        StartGame();
        var account = Scored("Ada", top + 30);
        PlayerPrefs.SetInt("HighScore", top + 40);
        OpenScreen();
        EngineHost.Run(0.5f);
        login.EmailInput.value = account.Email;
        login.PasswordInput.value = "wrong";
        screen.LogInEvritroID();
        Assert.True(StepUntil(() => screen.TopPlayersLabel.activeSelf));
        // The wrong password leaves nobody signed in, yet the world ranking still loads with Ada
        // first, because the local top+40 was submitted for no one.
        Assert.Null(ManagerHelper.VelvetraID.CurrentUser);
        Assert.True(screen.loginFacebookButton.activeSelf && screen.LogIn.activeSelf);
        Assert.Equal(Localization.Get("Me"), screen.MyName.text);
        Assert.Equal(new[] { "Ada", (top + 30).ToString(), "1" }, Row(0));

        // The right password then signs in, and the list comes back with the player's new best.
        login.PasswordInput.value = account.Password;
        screen.LogInEvritroID();
        Assert.True(StepUntil(() => ManagerHelper.VelvetraID.CurrentUser != null));
        Assert.True(StepUntil(() => screen.TopPlayersLabel.activeSelf));
        Assert.False(screen.LogIn.activeSelf);
        Assert.Equal("Ada", screen.MyName.text);
        // Once Ada signs in, her server score rises from top+30 to the local top+40.
        Assert.Equal(new[] { "Ada", (top + 40).ToString(), "1" }, Row(0));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void OfflineTheRankingFailsAndTheScreenKeepsWaitingWithoutSigningIn()
    {
        // Skips Top because nothing reaches the server.
        StartGame();
        SignIn(LibraryTests.NewAccount("Bea"));
        PlayerPrefs.SetInt("HighScore", 77);
        int failures = 0;
        ManagerHelper.VelvetraScore.NetworkManager.OnGetStringError += (s, e) => failures++;
        // Offline: the device reports no connection and every request fails at once, so nothing
        // leaves the machine (neither the ranking nor the screen's check of www.google.com.br).
        EngineHost.Reachability = NetworkReachability.NotReachable;
        WWW.TimeoutSeconds = 0;
        try
        {
            OpenScreen();
            Assert.True(StepUntil(() => failures > 0));
            // The extra second gives any repeat request time to show up, and exactly one failure
            // is expected.
            EngineHost.Run(1f);
        }
        finally
        {
            WWW.TimeoutSeconds = 30;
        }
        Assert.Equal(1, failures);
        // The high score is still written locally while offline, and the screen stays on its
        // spinner with no login panel, list or label shown.
        Assert.Equal(",77;", LocalScores());
        Assert.True(screen.Spinner.activeSelf);
        Assert.False(screen.loginFacebookButton.activeSelf || screen.TopPlayersLabel.activeSelf || screen.LogIn.activeSelf);
        Assert.Equal("-", Row(0)[0]);
        Assert.Empty(EngineHost.Errors);
    }
}
