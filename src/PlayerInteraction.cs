/*
 * Lets the local player pick and use a nearby interactable with the pointer. Each frame, Update
 * sends the pointer's world position to the server at a limited rate. CheckInteraction then picks
 * the interactable collider nearest the pointer, keeping toInteract and its Hover and UnHover
 * calls in step. Pressing E sends the current target to CmdInteract, which the server checks again
 * before calling Interact.
 */
using Mirror;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerInteraction : NetworkBehaviour
{
    Vector2 mousePosition;
    float lastMouseTime;

    [Command]
    void CmdUpdateMouse(Vector2 pos)
    {
        mousePosition = pos;
    }

    GameObject toInteract;

    private void Update()
    {
        if (isLocalPlayer)
        {
            // Sends at most once per syncInterval seconds; with a 0.1 second interval at 60 frames
            // per second, that is about every sixth frame.
            if (Time.time - lastMouseTime >= syncInterval)
            {
                CmdUpdateMouse(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                lastMouseTime = Time.time;
            }

            CheckInteraction();

            if (toInteract && Input.GetKeyDown(KeyCode.E))
            {
                CmdInteract(toInteract);
            }
        }
    }

    void CheckInteraction()
    {
        // show hover ui when mouse is over them
        Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // early out if distance is too far
        if (Vector2.Distance(mouse, transform.position) > 3)
        {
            // Clears the old target's hover before dropping it, so a pointer that leaves the
            // 3-unit reach leaves no highlight behind.
            if (toInteract != null)
            {
                toInteract.GetComponent<IInteractable>().UnHover(this);
            }
            toInteract = null;
            // show nothing
            return;
        }

        // A 1.5-unit box centred on the pointer catches colliders up to 0.75 units away along each
        // axis.
        Collider2D[] toCheck = Physics2D.OverlapBoxAll(mouse, new Vector2(1.5f, 1.5f), 0);

        List<GameObject> interactables = new List<GameObject>();
        foreach (var item in toCheck)
        {
            if (item.gameObject.TryGetComponent(out IInteractable interactable))
            {
                interactables.Add(item.gameObject);
            }
        }

        GameObject closest = ClosestToPosition(mouse, interactables);

        if (closest)
        {
            if (toInteract != null)
            {
                // UnHover fires only when the target changes, but the Hover call below runs on
                // every frame that the pointer stays on one object.
                if (closest != toInteract)
                {
                    toInteract.GetComponent<IInteractable>().UnHover(this);
                }
            }
            toInteract = closest;
            toInteract.GetComponent<IInteractable>().Hover(this);
            // only show UI here
        }
        else
        {
            if (toInteract != null)
            {
                toInteract.GetComponent<IInteractable>().UnHover(this);
            }
            toInteract = null;
        }
    }

    GameObject ClosestToPosition(Vector2 position, List<GameObject> toCheck) 
    {
        float dist = float.MaxValue;
        GameObject closest = null;

        foreach (var item in toCheck)
        {
            float t = Vector2.Distance(position, item.transform.position);

            // Strict less-than keeps the first of equally near objects; an empty list returns
            // null.
            if (t < dist)
            {
                dist = t;
                closest = item;
            }
        }

        return closest;
    }

    [Command]
    void CmdInteract(GameObject toInteract)
    {
        // only what CheckInteraction can offer: an interactable whose collider lies within the
        // 3-unit pointer reach plus half the 1.5-unit hover box around the player
        if (toInteract && toInteract.TryGetComponent(out IInteractable interactable)
            && Physics2D.OverlapBoxAll(transform.position, new Vector2(7.5f, 7.5f), 0).Any(c => c.gameObject == toInteract))
        {
            interactable.Interact(this);
        }
    }
}
