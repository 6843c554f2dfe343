/*
 * Runs on the server only and spawns one networked mob near this spawner at random intervals while
 * the live count is below maxMobsSpawned. Each mob's movement lowers the count when the mob is
 * disabled.
 */
using Mirror;
using UnityEngine;
using System.Collections;

public class MobSpawner : NetworkBehaviour
{
    public int maxMobsSpawned, curMobsSpawned;
    public float minSpawnTime, maxSpawnTime;
    public int mobID;

    public float roamRadius;
    public GameObject mobPrefab;

    MobInfo info;

    public override void OnStartServer()
    {
        info = MobHandler.GetMobInfo(mobID);
        curMobsSpawned = 0;
        StartCoroutine(SpawnMobLoop());
    }

    IEnumerator SpawnMobLoop()
    {
        if (curMobsSpawned < maxMobsSpawned)
        {
            SpawnMob();
            curMobsSpawned++;
        }
        yield return new WaitForSeconds(Random.Range(minSpawnTime, maxSpawnTime));
        if (!NetworkServer.active)
        {
            curMobsSpawned = 0;
            yield break;
        }
        StartCoroutine(SpawnMobLoop());
    }

    void SpawnMob()
    {
        // The offset is drawn separately on each axis within ±roamRadius, so it covers a square
        // and a corner spawn can sit about 1.41 × roamRadius away.
        GameObject mob = Instantiate(mobPrefab, transform.position + new Vector3(Random.Range(-roamRadius, roamRadius), Random.Range(-roamRadius, roamRadius)), Quaternion.identity);
        NetworkServer.Spawn(mob);
        mob.GetComponent<MobMovement>().Setup(this, info);
    }
}
