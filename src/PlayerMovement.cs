using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PlayerMovement : NetworkBehaviour
{
    [SyncVar]
    public float moveSpeed;

    [SyncVar]
    public bool dashing;
    public bool dashRight;

    Rigidbody2D rigid;
    NetworkAnimator anim;
    SpriteRenderer renderer;
    PlayerUIHandler uiHandler; // so we can check if chat window is focussed

    Vector2 movementDirection;

    float leeway;
    const float leewayTime = 0.2f;
    bool useLeeway;
 
    public float dashDistanceModifier = 1f;
    public float dashFramesModifier = 5f;

    float timer;
    bool timerOn;

    public override void OnStartLocalPlayer()
    {
        FindObjectOfType<CameraFollow2D>().Setup(transform);
        anim = GetComponent<NetworkAnimator>();
        rigid = GetComponent<Rigidbody2D>();
        renderer = GetComponent<SpriteRenderer>();
        uiHandler = GetComponent<PlayerUIHandler>();
    }

    private void Update()
    {
        if (isLocalPlayer)
        {
            HandleInput();

            if (Input.GetKeyDown(KeyCode.Space))
            {
                // timer

                if (timerOn)
                {               
                    timerOn = false;
                }
                else
                {
                    timer = 0;
                    timerOn = true;
                }
            }

            if (timerOn)
            {
                timer += Time.deltaTime;
            }
        }
    }

    private void FixedUpdate()
    {
        if (isLocalPlayer)
        {
            Move();
        }
    }

    void HandleInput()
    {
        if (useLeeway)
        {
            leeway += Time.deltaTime;
            leeway = Mathf.Clamp(leeway, 0, leewayTime);
        }

        // opened chat window, cant move
        if (uiHandler.editingText)
        {
            movementDirection = Vector2.zero;
        }
        else
        {
            movementDirection = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized * moveSpeed;
        }

        if (movementDirection != Vector2.zero)
        {
            anim.animator.SetBool("Moving", true);
        }
        else
        {
            anim.animator.SetBool("Moving", false);
        }

        // if dash
        if (Input.GetMouseButtonDown(1))
        {
            // immediately dash if the player is moving
            if (movementDirection != Vector2.zero)
            {
                Dash(new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized);
            }
            else
            {
                // add a leeway var, so 
                // if the player clicks to dash before moving themselves,
                // just let them dash without having to click again
                leeway = 0;
                useLeeway = true;
            }
        }

        if (useLeeway)
        {
            if (movementDirection != Vector2.zero)
            {
                Dash(new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized);
                useLeeway = false;
                leeway = 0;
            }
        }

        // timeout
        if (Mathf.Approximately(leeway, leewayTime))
        {
            leeway = 0;
            useLeeway = false;
        }
    }

    private void OnGUI()
    {
        // display time taken for now
        if (isLocalPlayer)
        {
            GUI.Label(new Rect(0, 300, 200, 30), $"Time: {timer}");
        }
    }

    private void Dash(Vector2 direction)
    {
        // redundant
        if (dashing)
        {
            return;
        }

        // set animation to dash
        anim.SetTrigger("Dash");

        Extensions.StopCoroutineIfRunning(dashRoutine, this);


        // this is to do the dash logic
        StartCoroutine(DashRoutine(direction));

        // temp, for animator
        dashing = true;
    }

    Coroutine dashRoutine;
    IEnumerator DashRoutine(Vector2 direction)
    {
        // going diagonal will be a bit weird with flipping between left right but wtv
        // set the flip of the sprite
        bool toFlip = true;

        // vertical dash
        if (direction.x == 0)
        {
            toFlip = renderer.flipX;
        }
        // right dash
        else if (direction.x > 0)
        {
            toFlip = false;
        }

        dashRight = toFlip;
        CmdDash(toFlip);

        Vector2 dash = direction * moveSpeed;
        int dashFrames = 35;

        for (int i = 0; i < dashFrames; i++)
        {
            // Normalize to 0..1 for the full duration of the coroutine.
            float normalizedTime = (float)i / dashFrames;

            float dashT = normalizedTime * Mathf.PI;

            yield return new WaitForFixedUpdate();
            float sine = Mathf.Sin(dashT)  * 0.5f + 0.5f;

            rigid.velocity = dash * sine;
        }

        rigid.velocity = Vector2.zero;
        // wait 1 fixed to stop dash animator
        yield return new WaitForFixedUpdate();
        dashing = false;
        CmdEndDash();
    }

    [Command]
    void CmdDash(bool right)
    {
        dashing = true;
        RpcDashDir(right);
    }

    [ClientRpc]
    void RpcDashDir(bool dashDir)
    {
        if (isLocalPlayer)
        {
            return;
        }

        dashRight = dashDir;
    }

    [Command]
    void CmdEndDash()
    {
        dashing = false;
    }

    void Move()
    {
        if (!dashing)
        {
            rigid.velocity = movementDirection;
        }
    }
}
