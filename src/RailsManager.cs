/*
 * Pools rail groups. Every group in the scene starts as active, Update moves any group that passed
 * leftLimit into a free list, and the coroutine started by StartSpawn reuses a random free group
 * at a random height every SPAWN_RAIL_DELAY seconds. StopSpawn ends that loop. ChangeSector stops
 * it and brings in the SectorChange piece instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RailsManager : MonoBehaviour 
{

	public Transform SectorChange;
	public Transform[] spawnPositions;
	public Transform leftLimit;

    public List<RailsGroup> activesRails;

	private List<RailsGroup> _railsFree;
    private int m_previousIndex;
    private bool m_alreadyStart;

    private static RailsManager _instance;

    public float railsFactor = 1;

    //
    // Properties
    //

    public static RailsManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool RailsSpawnActive
    {
        get
        {
            return m_alreadyStart;
        }
    }
    
    //
    // Unity Methods
    //

    public void Start()
    {
        _instance = this;

        activesRails = new List<RailsGroup>();
        _railsFree = new List<RailsGroup>();

        var railsObject = FindObjectsOfType<RailsGroup>().ToList();

        for (int i = 0; i < railsObject.Count; i++)
        {
            activesRails.Add(railsObject[i]);
        }
        
    }

    public void Update()
    {
        // Walks backwards so that removing an entry does not skip the next one.
        for (int i = activesRails.Count - 1; i >= 0; i--)
        {
            var rail = activesRails[i];
            if (rail.transform.position.x <= leftLimit.position.x)
            {
                _railsFree.Add(rail);
                activesRails.Remove(rail);
            }
        }
    }
    
    public void StartSpawn()
    {
        if (m_alreadyStart)
        {
            return;
        }

        m_alreadyStart = true;
        StartCoroutine(SpawnRails());
    }

    public void StopSpawn()
    {
        m_alreadyStart = false;
        StopAllCoroutines();
        

    }
	
    public IEnumerator SpawnRails()
    {
        while(m_alreadyStart)
        {
            yield return new WaitForSeconds(Controller.SPAWN_RAIL_DELAY);
            Random.seed++;

            // The height is drawn again until it differs from the previous one, which needs at
            // least two spawn positions. m_previousIndex starts at 0, so the first rail never uses
            // spawnPositions[0].
            int index = Random.Range(0, spawnPositions.Length );
            if (index == m_previousIndex)
            {
                do
                {
                    index = Random.Range(0, spawnPositions.Length );
                    
                } while (index == m_previousIndex);
            }

            m_previousIndex = index;

            var point = spawnPositions[index];


            // With no free group, this tick places nothing and the loop waits for the next delay.
            if (_railsFree.Count > 0)
            {
                Random.seed++;
                var free = _railsFree[Random.Range(0, _railsFree.Count)];
                _railsFree.Remove(free);

                // The group moves to the manager's own x and to the chosen point's height and
                // depth, and then Reset prepares it again.
                free.transform.position = new Vector3(transform.position.x, point.position.y, point.position.z);
                activesRails.Add(free);
                free.Reset();
            }
        }
    } 

	public void ChangeSector(){
		StopSpawn();
		SpawnSectorChange();
	}
	    
	private void SpawnSectorChange(){
		// Needs at least four spawn positions; the sector piece takes the fourth one's height.
		var sp = spawnPositions[3];
		SectorChange.position = new Vector3(transform.position.x, sp.position.y, sp.position.z);

		var col2ds = SectorChange.GetComponentsInChildren<BoxCollider2D>();
		foreach (var item in col2ds) {
			if(item.tag.Equals("Segment")) item.isTrigger = false;
		}
	}

	public Transform GetFirstRail()
	{
        var i = 0;

        float position;
        // World x of the screen's bottom-left corner, used as the left edge.
        position = Camera.main.ScreenToWorldPoint(Vector3.zero).x;
        
        // In x order, the leftmost rail is returned if it lies right of the edge, and otherwise
        // the next one is returned wherever it is. Rails at -12, -3 and 5 with the edge at -8 give
        // the rail at -3; a single rail left of the edge, or an empty list, gives null.
        foreach (var r in activesRails.OrderBy(x => x.transform.position.x)) 
        {
            var pos = r.transform.position;

            if (pos.x > position)
                return r.transform;


            if (activesRails.Count > 0)
            {
                if (i > 0)
                    return r.transform;
                i++;
                continue;
            }

            return r.transform;
        }

		return null;
	}
	

}
