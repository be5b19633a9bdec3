/*
 * Waits two seconds after Start and then loads the Menu scene.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Invoke("ChangeScene",2f);
        
    }

    void ChangeScene()
    {
        Application.LoadLevel("Menu");
    }
}
