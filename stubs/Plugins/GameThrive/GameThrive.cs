// Stand-in for the GameThrive push-notification SDK: Init records what it was given.
using System.Collections.Generic;

public static class GameThrive
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    public static string AppId;
    public static string GoogleProjectNumber;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived handler)
    {
        AppId = appId;
        GoogleProjectNumber = googleProjectNumber;
    }
}
