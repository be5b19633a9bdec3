using UnityEngine;

/// <summary>
/// Checks a redeem code against Codes; each code can be redeemed once, which is saved.
/// </summary>
public class RedeemController : MonoBehaviour
{
    public enum RedeemType
    {
        Used,
        NotFound,
        Valid
    }

    public string[] Codes;

    /// <summary>
    /// A valid code is marked used at once.
    /// </summary>
    public RedeemType VerifyRedeem(string code)
    {
        if (System.Array.IndexOf(Codes, code) < 0)
            return RedeemType.NotFound;
        if (PlayerPrefs.HasKey("Redeemed" + code))
            return RedeemType.Used;
        PlayerPrefs.SetInt("Redeemed" + code, 1);
        PlayerPrefs.Save();
        return RedeemType.Valid;
    }
}
