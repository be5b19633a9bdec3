/*
 * Starts GameThrive push notifications in Awake with the ids set in the inspector; the
 * notification handler ignores every message.
 */
using System.Collections.Generic;
using UnityEngine;

public class PushNotification : MonoBehaviour
{
    public string AppID;
    public string GoogleNumberProject;

    void Awake()
    {
        GameThrive.Init(AppID, GoogleNumberProject, HandleNotification);
    }

    private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {

    }
}
