/*
 * On start, adds one mission row under MissionGrid for each current mission, sets it up with
 * completion checking on, and repositions the grid after each addition.
 */
using UnityEngine;

public class ShowCurrentMissions : MonoBehaviour 
{
    public GameObject CurrentMissionPrefab;
    public UIGrid MissionGrid;


	void Start ()
    {
        ShowCurrent();
	}

    void ShowCurrent()
    {
        for (int i = 0; i < MissionsManager.Instance.CurrentMissions.Count; i++)
        {
            GameObject currentMission = NGUITools.AddChild(MissionGrid.gameObject, CurrentMissionPrefab);
            currentMission.GetComponent<MissionBehaviour>().SetupChallenge(MissionsManager.Instance.CurrentMissions[i], true, false);
            MissionGrid.Reposition();
        }

    }

}
