/*
 * Keeps the gem's GoToPlayer pull off at Start and lets Reset switch it on whenever the magnet
 * flag is set.
 */
using UnityEngine;

public class Gem : MonoBehaviour
{
    private GoToPlayer m_goToPlayer;
	
    public void Start()
    {
        m_goToPlayer = GetComponent<GoToPlayer>();
        m_goToPlayer.enabled = false;
    }

    public void Reset()
    {
        m_goToPlayer.enabled = Controller.MAGNETIC_ACTIVE;
    }
}
