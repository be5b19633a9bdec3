/*
 * Each Spawn call places one randomly chosen kind of item on the ItemPlaceHolder points under this
 * object. SortSpawn makes a weighted roll over the Controller.POSSIBLE_ITEMS unlocked for the
 * current sector. The chosen branch takes a pooled object from the matching manager and moves it
 * onto a random free point. Gems instead fill every free point at once and mark them used. Each
 * branch returns quietly when no point or pooled object is free.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Controls the placement of all items on level
/// active at looooong times
/// </summary>
public class ItemSpawner : MonoBehaviour
{
    private List<ItemPlaceHolder> m_spawnPoints;

    public void Awake()
    {
        // Collected once; GetComponentsInChildren skips points that are inactive at Awake.
        m_spawnPoints = GetComponentsInChildren<ItemPlaceHolder>().ToList<ItemPlaceHolder>();
    }

    public void Spawn()
    {
        SpawnObjects itemToSpawn = SortSpawn();

        switch (itemToSpawn)
        {
            case SpawnObjects.gems:
                SpanwGems();
                break;
            case SpawnObjects.bigGems:
                SpawnBigGems();
                break;
            case SpawnObjects.explosiveBarrel:
            case SpawnObjects.wreckedCart:
            case SpawnObjects.toolsBarrels:
            case SpawnObjects.railBarrier:
                SpawnObstacle(itemToSpawn);
                break;
            case SpawnObjects.fallingRails:
                SpawnFallingRails();
            break;
            case SpawnObjects.rope:
                SpawnRopes();
                break;
            case SpawnObjects.life:
                SpawnLife();
                break;
        }
    }

    private void SpawnFallingRails()
    {
        var spwPoint = GetFreePoint();
        if (spwPoint == null)
            return;
        // Falling rails use no pooled object: the point's parent gets a Rigidbody2D, added only if
        // missing, with gravity off and rotation fixed.
        var parent = spwPoint.transform.parent;
        if (parent.rigidbody2D == null)
        {
            parent.gameObject.AddComponent<Rigidbody2D>();
        }
        parent.rigidbody2D.gravityScale=0;
        parent.rigidbody2D.fixedAngle = true;
    }

    private void SpawnRopes()
    {
        var spwPoint = GetFreePoint();
        if (spwPoint == null)
            return;
        Transform ropeSpawned = RopesManager.Instance.GetRopeToSpawn();

        if (ropeSpawned == null)
            return;

        // Only x and y move, so the pooled object keeps its own z depth. Obstacles and miners sit
        // one unit above their point, gems and big gems two.
        ropeSpawned.position = new Vector3(spwPoint.transform.position.x, spwPoint.transform.position.y,              
            ropeSpawned.position.z);
    }

    private void SpawnObstacle(SpawnObjects itemToSpawn)
    {
        var spwPoint = GetFreePoint();
        if (spwPoint == null)
            return;
        Transform obstacle = ObstacleManager.Instance.GetObstacle(itemToSpawn);

        if (obstacle == null)
            return;
        
        obstacle.position = new Vector3(spwPoint.transform.position.x, spwPoint.transform.position.y+1,
            obstacle.position.z);
    }

    private void SpawnLife()
    {
        //player at max life, dont spawn
        if (GameManager.Instance.Data.Life == Controller.MAX_LIFE)
            return;

        var spwPoint = GetFreePoint();
        if (spwPoint == null)
            return;
        MinerOnRail miner = LifeManager.Instance.GetMiner();
		if (miner == null)
			return;
        
        miner.transform.position = new Vector3(spwPoint.transform.position.x, spwPoint.transform.position.y+1,
            miner.transform.position.z);
    }

    /// <summary>
    /// get a random placeholder not used by other items;
    /// returns null if all placeholder are being used
    /// </summary>
    /// <returns></returns>
    private ItemPlaceHolder GetFreePoint()
    {
        // Picks uniformly among points without the Used flag, or returns null when every point is
        // used.
        if (!m_spawnPoints.Any(x => !x.Used))
            return null;
        var all = m_spawnPoints.Where(x => !x.Used).ToList<ItemPlaceHolder>();
        int index = UnityEngine.Random.Range(0, all.Count);
        return all[index];
    }

    private SpawnObjects SortSpawn()
    {
        //default spawning
        SpawnObjects spwOject = SpawnObjects.gems;

        // Higher special levels lower the sector an item needs. skillFactor is drawn from 0 up to,
        // but not including, the sum of levels minus the number of specials: levels 3, 3 and 2
        // give 8 - 3 = 5, so 0 to 4. An item with SectorAllowed 5 and skillFactor 2 needs sector
        // 3; the requirement never drops below 0.
        int skillFactor = UnityEngine.Random.Range(0, Controller.Specials.Sum(x => x.Value.CurrentLevel) - Controller.Specials.Count);

        //by default player is sector 0
        var itemsAllowed = Controller.POSSIBLE_ITEMS.Where(x =>
            ((x.SectorAllowed - skillFactor) < 0 ? 0 : x.SectorAllowed - skillFactor) <= GameManager.Instance.Data.Sector).ToList();
        //get gross probability
        int gross = 0;
        foreach (var item in itemsAllowed)
        {
            gross += item.Probability;
        }
        // Roll falls in [0, gross). With gems 60, rope 30 and life 10, gross is 100, and a roll of
        // 75 misses gems (0 to 59) and lands on rope (60 to 89).
        int roll = UnityEngine.Random.Range(0, gross);
        // Buckets start at zero and each covers Probability rolls, so every roll lands in one.
        int currentGross = 0;
        foreach (var item in itemsAllowed)
        {
            //if with this item we exceed ratio we got the winner!
            if (roll >= currentGross && roll < (currentGross + item.Probability))
            {
                return item.Item;
            }
            currentGross += item.Probability;
        }
        // Reached when no item is allowed, since the loop then has nothing to match, so gems are
        // spawned.
        return spwOject;
    }

    private void SpanwGems()
    {
        for (int i = 0; i < m_spawnPoints.Count; i++)
        {
            if (m_spawnPoints[i].Used)
                continue;
            // A point is marked used even when the gem pool is empty, and the loop still moves on
            // to the next point.
            m_spawnPoints[i].Used = true;
            Transform gemSpawned = GemManager.Instance.GetGemToSpawn();
            if (gemSpawned == null)
                continue;
            gemSpawned.position = new Vector3(m_spawnPoints[i].transform.position.x,
                m_spawnPoints[i].transform.position.y + 2, gemSpawned.position.z);
        }
    }

    private void SpawnBigGems()
    {
        var spwPoint = GetFreePoint();
        if (spwPoint == null)
            return;
        Transform bigGem = BigGemManager.Instance.GetBigGemToSpawn();

        if (bigGem == null)
            return;

        bigGem.transform.position = new Vector3(spwPoint.transform.position.x, spwPoint.transform.position.y + 2,
            bigGem.transform.position.z);
        // The big gem is moved first and activated after, so it appears at its new position.
        bigGem.gameObject.SetActive(true);
    }
}
