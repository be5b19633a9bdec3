/*
 * Tracks which of the player's current missions are met during one run. Start copies
 * MissionsManager's current missions into a dictionary of completion flags, all false. LateUpdate
 * then compares each unfinished mission's target for its level against the matching
 * GameManager.Data counter, marking it done and showing a toast once. LateUpdate runs after every
 * Update of the frame, so it reads that frame's counters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InGameMissions : MonoBehaviour
{
    //the local missions active in the level
    private Dictionary<Mission, bool> m_gameMissions;
    /// <summary>
    /// A separate list of the keys lets the loop index the missions while it writes flags into the
    /// dictionary.
    /// </summary>
    private List<Mission> m_missions;

    public void Start()
    {
        //generate missions
        m_gameMissions = new Dictionary<Mission, bool>();
        for (int i = 0; i < MissionsManager.Instance.CurrentMissions.Count; i++)
        {
            // Dictionary.Add throws if the same mission appears twice in CurrentMissions.
            m_gameMissions.Add(MissionsManager.Instance.CurrentMissions[i], false);
        }
        m_missions = m_gameMissions.Keys.ToList<Mission>();
    }

    public void LateUpdate()
    {
        for (int i = 0; i < m_missions.Count; i++)
        {
            var m = m_missions[i];
            // Completed missions are skipped, so each toast appears only once per run.
            if (m_gameMissions[m])
                continue;
            // Mission types not listed here never complete during a run.
            switch (m.Type)
            {
                case MissionsTypes.Meters:
                    // Destination holds one target per level, and the mission's current Level
                    // picks it; Level 1 uses Destination[1].
                    if(GameManager.Instance.Data.Distance >= m.Destination[m.Level])
                    {
                        m_gameMissions[m] = true;
                        ToastManager.Instance.Show(Localization.Get("MissionCompleted")+": " + m.Title,2);                        
                    }
                    break;
                // Diamonds counts StageGems, the gems gained this run, not Gems, which shrinks
                // when gems convert into big gems.
                case MissionsTypes.Diamonds:
                    if (GameManager.Instance.Data.StageGems >= m.Destination[m.Level])
                    {
                        m_gameMissions[m] = true;
                        ToastManager.Instance.Show(Localization.Get("MissionCompleted") + ": " + m.Title, 2);
                    }
                    break;
                case MissionsTypes.RopesGrabbed:
                    if (GameManager.Instance.Data.Ropes >= m.Destination[m.Level])
                    {
                        m_gameMissions[m] = true;
                        ToastManager.Instance.Show(Localization.Get("MissionCompleted") + ": " + m.Title, 2);
                    }
                    break;
                case MissionsTypes.GuysPicked:
                    if (GameManager.Instance.Data.GuysPicked >= m.Destination[m.Level])
                    {
                        m_gameMissions[m] = true;
                        ToastManager.Instance.Show(Localization.Get("MissionCompleted") + ": " + m.Title, 2);
                    }
                    break;
                case MissionsTypes.Sectors:
                    if (GameManager.Instance.Data.Sector >= m.Destination[m.Level])
                    {
                        m_gameMissions[m] = true;
                        ToastManager.Instance.Show(Localization.Get("MissionCompleted") + ": " + m.Title, 2);
                    }
                    break;
                case MissionsTypes.MetersFullCart:
                    if (GameManager.Instance.Data.MetersFullCart >= m.Destination[m.Level])
                    {
                        m_gameMissions[m] = true;
                        ToastManager.Instance.Show(Localization.Get("MissionCompleted") + ": " + m.Title, 2);
                    }
                    break;
            }
        }
    }

}
