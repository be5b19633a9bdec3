using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Activates Google Play Games as the Social platform and signs in at startup.
/// </summary>
public class GooglePlaySocial : MonoBehaviour
{
    void Start()
    {
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        // Local and static access to ILocalUser
        Social.localUser.Authenticate((bool success) =>
        {
           // Empty
        });
    }
}
