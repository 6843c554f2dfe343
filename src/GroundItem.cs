/*
 * Networked item lying on the ground that players can hover and pick up. The server sets the
 * synced item, whose hook updates the sprite and amount label on clients. OnStartClient caches the
 * child sprite, applies the initial item and lets Update run the bobbing animation. SpawnAnim
 * places the object on the server and replays a scatter arc on clients through an RPC, and
 * Interact only removes the object once the inventory has accepted the item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using MongoDB.Driver.Core.Events;
using TMPro;
using UnityEngine;

public class GroundItem : NetworkBehaviour, IInteractable
{
    private bool setup;
    private Transform sprite;
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Material outlineMaterial;
    [SerializeField]
    private Material defaultMaterial;
    [SerializeField]
    private TextMeshPro text;
    public int amount;
    [SyncVar(hook = nameof(OnItemChanged))]
    public Item item;
    private float startTime;

    public void Hover(PlayerInteraction player)
    {
        // Hovering swaps in the outline material and shows the amount label; UnHover restores
        // both.
        spriteRenderer.sharedMaterial = outlineMaterial;
        text.enabled = true;
    }
    public void UnHover(PlayerInteraction player)
    {
        spriteRenderer.sharedMaterial = defaultMaterial;
        text.enabled = false;
    }
    public void Interact(PlayerInteraction player)
    {
        // If the inventory refuses the item the object stays on the ground.
        if (player.GetComponent<PlayerInventory>().AddItem(item))
        {
            player.GetComponent<PlayerEffects>().TargetRpcInvPickupSound();
            Destroy(gameObject);
        }
    }
    public override void OnStartClient()
    {
        setup = true;
        sprite = transform.GetChild(0);
        spriteRenderer = sprite.GetComponent<SpriteRenderer>();
        OnItemChanged(item); //Set the initial sprite
        startTime = Time.time;
    }
    void Update() //Animation for items on the ground
    {
        if (setup)
        {
            // The sine term (-1 to 1) plus 1, divided by 8, bobs the sprite between 0 and 0.25
            // units above the item, with a period of 2π/2.5, about 2.5 seconds.
            sprite.localPosition = new Vector2(0, (Mathf.Sin((Time.time - startTime) * 2.5f) + 1) / 8f);
        }
    }
    void OnItemChanged(Item newItem)
    {
        StartCoroutine(ChangeSpriteDelay(newItem.spriteID));
        // The label is shown only for stacks above one; an amount of 0 or 1 leaves it empty.
        if (newItem.amount > 1)
        {
            text.text = newItem.amount.ToString();
        }
        else
        {
            text.text = "";
        }
    }
    IEnumerator ChangeSpriteDelay(int newSpriteID)
    {
        while (!setup) //Wait until the setup function is finished and variables are initialised
        {
            yield return null;
        }
        spriteRenderer.sprite = SpriteHandler.GetSprite(item);
    }
    public void SpawnAnim(Vector2 position)
    {
        // Random direction with a length of 2 to 3.5 units.
        Vector2 dir = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(2, 3.5f);
        // The server moves straight to the end point; clients animate towards it.
        transform.position = position + dir;
        RpcSpawnAnim(position, dir);
    }
    [ClientRpc]
    public void RpcSpawnAnim(Vector2 pos, Vector2 distance)
    {
        StartCoroutine(SpawnAnimationRoutine(pos, distance));
    }
    IEnumerator SpawnAnimationRoutine(Vector2 pos, Vector2 dir) //Animation so items dont just fucking spawn all at once
    {
        float animTime = 1;
        // Each item flies for 0.9 to 1.1 seconds so simultaneous drops do not move in lockstep.
        animTime += UnityEngine.Random.Range(-0.1f, 0.1f);
        transform.position = pos;
        float t = 0;
        while (t < animTime)
        {
            t += Time.deltaTime;
            // Moves by dir per second, so after about one second the item ends near pos + dir, the
            // point the server set.
            pos = pos + dir * Time.deltaTime;
            transform.position = pos;
            // Lifts the sprite in an arc that peaks at 1 unit at t = 0.5 and returns to 0 at t =
            // 1.
            sprite.localPosition = Vector2.up * Mathf.Sin(t * Mathf.PI);
            yield return null;
        }
    }
}
