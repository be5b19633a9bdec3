/*
 * Adds the gems collected in a stage to the current jewel's saved progress, capped at the jewel's
 * capacity, and animates a fill mask toward the new total. Start loads, updates and saves the
 * status and sets the sprites. CheckJewelCompleted then runs a coroutine that counts down the
 * unclamped stage gem count, reports through the callback whether the jewel is full, and resets
 * the stage gem count to zero.
 */
using Velvetra.Game.CaveCoasterScore;
using System;
using System.Collections;
using UnityEngine;

public class JewelManager : MonoBehaviour
{
    private static JewelManager m_instance;

    public UI2DSprite mask;
	public UI2DSprite jewel;
    public UILabel lblDesc;
    public UILabel lblName;

    Action<bool> m_onCompleted;

    private int m_stageGems;

    public static JewelManager Instance
    {
        get { return m_instance; }
	}

    public void Start()
    {

        m_instance = this;
        Controller.Instance.LoadJewelStatus();
        m_stageGems = Player.Data.StageGems;
        int gemsCollected = Player.Data.StageGems;

        // Returns before saving or loading sprites when the status collection has no entry for the
        // current jewel.
        if (Player.JewelsStatus.Count <= (int)Player.CurrentJewel)
            return;

        // Clamps to capacity: with capacity 100, status 90 and 25 gems, only 10 are added and the
        // status becomes 100.
        if (Player.JewelsStatus[Player.CurrentJewel]+gemsCollected > Controller.Jewels[Player.CurrentJewel])
        {
            gemsCollected = Controller.Jewels[Player.CurrentJewel] - Player.JewelsStatus[Player.CurrentJewel];
        }

        Player.JewelsStatus[Player.CurrentJewel] += gemsCollected;
        Controller.Instance.SaveJewelStatus(Player.CurrentJewel, Player.JewelsStatus[Player.CurrentJewel]);

        jewel.sprite2D = Resources.Load<Sprite>("Sprites/GameOver/results_" + Player.CurrentJewel.ToString().ToLower());
        mask.sprite2D = Resources.Load<Sprite>("Sprites/GameOver/results_" + Player.CurrentJewel.ToString().ToLower() + "_disabled");
    }

    public void CheckJewelCompleted(Action<bool> onCompleted)
    {
        m_onCompleted = onCompleted;
        StartCoroutine(RemoveMask());
    }

    public bool CheckCompleted()
    {
        return Player.JewelsStatus[Player.CurrentJewel] == Controller.Jewels[Player.CurrentJewel];
    }

    IEnumerator RemoveMask()
    {
        yield return null;

        float qtd = m_stageGems;
        lblName.text = Localization.Get(Player.CurrentJewel.ToString());
        // Replaces {1} and {2} in the label's current text, so those placeholders must still be
        // present.
        lblDesc.text = lblDesc.text.Replace("{1}", "" + Player.JewelsStatus[Player.CurrentJewel]).
                    Replace("{2}", "" + (float)Controller.Jewels[Player.CurrentJewel]);

        // qtd drops by 20 per frame, or by 1 once below 20. For example, a status of 60 out of 100
        // after 25 stage gems gives qtd 5, 4 … 0, and the fill goes from 0.45 down to 0.40.
        while (qtd > 0f)
        {
            yield return new WaitForEndOfFrame();
            if (qtd < 20) qtd--;
            else
                qtd -= 20f;
            AudioController.Instance.Play(Resources.Load<AudioClip>("Sounds/sfx_preenche_joia"), AudioController.SoundType.SoundEffect2D, 1f, false, true, 0);
            mask.fillAmount = 1f - ((Player.JewelsStatus[Player.CurrentJewel] - qtd) / Controller.Jewels[Player.CurrentJewel]);
        }

        mask.fillAmount = 1f - ((float)Player.JewelsStatus[Player.CurrentJewel] / (float)Controller.Jewels[Player.CurrentJewel]);

        m_onCompleted(CheckCompleted());

        Player.Data.StageGems = 0;
    }
}
