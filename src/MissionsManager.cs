/*
 * Singleton holding the full mission list and the subset currently in progress. LoadMissions
 * builds missions from Controller.CreateMissions and restores each one's level, progress and
 * current flag from PlayerPrefs. LoadCurrentMissions then fills the current list up to
 * NUM_MISSIONS_IN_PROGRESS from the saved flags, GetNewMissions and GetNewMission. Selection walks
 * levels from 1 upward, so missions with unfinished lower levels come first. UpdateMissionData
 * copies fields from another Mission instance into the stored one with the same ID.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class MissionsManager
{
    /// <summary>
    /// Created eagerly; both lists stay empty until LoadMissions and LoadCurrentMissions run.
    /// </summary>
    private static readonly MissionsManager m_instance = new MissionsManager();
    private List<Mission> m_currentMissions;
    private List<Mission> m_missions;

    public static MissionsManager Instance
    {
        get { return m_instance; }
    }

    public List<Mission> CurrentMissions
    {
        get { return m_currentMissions; }
        set { m_currentMissions = value; }
    }

    public List<Mission> Missions
    {
        get { return m_missions; }
        set { m_missions = value; }
    }

    public MissionsManager()
    {
        m_missions = new List<Mission>();
        m_currentMissions = new List<Mission>();
    }

    /// <summary>
    /// Walks the levels from 1 upwards and picks missions not yet completed at each level and
    /// not already picked, until NUM_MISSIONS_IN_PROGRESS are found.
    /// </summary>
    public List<Mission> GetNewMissions()
    {
        List<Mission> picked = new List<Mission>();
        // Levels start at 1 and stop before MISSIONS_LEVELS, so CompletedByLevel[0] is never
        // checked.
        for (int i = 1; i < Controller.Instance.MISSIONS_LEVELS; i++)
        {
            for (int j = 0; j < m_missions.Count; j++)
            {
                Debug.LogWarning("id" + j + " Mission completed level " + m_missions[j].ToString());
                // A mission unfinished at a lower level is taken before any later level is looked
                // at; picked.Contains stops the same mission being taken again at the next level.
                if (!m_missions[j].CompletedByLevel[i] && !picked.Contains(m_missions[j]))
                {
                    m_missions[j].IsCurrent = true;
                    picked.Add(m_missions[j]);

                    if (picked.Count == Controller.Instance.NUM_MISSIONS_IN_PROGRESS)
                    {
                        return picked;
                    }
                }
            }
        }

        // Reached only when fewer missions than NUM_MISSIONS_IN_PROGRESS were found. Missions
        // still flagged current but not picked are cleared and saved.
        for (int j = 0; j < m_missions.Count; j++)
        {
            if (m_missions[j].IsCurrent && !picked.Contains(m_missions[j]))
            {
                m_missions[j].IsCurrent = false;
                Controller.Instance.SaveMission(m_missions[j]);
            }
        }

        return picked;
    }

    public Mission GetNewMission()
    {
        for (int i = 1; i < Controller.Instance.MISSIONS_LEVELS; i++)
        {
            for (int j = 0; j < m_missions.Count; j++)
            {
                Debug.Log("Mission " + j + ":level: " + i + ":missao " + m_missions[j].Type);
                // Unlike GetNewMissions, this skips Finished missions and any mission whose ID is
                // already current. It returns the first hit and marks it current without saving.
                if (!m_missions[j].CompletedByLevel[i] && !CurrentMissions.Any(x => x.ID == m_missions[j].ID) && !m_missions[j].Finished)
                {
                    m_missions[j].IsCurrent = true;
                    return m_missions[j];
                }
            }
        }
        return null;
    }

    public void LoadMissions()
    {
        m_missions = Controller.Instance.CreateMissions();
        // On first launch the FirstTime key is absent, so every mission's default state is saved;
        // later launches restore from those records.
        if (!PlayerPrefs.HasKey("FirstTime"))
        {
            PlayerPrefs.SetString("FirstTime", "OK");
            for (int i = 0; i < m_missions.Count; i++)
            {
                Controller.Instance.SaveMission(m_missions[i]);
            }
        }
        else
        {
            for (int i = 0; i < m_missions.Count; i++)
            {
                // Records are keyed by list position, so Mission:i must follow the order
                // CreateMissions returns. A record "3:12:True" sets Level 3, Data 12 and current,
                // and marks levels 1 and 2 completed.
                if (PlayerPrefs.HasKey("Mission:" + i))
                {
                    string missionData = PlayerPrefs.GetString("Mission:" + i);
                    string[] splitedData = missionData.Split(":"[0]);
                    m_missions[i].Level = System.Convert.ToInt32(splitedData[0]);
                    m_missions[i].Data = System.Convert.ToInt32(splitedData[1]);
                    m_missions[i].IsCurrent = bool.Parse(splitedData[2]);
                    for (int j = 1; j < m_missions[i].Level; j++)
                    {
                        m_missions[i].CompletedByLevel[j] = true;
                    }
                }
            }
        }
    }

    public void LoadCurrentMissions()
    {
        m_currentMissions.Clear();

        // Missions flagged current are taken in list order up to the limit; any extras keep their
        // flag.
        for (int i = 0; i < m_missions.Count; i++)
        {
            if (m_missions[i].IsCurrent)
                if (m_currentMissions.Count < Controller.Instance.NUM_MISSIONS_IN_PROGRESS)
                {
                    m_currentMissions.Add(m_missions[i]);
                }
        }
        // If none were restored, a fresh set is picked. GetNewMission then tops up the list,
        // stopping early when no candidate remains.
        if (m_currentMissions.Count == 0)
        {
            m_currentMissions = GetNewMissions();
        }
        while (m_currentMissions.Count < Controller.Instance.NUM_MISSIONS_IN_PROGRESS)
        {
            Mission m = GetNewMission();
            if (m == null) 
                break;
            m_currentMissions.Add(m);
        } 

        if (m_currentMissions.Count > Controller.Instance.NUM_MISSIONS_IN_PROGRESS)
        {
            for (int i = Controller.Instance.NUM_MISSIONS_IN_PROGRESS - 1; i < m_currentMissions.Count; i++)
            {
                m_currentMissions.RemoveAt(i);
            }
        }
    }

    public void UpdateMissionData(Mission m)
    {
        // Matches by ID and ignores an unknown one. Levels below the copied Level are marked
        // completed, as LoadMissions does.
        var stored = m_missions.FirstOrDefault(x => x.ID == m.ID);
        if (stored == null) return;
        stored.IsCurrent = m.IsCurrent;
        stored.Level = m.Level;
        stored.Data = m.Data;
        for (int i = 1; i < stored.Level; i++)
        {
            stored.CompletedByLevel[i] = true;
        }
    }

    public Mission GetMission(int id)
    {
        // Logs an error and returns null when no mission has the ID.
        if (m_missions.Any(x => x.ID == id))
        {
            return m_missions.FirstOrDefault(x => x.ID == id);
        }
        else
        {
            Debug.LogError("There are no mission with ID!");
            return null;
        }
    }

    //Update the language of all missions
    public void ChangeMissionLanguage()
    {
        foreach (Mission m in m_missions)
        {
            // Only Title and Text are refreshed; a type without a case keeps its current strings.
            switch (m.Type)
            {
                case MissionsTypes.Diamonds:
                    m.Title = Localization.Get("AchievTitleDiamonds");
                    m.Text = Localization.Get("AchievMessageDiamonds");
                    break;
                case MissionsTypes.DeathBetween:
                    m.Title = Localization.Get("AchievTitleDeathBetween");
                    m.Text = Localization.Get("AchievMessageDeathBetween");
                    break;
                case MissionsTypes.RopesGrabbed:
                    m.Title = Localization.Get("AchievTitleRopesGrabbed");
                    m.Text = Localization.Get("AchievMessageRopesGrabbed");
                    break;
                case MissionsTypes.GuysPicked:
                    m.Title = Localization.Get("AchievTitleGuysPicked");
                    m.Text = Localization.Get("AchievMessageGuysPicked");
                    break;
                case MissionsTypes.Sectors:
                    m.Title = Localization.Get("AchievTitleSectors");
                    m.Text = Localization.Get("AchievMessageSector");
                    break;
                case MissionsTypes.TimesRunned:
                    m.Title = Localization.Get("AchievTitleTimesRunned");
                    m.Text = Localization.Get("AchievMessageTimesRunned");
                    break;
                case MissionsTypes.MetersFullCart:
                    m.Title = Localization.Get("AchievTitleMetersFullCart");
                    m.Text = Localization.Get("AchievMessageMetersFullCart");
                    break;
            }
        }
    }
}
