/*
 * Holds synced mob health and level. The server fills currentHp from maxHp, and each client scales
 * its first child horizontally to show the remaining fraction.
 */
using Mirror;
using UnityEngine;

public class MobStats : NetworkBehaviour
{
    [SyncVar]
    public int maxHp;
    [SyncVar(hook = nameof(UpdateHpBar))]
    public int currentHp;
    [SyncVar]
    public int level = 1;

    private Transform hpBarParent;

    // Mirror's weaver makes this setter for the SyncVar; the stand-in sees the change and calls the hook.
    public int NetworkcurrentHp { get => currentHp; set => currentHp = value; }

    public bool IsDead { get { return currentHp <= 0; } }

    public override void OnStartServer()
    {
        currentHp = maxHp;
    }
    public override void OnStartClient()
    {
        hpBarParent = transform.GetChild(0);
    }

    void UpdateHpBar(int newHp)
    {
        if (hpBarParent != null)
        {
            float newPercent = (float)newHp / maxHp;
            // Rounds up to sixteenths: 7 of 20 hp gives 0.35 / 0.0625 = 5.6, ceil 6, scale 0.375.
            newPercent = Mathf.Ceil(newPercent / 0.0625f) * 0.0625f;
            hpBarParent.localScale = new Vector3(newPercent, 1, 1);
        }

    }
}
