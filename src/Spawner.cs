/*
 * Spawns pooled rocks at this object's position when something enters its trigger, choosing type
 * and size by the game's current sector; sector 0 spawns nothing. After a spawn, further triggers
 * are ignored for five seconds.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    private bool _alreadySpawn;

    public void OnTriggerEnter2D()
    {
        if (_alreadySpawn)
            return;
        _alreadySpawn = true;
        // ResetState is invoked by name and re-arms the spawner after 5 s.
        Invoke("ResetState", 5f);

        int sector = GameManager.Instance.Data.Sector;

        switch (sector)
        {
            case 0:
                break;
            case 1:
                SpawnRock(RockTypeEnum.High, RockSize.small);
                break;
            case 2:
                SpawnRock(RockTypeEnum.High, RockSize.small);
                break;
            case 3:
                SpawnRock(RockTypeEnum.Low, RockSize.medium);
                break;
            default:
                // The int overload of Random.Range excludes the maximum, so the size is 0, 1 or 2,
                // and a large rock likewise gets type 0, 1 or 2.
                RockSize size = (RockSize) Random.Range(0, 3);
                switch (size)
                {
                    case RockSize.small:
                        SpawnRock(RockTypeEnum.High, size);
                        break;
                    case RockSize.medium:
                        SpawnRock(RockTypeEnum.Low, size);
                        break;
                    case RockSize.large:
                        SpawnRock((RockTypeEnum) Random.Range(0, 3), size);
                        break;
                }
                break;
        }
    }

    private void ResetState()
    {
        _alreadySpawn = false;
    }

    private void SpawnRock(RockTypeEnum type, RockSize size)
    {
        var rock = RockManager.Instance.GetRock(type, size);
        rock.gameObject.SetActive(true);
        // Only x and y come from the spawner; the rock keeps its own z.
        rock.transform.position = new Vector3(transform.position.x, transform.position.y, rock.transform.position.z);
    }
}
