// Stand-in for Google Analytics V3's GoogleAnalyticsV3 component; the game only keeps a reference
// to it and calls nothing on it.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
}
