/*
 * Hands out one of three scene rocks by size after setting its type. The same RockScript comes
 * back on every call for a given size, so a new request changes the type of that same rock.
 */
using UnityEngine;

public class RockManager : MonoBehaviour {

    public Transform leftLimit;
    public Transform downLimit;
    public RockScript larger;
    public RockScript medium;
    public RockScript small;

    private static RockManager m_instance;

    //
    // Properties
    //

    public static RockManager Instance
    {
        get
        {
            return m_instance;
        }
    }
    
    //
    // Unity Methods
    //

    public void Start()
    {
        m_instance = this;
    }
    
    public RockScript GetRock(RockTypeEnum type,RockSize size)
    {
        RockScript rock = null;

        switch (size)
        {
            case RockSize.small:
                rock = small;
                break;

            case RockSize.medium:
                rock = medium;
                break;

            case RockSize.large:
                rock = larger;
                // Large rocks ignore the requested type and always become rail destroyers.
                type = RockTypeEnum.RailDestroyer;
                break;

        }
        
        rock.SetType(type);
        return rock;
    }
}
