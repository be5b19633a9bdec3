/*
 * Persists across scene loads and, once at start, requests a geolocation JSON document from a web
 * service, parses it into a dictionary and stores its "ip" field in the static IP; IP stays empty
 * if the request errors or returns no text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetIP : MonoBehaviour
{
    public static string IP = string.Empty;

    IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);
        WWW www = new WWW("http://www.telize.com/geoip");
        yield return www;

        if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
        {
            Dictionary<string, object> result = (Dictionary<string, object>)Velvetra.Device.Engine.ManagerHelper.Serialization.JsonDeserialize(www.text);
            IP = result["ip"].ToString();
        }
    }
}
