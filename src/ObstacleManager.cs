/*
 * Holds the instance from the last Start as a static entry point and builds obstacles on demand.
 * Each GetObstacle call clones the prefab for the requested kind and returns the clone's
 * transform, so every call makes a new object. Instance is null until Start has run, so code that
 * runs earlier sees null.
 */
using UnityEngine;

public class ObstacleManager : MonoBehaviour
{
    public Transform leftLimit;
    public GameObject explosivelBarrels;
    public GameObject toolsBarrels;
    public GameObject wreckedCart;
    public GameObject railBarrier;
    private int obstaclesToDodge;

    private static ObstacleManager m_instance;

    //
    // Properties
    //

    public static ObstacleManager Instance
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

    public void Update()
    {
    
    }
    
    
    public Transform GetObstacle(SpawnObjects itemToSpanw)
    {
        
        switch (itemToSpanw)
        {
            case SpawnObjects.explosiveBarrel:

                return ((GameObject)Instantiate(explosivelBarrels)).transform;

            case SpawnObjects.wreckedCart:

                return ((GameObject)Instantiate(wreckedCart)).transform; 

            case SpawnObjects.toolsBarrels:

                return ((GameObject)Instantiate(toolsBarrels)).transform;

            case SpawnObjects.railBarrier:

                return ((GameObject)Instantiate(railBarrier)).transform;

            // A kind not listed above falls back to a tools barrel.
            default :

                return ((GameObject)Instantiate(toolsBarrels)).transform;
                
        }

    }

}
