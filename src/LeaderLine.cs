/*
 * Holds one leaderboard row. Start finds the child labels named lblName, lblPoints and lblPos, and
 * SetLine writes to them, so Start must have run before SetLine is called.
 */
using UnityEngine;

public class LeaderLine : MonoBehaviour
{
    UILabel _name;
    UILabel _score;
    UILabel _position;

    void Start()
    {
        _name = transform.FindChild("lblName").GetComponent<UILabel>();
        _score = transform.FindChild("lblPoints").GetComponent<UILabel>();
        _position = transform.FindChild("lblPos").GetComponent<UILabel>();
    }

    public void SetLine(string name, string score, string pos)
    {
        _name.text = name;
        _score.text = score;
        _position.text = pos;
    }

    public void ClearLine()
    {
        // Clears every UILabel under the row, not only the three cached ones.
        var labels = transform.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].text = string.Empty;
        }
    }
}
