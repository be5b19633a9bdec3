/*
 * Displays one mission row (title, progress text, reward and status sprite) and tracks its
 * progress against stage results. SetupChallenge fills the row and, when asked, runs
 * CheckAchievement, which updates the mission from Player.Data through CheckByID. On completion,
 * ChangeMission flies the reward gems to the score, and the tween callback then retires the
 * mission and brings in a replacement with a light flash. GetNewMission does the same swap without
 * the animation. CheckChallenge refreshes progress during play but never completes or saves.
 */
using System.Collections;
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;

public class MissionBehaviour : MonoBehaviour
{
    public UILabel lblDesc, lblTitle, lblCost;
    public UI2DSprite StatusImage;
    public Sprite CompletedSprite, UncompletedSprite, NewSprite;
    public UITweener tweener;
    private Mission m_mission;
    /// <summary>
    /// Set when a completion is found, and cleared by whichever of GetNewMission or
    /// OnCompletedCoRountine uses it first, so the mission is swapped only once.
    /// </summary>
    private bool requestNewMissions;
    private Light m_light;
    /// <summary>
    /// Progress at setup time. The Diamonds preview adds the stage's gems to this copy instead of
    /// to Data, so repeated previews don't pile up.
    /// </summary>
    private int m_initialValue;

    public Mission Mission
    {
        get { return m_mission; }
    }

    private void Awake()
    {
        m_light = GetComponentInChildren<Light>();
    }

    public void SetupChallenge(Mission mission, bool check, bool useDefaultMaterial)
    {
        // Applied before the null check, so rows that are then hidden also lose their material and
        // light.
        if (useDefaultMaterial)
        {
            StatusImage.material = null;
            m_light.gameObject.SetActive(false);
        }
        if (mission == null)
        {
            gameObject.SetActive(false);
            return;
        }
        m_mission = mission;

        if (mission.Finished)
        {
            StatusImage.sprite2D = CompletedSprite;
        }
        else
        {
            StatusImage.sprite2D = UncompletedSprite;
        }

        // DeathBetween shows a target band, so destination 500 gives "500-600"; other types show
        // progress as "Data/destination", such as "3/10".
        if (mission.Type == MissionsTypes.DeathBetween)
        {
            lblDesc.text = mission.Text.Replace("{1}", mission.Destination[mission.Level] + "-" + (mission.Destination[mission.Level] + 100));
        }
        else
        {
            lblDesc.text = mission.Text.Replace("{1}", mission.Data + "/" + mission.Destination[mission.Level] + "");
        }

        lblTitle.text = mission.Title;
        // Shows the reward for the current Level, while GetNewMission pays from index Level - 1.
        lblCost.text = Controller.MISSIONS_REWARDS[mission.Level].ToString();
        m_initialValue = m_mission.Data;

        if (check)
        {
            CheckAchievement();
        }
    }

    public void GetNewMission(bool fromResume)
    {
        if (requestNewMissions)
        {
            requestNewMissions = false;
            // Pays the reward at Level - 1, takes the mission out of the current list, saves it as
            // not current, and selects a replacement straight away.
            Player.LoadedData.Gems += Controller.MISSIONS_REWARDS[m_mission.Level - 1];
            m_mission.IsCurrent = false;
            Controller.Instance.SaveMission(m_mission);
            MissionsManager.Instance.CurrentMissions.Remove(m_mission);
            NewMission(fromResume);
        }
    }

    private void CheckAchievement()
    {
        if (Player.Data == null)
        {
            return;
        }

        StageData Data = Player.Data;
        bool completed = false;
        var m = m_mission;
        int level = m.Level;
        var id = (Controller.MissionsID)m.ID;
        // With shouldComplete true the mission is updated and saved, and it may be completed; a
        // completion sets requestNewMissions and starts the reward animation.
        completed = CheckByID(Data, completed, m, id, true);
        if (completed)
        {
            requestNewMissions = true;
            completed = false;
            StartCoroutine(ChangeMission(level));
        }
    }

    public void CheckChallenge(StageData data)
    {
        // shouldComplete is false, so progress is shown but the mission is neither completed nor
        // saved.
        CheckByID(data, false, m_mission, (Controller.MissionsID)m_mission.ID, false);
    }

    private bool CheckByID(StageData Data, bool completed, Mission m, Controller.MissionsID id, bool shouldComplete)
    {
        if (m == null)
        {
            Debug.LogError("Nulo!!");
        }
        // Each ID sets how stage data maps to progress. Most overwrite Data with the stage value,
        // Diamonds adds gems, and TimesRunned counts one run per completing check.
        switch (id)
        {
            case Controller.MissionsID.Sector:
                m.Data = Data.Sector;
                break;

            case Controller.MissionsID.Diamonds:
                if (shouldComplete)
                {
                    m.Data += Data.StageGems;
                }
                else
                {
                    // Preview only: the stage gems are added to the setup-time value and capped at
                    // the destination, and the method returns before any saving. For example, 7 +
                    // 5 with destination 10 shows "10/10".
                    int finalValue = 0;
                    finalValue = m_initialValue + Data.StageGems;
                    if (finalValue > m.Destination[m.Level])
                    {
                        finalValue = m.Destination[m.Level];
                    }
                    lblDesc.text = m.Text.Replace("{1}", finalValue + "/" + m.Destination[m.Level] + "");
                    return completed;
                }
                break;

            case Controller.MissionsID.RopesGrabbed:
                m.Data = Data.Ropes;
                break;
            case Controller.MissionsID.TimesRunned:
                if (shouldComplete)
                {
                    m.Data++;
                }
                break;
            case Controller.MissionsID.GuysPicked:
                m.Data = Data.GuysPicked;
                break;
            case Controller.MissionsID.MetersFullCart:
                m.Data = (int)Data.MetersFullCart;
                break;
            case Controller.MissionsID.DeathBetween:
                m.Data = (int)Data.Distance;
                break;
        }

        // Progress is capped at the destination for every type except DeathBetween, whose Data is
        // a distance compared against a band.
        if (m.Data >= m.Destination[m.Level] && m.Type != MissionsTypes.DeathBetween)
            m.Data = m.Destination[m.Level];

        UpdateLabels(m);

        if (shouldComplete)
        {
            if (m.Data < m.Destination[m.Level])
            {
                // These types must reach their goal within a single run; falling short resets Data
                // to 0 before saving.
                if (m.Type == MissionsTypes.RopesGrabbed || m.Type == MissionsTypes.MetersWithoutDiamonds || m.Type == MissionsTypes.MetersFullCart || m.Type == MissionsTypes.GuysPicked)
                {
                    if (shouldComplete)
                    {
                        m.Data = 0;
                    }
                }
            }
            // Threshold types complete here. The else-if can only pass for DeathBetween: the
            // distance must fall within [destination, destination + 100], so 520 passes for 500
            // but 610 does not. Any other outcome is reported to analytics as a failed mission.
            if (m.Destination[m.Level] <= m.Data && m.Type != MissionsTypes.DeathBetween)
            {
                completed = true;
                m.CompleteMission();
                m.Data = 0;
            }
            else if (m.Data <= m.Destination[m.Level] + 100 && m.Data >= m.Destination[m.Level])
            {
                completed = true;
                m.CompleteMission();
                m.Data = 0;
            }
            else {
                Velvetra.CaveCoaster.Velvetra.Game.CaveCoaster.Assets.Scripts.DeltaDNA.AnalyticsManager.Instance.MissionFailed(m.Title, m.ID.ToString(), false);
            }
            // Saved on every completing check, whether or not the mission completed.
            Controller.Instance.SaveMission(m);
        }

        return completed;
    }

    private void UpdateLabels(Mission m)
    {
        if (m.Type == MissionsTypes.DeathBetween)
            lblDesc.text = m.Text.Replace("{1}", m.Destination[m.Level] + "-" + (m.Destination[m.Level] + 100));
        else lblDesc.text = m.Text.Replace("{1}", m.Data + "/" + m.Destination[m.Level] + "");
    }

    /// <summary>
    /// A null from the manager hides this row. Otherwise the new mission is registered, reset to
    /// zero progress, marked current and saved; with fromResume the row's display is left as it
    /// was.
    /// </summary>
    private void NewMission(bool fromResume)
    {
        Mission mission = MissionsManager.Instance.GetNewMission();
        if (mission == null)
        {
            SetupChallenge(null, false, false);
            return;
        }
        else
        {
            MissionsManager.Instance.CurrentMissions.Add(mission);
        }
        mission.Data = 0;
        mission.IsCurrent = true;
        this.m_mission = mission;
        Controller.Instance.SaveMission(mission);
        if (fromResume) return;
        SetupChallenge(mission, false, false);
        if (mission.Type == MissionsTypes.DeathBetween)
        {
            lblDesc.text = mission.Text.Replace("{1}", mission.Destination[mission.Level] + "-" + (mission.Destination[mission.Level] + 100));
        }
        else
            lblDesc.text = mission.Text.Replace("{1}", mission.Data + "/" + mission.Destination[mission.Level] + "");

        // Set last, so the new-mission badge replaces the sprite that SetupChallenge just chose.
        StatusImage.sprite2D = NewSprite;
    }

    /// <summary>
    /// Passed to GemsToScore as the completion callback. It plays the tween forward and starts the
    /// swap coroutine.
    /// </summary>
    void onCompleted()
    {
        tweener.PlayForward();
        StartCoroutine(OnCompletedCoRountine());
    }

    private IEnumerator ChangeMission(int level)
    {
        StatusImage.sprite2D = CompletedSprite;
        yield return new WaitForSeconds(2f);
        // Needs a direct child named GemGroup as the starting point for the gems.
        GemsToScore.Instance.SendGems(transform.FindChild("GemGroup").position, Controller.MISSIONS_REWARDS[level], onCompleted, GemsToScore.Steps.two);
    }

    private IEnumerator OnCompletedCoRountine()
    {
        // If GetNewMission already used the flag, the flash and swap are skipped.
        if (requestNewMissions)
        {
            m_mission.IsCurrent = false;
            Controller.Instance.SaveMission(m_mission);
            MissionsManager.Instance.CurrentMissions.Remove(m_mission);
            requestNewMissions = false;
            // Lerp at rate 2 × deltaTime only approaches 8, so the loop stops at 7 and then snaps
            // to 8.
            while (m_light.intensity < 7)
            {
                m_light.intensity = Mathf.Lerp(m_light.intensity, 8, 2 * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
            m_light.intensity = 8;
            NewMission(false);
            tweener.PlayReverse();
            yield return new WaitForSeconds(1f);
            // Fades toward 3 but stops once the truncated intensity reaches 4, leaving the light
            // at 4.
            while (true)
            {
                float intensity = Mathf.Lerp(m_light.intensity, 3, Time.deltaTime);
                m_light.intensity = intensity;
                if ((int)intensity <= 4)
                {
                    m_light.intensity = 4;
                    break;
                }
                else yield return new WaitForEndOfFrame();
            }
        }
    }
}
