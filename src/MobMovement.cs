/*
 * Drives a spawned mob's wandering. Setup must run first: it caches the spawner and components,
 * generates drops, then starts a loop that picks a point near the mob, walks there with the Moving
 * flag set, pauses and repeats. The spawner's roam radius bounds the chosen points, and disabling
 * the mob lowers that spawner's live count so it can spawn a replacement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.UIElements;

public class MobMovement : MonoBehaviour
{
    public float minMoveDist = 1.5f,
        maxMoveDist = 5f;

    private MobSpawner spawnedFrom;
    private NetworkAnimator animator;
    private MobCombat mobCombat;
    private Coroutine movementRoutine,
        knockbackRoutine;
    private Rigidbody2D rigid;

    /// <summary>
    /// Order matters: mobCombat must be cached and set up before MovementLoop starts, because every
    /// movement step reads its flinch state.
    /// </summary>
    public void Setup(MobSpawner spawnedFrom, MobInfo info)
    {
        this.spawnedFrom = spawnedFrom;
        animator = GetComponent<NetworkAnimator>();
        mobCombat = GetComponent<MobCombat>();
        mobCombat.Setup();
        rigid = GetComponent<Rigidbody2D>();
        GetComponent<MobDrops>().GenerateDrops(info);
        movementRoutine = StartCoroutine(MovementLoop());
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            GetComponent<Rigidbody2D>().AddForce(Random.insideUnitCircle.normalized, ForceMode2D.Impulse);
        }
    }

    public void StopMovement()
    {
        if (movementRoutine != null)
        {
            print("Stopping movement");
            StopCoroutine(movementRoutine);
        }
    }

    public void Knockback(Vector2 hitPosition, float mag)
    {
        knockbackRoutine.StopCoroutineIfRunning(this);
        knockbackRoutine = StartCoroutine(KnockbackRoutine(hitPosition, mag));
    }

    IEnumerator KnockbackRoutine(Vector2 hitPos, float mag)
    {
        float curMag = mag;
        Vector2 direction = hitPos - (Vector2)transform.position;

        for (int i = 0; i < 30; i++)
        {
            float iNorm = (i + 1) / 30f;
            float positionPower = 1 / iNorm;

            rigid.MovePosition(rigid.position + (direction * positionPower));
            curMag = Mathf.Lerp(curMag, 0, i / 30f);
            yield return new WaitForFixedUpdate();
        }
    }

    public void OnDisable()
    {
        // Frees a slot in the spawner's count so its spawn loop can create another mob.
        if (spawnedFrom != null) spawnedFrom.curMobsSpawned--;
    }

    /// <summary>
    /// Tries up to ten random points at one fixed distance, between minMoveDist and maxMoveDist,
    /// from the mob's current position, and accepts the first one within roamRadius of the spawner;
    /// if all ten miss, the last candidate is returned anyway.
    /// </summary>
    private Vector2 FindNewPoint()
    {
        bool pointFound = false;
        float randRange = Random.Range(minMoveDist, maxMoveDist);
        Vector2 position = spawnedFrom.transform.position;
        int curAttem = 0;
        int maxAttem = 10;
        while (!pointFound && curAttem < maxAttem)
        {
            curAttem++;
            position = randRange * Random.insideUnitCircle + new Vector2(transform.position.x, transform.position.y);
            if (Vector2.Distance(position, spawnedFrom.transform.position) < spawnedFrom.roamRadius)
            {
                pointFound = true;
            }
        }

        return position;
    }

    private IEnumerator MovementLoop()
    {
        Vector2 newLocation = FindNewPoint();
        Vector2 oldPosition = new Vector2(transform.position.x, transform.position.y);
        // Walks at 0.05 units per frame, or 0.025 while flinching, until the mob is within 0.1
        // units of the target.
        while (Vector2.Distance(newLocation, oldPosition) > 0.1f)
        {
            transform.position = Vector2.MoveTowards(transform.position, new Vector2(newLocation.x, newLocation.y), mobCombat.IsFlinching ? .025f : .05f);
            oldPosition = transform.position;
            animator.animator.SetBool("Moving", true);
            yield return new WaitForEndOfFrame();
        }

        animator.animator.SetBool("Moving", false);
        yield return new WaitForSeconds(Random.Range(.5f, 2));
        // Chains a fresh loop instead of looping in place, and stores its handle so StopMovement
        // can stop it.
        movementRoutine = StartCoroutine(MovementLoop());
    }
}
