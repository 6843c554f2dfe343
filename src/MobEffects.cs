/*
 * Client-side visual feedback for a mob, triggered by the server through three ClientRpc calls.
 * OnStartClient caches the sprite renderer, the renderer of the child named shadow, and the normal
 * scale. The hit scale is one eighth of a unit larger on each axis. A flash shows the outline
 * material and hit scale for 0.2 seconds and restarts if hit again. Death fades the sprite and
 * shadow to transparent. The damage indicator spawns the indicator prefab near the mob and writes
 * the damage into its texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Mirror;


public class MobEffects : NetworkBehaviour
{
    SpriteRenderer renderer;
    SpriteRenderer shadowRenderer;

    [SerializeField]
    Material outlineMaterial;

    [SerializeField]
    Material defaultMaterial;

    [SerializeField]
    GameObject indicator;


    Coroutine flashRoutine;
    Coroutine dieRoutine; 

    Vector3 hitScale;
    Vector3 normalScale;

    public override void OnStartClient()
    {
        renderer = GetComponent<SpriteRenderer>();
        normalScale = transform.localScale;
        hitScale = normalScale + Vector3.one / 8;
        shadowRenderer = transform.Find("shadow").GetComponent<SpriteRenderer>();
    }
    

    [ClientRpc]
    public void RpcFlash()
    {
        flashRoutine.StopCoroutineIfRunning(this);
        flashRoutine = StartCoroutine(OutlineFlash());
           
    }
    [ClientRpc]
    public void RpcDie()
    {
        dieRoutine.StopCoroutineIfRunning(this);
        dieRoutine = StartCoroutine(DieRoutine());
    }

    IEnumerator DieRoutine()
    {
        float t = 0;
        Color transparent = Color.white;
        transparent.a = 0;

        for (int i = 0; i < 60; i++)
        {
            // t is 1/60 after the first step and about 1 on the 60th, so the last step is fully
            // transparent.
            t += 1.0f / 60.0f;
            Color c = Color.Lerp(Color.white, transparent, t);
            renderer.color = c;
            shadowRenderer.color = c;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator OutlineFlash()
    {
        renderer.sharedMaterial = outlineMaterial;
        transform.localScale = hitScale;

        yield return new WaitForSeconds(.2f);

        transform.localScale = normalScale;
        renderer.sharedMaterial = defaultMaterial;
        
    }

    [ClientRpc]
    public void RpcDamageIndicator(int damage)
    {
        // The spawn offset is 0.4 to 0.9 right and 0.2 to 0.7 up from the mob; the same ranges set
        // the initial velocity below.
        GameObject indicatorObj = Instantiate(indicator, transform.position + new Vector3(UnityEngine.Random.Range(.4f, .9f), UnityEngine.Random.Range(.2f, .7f)), Quaternion.identity);
        var text = indicatorObj.transform.Find("TextIndicator").GetComponent<TextMeshPro>();

        var texts = indicatorObj.GetComponentsInChildren<TextMeshPro>();

        indicatorObj.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(.4f, .9f), UnityEngine.Random.Range(.2f, .7f));
        foreach (var item in texts)
        {
            item.SetText($"-{damage}HP");
        }
        // For 25 damage every text reads -25HP; only the child named TextIndicator is then turned
        // red.
        text.color = Color.red;
    }

    

   
}
