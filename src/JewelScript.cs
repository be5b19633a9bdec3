/*
 * On Awake, shows the jewel's reward label, hides its sprite while the player's count is 0, and
 * otherwise shows the sprite filled vertically by progress and hides the reward. It also records
 * the stage that Unlocked reports.
 */
using UnityEngine;
using Velvetra.Game.CaveCoasterScore;
public class JewelScript : MonoBehaviour
{

    public string Name;
    public JewelsTypes jewel;
    public UI2DSprite sprite;
    private int m_stage;

    private UILabel gemReward;
    public void Awake()
    {
        gemReward = GetComponentInChildren<UILabel>();

        m_stage = 0;
        string s = string.Empty;
        var jewelStatus = Player.JewelsStatus[jewel];

        gemReward.text = "+" + Controller.BigGemReward[jewel];

        if (jewelStatus == 0)
        {
            sprite.gameObject.SetActive(false);
            s = "Disabled";
        }
        else
        {
            s = "Progress";
            // Stage 1 while the jewel fills, 2 once it is complete.
            m_stage = jewelStatus >= Controller.Jewels[jewel] ? 2 : 1;
            sprite.gameObject.SetActive(true);
            sprite.type = UIBasicSprite.Type.Filled;
            sprite.fillDirection = UIBasicSprite.FillDirection.Vertical;
            // Example: 2 of 4 collected gives fillAmount 0.5.
            sprite.fillAmount = Player.JewelsStatus[jewel] / (float)Controller.Jewels[jewel];
            gemReward.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// True only when m_stage is 2, i.e. the jewel is complete.
    /// </summary>
    public bool Unlocked()
    {
        return (m_stage == 2);
    }
}
