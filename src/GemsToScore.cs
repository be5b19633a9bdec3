/*
 * Animates gem icons flying from a screen point to gemsSprite under the NGUI root, with one
 * coroutine per SendGems call. In the two-step mode it credits Player.LoadedData.Gems as each icon
 * lands. Amounts are sent in chunks, and each icon carries 1000, 100 or 1 gems. Instance points at
 * the most recently awakened copy. Resume raises a stop flag that ends every running send loop,
 * then asks each MissionBehaviour for a new mission and saves the player data.
 */
using System;
using UnityEngine;
using System.Collections;
using Velvetra.Game.CaveCoasterScore;

public class GemsToScore : MonoBehaviour
{
    /// <summary>
    /// Needs at least two entries, because each spawn picks gems[0] or gems[1] by whether the
    /// remaining amount is even or odd.
    /// </summary>
    public MoveAndDestroy[] gems;
    public GameObject gemsSprite;
    private AudioClip audioGems;
    public static GemsToScore Instance;
    public Transform parentPanel;

    private bool m_stopSendGems;

    private GameObject m_UIRoot;
    /// <summary>
    /// Amount queued by GemsToHUD but not yet spawned, summed over all of its running calls.
    /// </summary>
    private int m_totalGems;

    public bool creditGem = true;

    public void Awake()
    {
        Instance = this;
        m_UIRoot = FindObjectOfType<UIRoot>().gameObject;
    }

    public void Resume()
    {
        m_stopSendGems = true;

        var missions = GameObject.FindObjectsOfType<MissionBehaviour>();
        for (int i = 0; i < missions.Length; i++)
        {
            missions[i].GetNewMission(true);
        }
        Controller.Instance.SaveUserData(Player.LoadedData);
    }

    /// <summary>
    /// With Steps.none no coroutine starts, so onCompleted is never invoked.
    /// </summary>
    public void SendGems(Vector3 initialPosition, int gemsToSend, Action onCompleted, Steps steps = Steps.two)
    {
        audioGems = Resources.Load<AudioClip>("Sounds/som_pega_diamates");
        switch (steps)
        {
            case Steps.none:
                break;
            case Steps.one:
                StartCoroutine(GemsTOHUDDirect(initialPosition, gemsToSend, onCompleted));
                break;
                case Steps.two:
                StartCoroutine(GemsToHUD(initialPosition, gemsToSend, onCompleted, true));
                break;
        }
    }

    IEnumerator GemsTOHUDDirect(Vector3 initialPosition, int gemsToSend, Action onCompleted)
    {
        // Waits one frame before the first spawn.
        yield return true;

        while (gemsToSend > 0 && !m_stopSendGems)
        {
            var gem = NGUITools.AddChild(m_UIRoot, gems[gemsToSend % 2].gameObject);

            gem.transform.position = new Vector3(initialPosition.x, initialPosition.y, initialPosition.z);

            var value = 1;

            AudioController.Instance.Play(audioGems, AudioController.SoundType.SoundEffect2D, 1, false, true);

            // Chunk size depends on the remaining amount: 1250 sends 1000, then 250 sends 100,
            // then the last 150 go one at a time, which makes 152 icons in all.
            if (gemsToSend >= 1000)
            {
                value = 1000;
            }
            else if (gemsToSend >= 200)
            {
                value = 100;
            }
            else
            {
                value = 1;
            }

            // This path only destroys the icon when it arrives and adds nothing to the player's
            // gems.
            gem.GetComponent<MoveAndDestroy>().MoveTo(
                gemsSprite,
                0.2f,
                MoveAndDestroy.MovementType.toTarget,
                value,
                (e, d) =>
                {
                    Destroy(e);
                });

            gem.transform.parent = parentPanel;
            yield return new WaitForSeconds(0.05f);
            gemsToSend -= value;

            yield return new WaitForEndOfFrame();
        }

        if (onCompleted != null)
            onCompleted();
    }

    IEnumerator GemsToHUD(Vector3 initialPosition, int gemsToSend, Action onCompleted, bool twoSteps)
    {
        yield return true;

        m_totalGems += gemsToSend;

        while (gemsToSend > 0 && !m_stopSendGems)
        {
            var gem = NGUITools.AddChild(m_UIRoot, gems[gemsToSend % 2].gameObject);



            var dif = UnityEngine.Random.Range(-0.1f, 0.1f);

            gem.transform.position = new Vector3(initialPosition.x + dif, initialPosition.y, initialPosition.z);

            var value = 1;

            AudioController.Instance.Play(audioGems, AudioController.SoundType.SoundEffect2D, 1, false, true);

            if (gemsToSend >= 1000)
            {
                value = 1000;
            }
            else if (gemsToSend >= 200)
            {
                value = 100;
            }
            else
            {
                value = 1;
            }

            gem.GetComponent<MoveAndDestroy>().MoveTo(
                gemsSprite,
                0.2f,
                MoveAndDestroy.MovementType.random,
                value,
                (sender, data) =>
                {
                    // After the random first leg, the same icon flies to gemsSprite carrying its
                    // chunk value, and the player's gem count rises by that value only when the
                    // icon lands.
                    sender.GetComponent<MoveAndDestroy>().MoveTo(
                        gemsSprite,
                        0.2f,
                        MoveAndDestroy.MovementType.toTarget,
                        data,
                        (e, d) =>
                        {
                            Player.LoadedData.Gems += (int)d;
                            Destroy(e);
                        });
                });

            // Reparented into parentPanel after NGUITools.AddChild placed it under the UI root.
            gem.transform.parent = parentPanel;

            yield return new WaitForSeconds(0.05f);
            gemsToSend -= value;
            // Counted as spawned here, before the icon has landed and credited anything.
            m_totalGems -= value;
            yield return new WaitForEndOfFrame();
        }

        if (creditGem && !m_stopSendGems)
        {
            m_totalGems -= gemsToSend;
            Player.LoadedData.Gems += gemsToSend;
        }

        if (onCompleted != null)
            onCompleted();
    }

    public enum Steps
    {
        none,
        one,
        two
    }
}
