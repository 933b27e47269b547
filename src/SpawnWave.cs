using UnityEngine;
using System.Collections.Generic;

using HutongGames.PlayMaker;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

//================================================================
//Shuyan Custom Actions
//================================================================
[ActionCategory("Shuyan Custom Actions")]
public class SpawnWave : FsmStateAction
{
    [TooltipAttribute("Wave Number to spawn")]
    public FsmInt WaveNumber;

    [TooltipAttribute("Spawner to use, if left empty a random spawner will be used")]
    public FsmGameObject Spawner;

    [TooltipAttribute("Use Spawner")]
    public FsmBool UseSpawner = false;

    private int lastSpawnedIndex = -1;
    private float lastEnemySpawn = float.MinValue;

    public SpawnWave()
    {
    }

    public override void OnEnter()
    {
        // Spawns the wave through the wave manager with the flag set to true, and finishes at
        // once.
        Singleton<EntityManager>.Instance.WaveManager.SpawnWave(WaveNumber.Value, true);
        Finish();
    }

    /// <summary>
    /// Picks the spawn pose. The assigned Spawner wins, otherwise a random spawner from the entity
    /// manager is used. With none, it uses the world origin with no rotation and logs a warning.
    /// Random.Range with ints excludes the upper bound, so the index stays in 0..Length-1.
    /// </summary>
    private void GetSpawnerPositionAndRotation(out Vector3 position, out Quaternion rotation)
    {
        if (Spawner.Value != null)
        {
            position = Spawner.Value.transform.position;
            rotation = Spawner.Value.transform.rotation;
            return;
        }

        var spawners = Singleton<EntityManager>.Instance.Spawners;

        if (spawners != null && spawners.Length > 0)
        {
            var spawner = spawners[Random.Range(0, spawners.Length)];
            position = spawner.transform.position;
            rotation = spawner.transform.rotation;
        }
        else
        {
            position = Vector3.zero;
            rotation = Quaternion.identity;
            Debug.LogWarning("Tried to spawn enemies with spawner, but no spawner was found on entity manager");
        }
    }

    /// <summary>
    /// Acts at most once per second. Because lastEnemySpawn starts at float.MinValue, the first
    /// call always passes, and each pass advances lastSpawnedIndex by one.
    /// </summary>
    public override void OnUpdate()
    {
        // This doesn't need to run every frame, so skip if it's not time yet
        if (lastEnemySpawn + 1.0f <= Time.time)
        {
            // Set our variables so this code can rest for another moment
            lastEnemySpawn = Time.time;
            lastSpawnedIndex += 1;

            // Go ahead and see if we can spawn an enemy already
            List<EnemyBase> enemies = null;
            if (lastSpawnedIndex < enemies.Count)
            {
                // Lets spawn the enemy, place it at our spawner and then activate it!
                var enemy = enemies[lastSpawnedIndex];

                Vector3 spawnPosition;
                Quaternion spawnRotation;

                GetSpawnerPositionAndRotation(out spawnPosition, out spawnRotation);

                enemy.transform.position = spawnPosition;
                enemy.transform.rotation = spawnRotation;
                enemy.gameObject.SetActive(true);
            }

            // Finish and move on to the next wave or end the encounter
            if (lastSpawnedIndex >= enemies.Count)
            {
                Finish();
            }
        }
    }
}
