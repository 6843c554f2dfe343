/*
 * Aims and fires the player's weapon across the network. The local player turns the mouse position
 * into an aim angle every frame, sends it at most once per syncInterval, and asks the server to
 * shoot through CmdShoot. The server checks dashing and cooldown again, clamps the muzzle point,
 * adds spread and spawns the projectile, then RpcShoot plays the animation and sound on clients.
 * On every client the synced angle is snapped to 11.25-degree steps and drives the weapon's
 * rotation, sprite flipping and draw order. The local client and the server each count down their
 * own cooldown in FixedUpdate.
 */
using UnityEngine;
using Mirror;

[RequireComponent(typeof(Shooting))]
public class PlayerShooting : NetworkBehaviour
{
    /// <summary>
    /// 360 / 11.25 gives 32 possible weapon directions.
    /// </summary>
    const float angleSnapping = 11.25f;

    [SyncVar, SerializeField]
    float weaponRotation;

    Transform weaponParent;
    SpriteRenderer weaponRenderer, playerRenderer;
    [SerializeField]
    GameObject shotPrefab;
    [SerializeField]
    AudioSource weaponAudio;
    float weaponCD, snappedAngle, lastRotSync;
    bool setup;
    [SerializeField]
    int layerBehind, layerInfront;
    Animator weaponAnimator;

    PlayerMovement movement;
    PlayerCombat combat;
    PlayerStats stats;
    PlayerUIHandler ui;
    Shooting shooting;

    /// <summary>
    /// Setting setup here stops Update's visual block from running before these renderers are
    /// cached.
    /// </summary>
    public override void OnStartClient()
    {
        weaponParent = transform.Find("WeaponParent");
        weaponRenderer = weaponParent.GetComponentInChildren<SpriteRenderer>();
        weaponAnimator = weaponParent.GetComponentInChildren<Animator>();
        playerRenderer = GetComponentInChildren<SpriteRenderer>();
        setup = true;
    }

    public override void OnStartLocalPlayer()
    {
        combat = GetComponent<PlayerCombat>();
        ui = GetComponent<PlayerUIHandler>();
    }

    public override void OnStartServer()
    {
        shooting = GetComponent<Shooting>();
        // The server needs WeaponParent to clamp the muzzle point, so it is looked up here unless
        // it was already found.
        if (weaponParent == null)
            weaponParent = transform.Find("WeaponParent");
    }

    void Awake()
    {
        movement = GetComponent<PlayerMovement>();
        stats = GetComponent<PlayerStats>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isLocalPlayer)//is mine
        {
            RotateWeapon();
            // This limits the rotation command to one per syncInterval instead of one per frame.
            if (Time.time - lastRotSync >= syncInterval)
            {
                CmdUpdateRotation(weaponRotation);
                lastRotSync = Time.time;
            }

            if (Input.GetMouseButton(0) && weaponCD <= 0f && !movement.dashing)
            {
                // The attack stays allowed over UI while a held attack continues, so dragging the
                // cursor onto UI mid-burst does not stop firing.
                if (combat.OverUI == false || ui.holdingDownAttack == true)
                {
                    Vector2 dir = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - (Vector2)transform.position;
                    CmdShoot(CalculateEndOfWeapon(), dir);
                    // This client-side cooldown only limits how often commands are sent, because
                    // the server checks its own weaponCD.
                    weaponCD = stats.AttackSpeed;
                    ui.holdingDownAttack = true;
                }
            }

            if(Input.GetMouseButtonUp(0))
            {
                ui.holdingDownAttack = false;
            }
        }

        if (isClient && setup)
        {
            float rot = weaponRotation;
            // Rounding up means 100 / 11.25 = 8.89, whose ceiling 9 gives 101.25.
            rot = roundToX(rot, angleSnapping);
            weaponParent.localRotation = Quaternion.Euler(0f, 0f, rot);
            snappedAngle = rot;

            if (movement.dashing)
            {
                playerRenderer.flipX = movement.dashRight;
                weaponRenderer.enabled = false;
            }
            else
            {
                weaponRenderer.enabled = true;
                // Angles between 90 and 270 aim left, so both the weapon and the player sprite are
                // mirrored.
                if (snappedAngle > 90f && snappedAngle < 270f)
                {
                    weaponRenderer.flipY = true;
                    playerRenderer.flipX = true;
                }
                else
                {
                    weaponRenderer.flipY = false;
                    playerRenderer.flipX = false;
                }

                // Angles between 180 and 360 aim below the player, so the weapon is drawn in front
                // of the body there and behind it otherwise.
                if (snappedAngle > 180f && snappedAngle < 360f)
                    weaponRenderer.sortingOrder = layerInfront;
                else
                    weaponRenderer.sortingOrder = layerBehind;
            }

        }
    }

    void FixedUpdate()
    {
        if (weaponCD > 0f)
        {
            weaponCD -= Time.fixedDeltaTime;
        }
        else
        {
            weaponCD = 0f;
        }
    }

    public Vector2 CalculateEndOfWeapon()
    {
        float rot = snappedAngle;
        // The muzzle is 1.5 units from WeaponParent along the snapped angle.
        Vector3 target = Quaternion.Euler(0f, 0f, rot) * new Vector2(1.5f, 0f);
        return (Vector2)target + (Vector2)weaponParent.position;
    }
    float roundToX(float current, float x)
    {
        return Mathf.Ceil(current / x) * x;
    }

    #region Commands
    [Command]
    void CmdUpdateRotation(float rot)
    {
        weaponRotation = rot;
    }

    [Command]
    void CmdShoot(Vector2 position, Vector2 directon)
    {
        if (movement.dashing)
            return;

        if (weaponCD > 0f)
            return;
        Vector2 weaponOrigin = weaponParent.position;
        // The position comes from the client, so it is pulled back to at most 1.5 units from the
        // server's own weapon origin.
        position = weaponOrigin + Vector2.ClampMagnitude(position - weaponOrigin, 1.5f);
        Vector2 dir = directon.normalized;
        // This adds up to ±5 degrees of random spread to each shot.
        float ang = UnityEngine.Random.Range(-5f, 5f);
        dir = Quaternion.Euler(0f, 0f, ang) * dir;
        shooting.ShootProjectile(position, dir, 10f, 0, 5, Projectile.HitFlags.Enemies, connectionToClient);
        weaponCD = stats.AttackSpeed;
        RpcShoot(weaponCD);
    }
    #endregion

    #region RPCs
    [ClientRpc]
    void RpcShoot(float cd)
    {
        weaponAnimator.SetTrigger("Shoot");
        weaponAudio.Play();
    }
    #endregion

    void RotateWeapon()
    {
        Vector2 myPos = Input.mousePosition;
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
        myPos.x = myPos.x - screenPoint.x;
        myPos.y = myPos.y - screenPoint.y;
        // Negating both axes and adding 180 keeps the angle in (0, 360]: a cursor straight below
        // gives atan2(+,0) = 90, plus 180 = 270, and straight right gives 360.
        float angle = Mathf.Atan2(-myPos.y, -myPos.x) * Mathf.Rad2Deg;
        angle += 180f;

        weaponRotation = angle;
    }
}
