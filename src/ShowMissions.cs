/*
 * Fills MissionGrid with mission rows on start, one per current mission or one per entry of the
 * full list. Each row's SetupChallenge receives checkCompleted and useClippingShader. BackButton
 * loads the Menu scene.
 */
using UnityEngine;

public class ShowMissions : MonoBehaviour 
{
	public GameObject MissionPrefab;
	public bool showCurrentMissions, checkCompleted;
	public UIGrid MissionGrid;
	public bool useClippingShader;

    // Use this for initialization
    void Start () 
    {
        if (showCurrentMissions)
        {
            ShowCurrentMissionsTab();
        }
        else
        {
            ShowMissionsTab();
        }
	}

	void ShowCurrentMissionsTab()
	{
        for (int i = 0; i < MissionsManager.Instance.CurrentMissions.Count; i++)
	    {
	        GameObject currentMission = NGUITools.AddChild(MissionGrid.gameObject, MissionPrefab);
	        // useClippingShader is passed as SetupChallenge's useDefaultMaterial, so true strips
	        // the row's material and hides its light.
	        currentMission.GetComponent<MissionBehaviour>().SetupChallenge(MissionsManager.Instance.CurrentMissions[i], checkCompleted, useClippingShader);
	        MissionGrid.Reposition();
	    }
	}

	void ShowMissionsTab()
	{
		// The count comes from Controller.MissionsQtt rather than Missions.Count, so the full list
		// must hold at least that many entries.
		for (int i = 0; i < Controller.Instance.MissionsQtt; i++)
		{
			GameObject currentMission = NGUITools.AddChild(MissionGrid.gameObject, MissionPrefab);
			currentMission.GetComponent<MissionBehaviour>().SetupChallenge(MissionsManager.Instance.Missions[i], checkCompleted, useClippingShader);
			MissionGrid.Reposition();
		}
	}

	public void BackButton()
	{
		Application.LoadLevel("Menu");
	}
}
