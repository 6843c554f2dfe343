/*
 * Plays hit, level-up, pickup and floating-text feedback for a player object, triggered from the
 * server through Mirror RPCs: ClientRpc methods run on every client, TargetRpc methods only on the
 * owning client. OnStartClient caches the renderer, scales and particle system that the flash and
 * level-up effects use, so it must run before them.
 */
using Mirror;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerEffects : NetworkBehaviour
{
    private SpriteRenderer playerRenderer;
    [SerializeField] private Material outlineMaterial;
    [SerializeField] private Material defaultMaterial;
    [SerializeField] private GameObject indicator;
    [SerializeField] AudioSource levelUpSound;
    [SerializeField] AudioSource pickupSound;

    Coroutine flashRoutine;
    ParticleSystem levelUpParticles;
    Vector3 hitScale;
    Vector3 normalScale;

    public override void OnStartClient()
    {
        playerRenderer = GetComponent<SpriteRenderer>();
        normalScale = transform.localScale;
        // Hit scale is the normal scale grown by 0.125 on each axis, so (1,1,1) becomes
        // (1.125,1.125,1.125).
        hitScale = normalScale + new Vector3(0.125f, 0.125f, 0.125f);
        levelUpParticles = GetComponentInChildren<ParticleSystem>();
    }

    [ClientRpc]
    public void RpcFlash()
    {
        // The previous flash routine goes through StopCoroutineIfRunning before a new one starts,
        // so repeated hits restart the 0.2 second flash.
        flashRoutine.StopCoroutineIfRunning(this);
        flashRoutine = StartCoroutine(OutlineFlash());
    }

    [TargetRpc]
    public void TargetRpcInvPickupSound()
    {
        pickupSound.Play();
    }

    private IEnumerator OutlineFlash()
    {
        playerRenderer.sharedMaterial = outlineMaterial;
        transform.localScale = hitScale;
        yield return new WaitForSeconds(0.2f);
        transform.localScale = normalScale;
        playerRenderer.sharedMaterial = defaultMaterial;
    }

    [ClientRpc]
    public void RpcLevelUp()
    {
        levelUpParticles.Play();
        levelUpSound.Play();
    }

    [TargetRpc]
    public void TargetRpcXpIndicator(int xpGained, Vector2 position)
    {
        // Spawns up and to the left of the given position by 0.4 to 0.9 and 0.2 to 0.7 units and
        // drifts up-left; damage indicators mirror this to the right of the player.
        GameObject ind = Instantiate(indicator, position+new Vector2(-Random.Range(0.4f, 0.9f), Random.Range(0.2f, 0.7f)), Quaternion.identity);
        TextMeshPro txtMeshPro = ind.transform.Find("TextIndicator").GetComponent<TextMeshPro>();
        TextMeshPro[] texts = ind.GetComponentsInChildren<TextMeshPro>();
        ind.GetComponent<Rigidbody2D>().velocity = new Vector2(-Random.Range(0.2f, 0.7f), Random.Range(0.2f, 0.7f));
        foreach (TextMeshPro text in texts)
        {
            text.SetText($"+{xpGained}XP");
        }
        // Every TextMeshPro child gets the text, but only the one named TextIndicator is
        // recolored.
        txtMeshPro.color = Color.yellow;
    }
    [ClientRpc]
    public void RpcDamageIndicator(int damage)
    {
        GameObject ind = Instantiate(indicator, transform.position + new Vector3(Random.Range(0.4f, 0.9f), Random.Range(0.2f, 0.7f)), Quaternion.identity);
        TextMeshPro txtMeshPro = ind.transform.Find("TextIndicator").GetComponent<TextMeshPro>();
        TextMeshPro[] texts = ind.GetComponentsInChildren<TextMeshPro>();
        ind.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(0.2f, 0.7f), Random.Range(0.2f, 0.7f));
        foreach (TextMeshPro text in texts)
        {
            text.SetText($"-{damage}HP");
        }
        txtMeshPro.color = Color.red;
    }
}
