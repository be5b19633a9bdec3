/*
 * Handles the Escape key (the Android back button) as a stack. The most recently added delegate in
 * backButtonList runs and is removed; backButtonPressed runs only when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackButtonManager : MonoBehaviour
{
    public EventDelegate backButtonPressed;
    public List<EventDelegate> backButtonList;
    public static BackButtonManager Instance;

    public void Start()
    {
        Instance = this;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backButtonList.Count > 0)
            {
                backButtonList[backButtonList.Count - 1].Execute();
                backButtonList.RemoveAt(backButtonList.Count - 1);
            }
            else
            {
                backButtonPressed.Execute();
            }
        }
    }
}
