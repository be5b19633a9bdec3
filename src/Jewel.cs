/*
 * Keeps a jewel's target, names, completion flag and diamond count. The last two are loaded from
 * PlayerPrefs under keys built from the first name and written back in SaveState.
 */
using UnityEngine;

public class Jewel
{
    private int _index;

    public Jewel(int targetValue, string[] names)
    {
        TargetValue = targetValue;
        Names = names;

        // names needs at least one entry. A missing key is created as 0, so a new jewel starts
        // with Completed false and DiamondValue 0.
        var key = "JewelCompleted"+names[0];

        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, 0);
            PlayerPrefs.Save();
        }
        Completed = PlayerPrefs.GetInt(key) == 1;

        key = "JewelDiamonds" + names[0];
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, 0);
            PlayerPrefs.Save();
        }
        DiamondValue = PlayerPrefs.GetInt(key);
    }

    public int TargetValue { get; set; }
    public string[] Names { get; set; }
    public bool Completed { get; set; }

    /// <summary>
    /// Always equals TargetValue.
    /// </summary>
    public int CurrentValue {
        get { 
            return TargetValue;
        }
    }
    public int DiamondValue { get; set; }

    public void SaveState()
    {
        var key = "JewelCompleted" + Names[0];
        PlayerPrefs.SetInt(key, Completed?1:0);
        PlayerPrefs.Save();

        key = "JewelDiamonds" + Names[0];
        PlayerPrefs.SetInt(key,DiamondValue);
        PlayerPrefs.Save();
    }
}
