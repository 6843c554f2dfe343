/*
 * Drives a three-level camera rig for the local player only: a tagged rotator, its first child as
 * a height and distance lock, and that child's first child as the camera. Update turns the rotator
 * from middle-mouse drag and the Horizontal axis and applies zoom, while LateUpdate eases the
 * rotator onto the player's position.
 */
using UnityEngine;
using Mirror;

public class CameraFollow : NetworkBehaviour
{
    Transform cameraRotator;
    Transform cameraLock;
    Transform camera;
    public AnimationCurve zoomCurve; 
    public float zoomLevel;
    float smoothedZoom;
    public float startAngle;
    public float endAngle;
    float vel;
    float dragVel;
    public float dragSensitivityX;
    Vector3 lastMouse;
    Vector3 velocity;

    public override void OnStartLocalPlayer()
    {
        cameraRotator = GameObject.FindGameObjectWithTag("CameraRotator").transform;
        cameraLock = cameraRotator.GetChild(0);
        camera = cameraLock.GetChild(0);
    }

    public void Update()
    {
        if (isLocalPlayer)
        {
            // turn camera
            if (Input.GetMouseButton(2))
            {
                Vector2 dragSpeed = lastMouse - Input.mousePosition;
                // Dragging right by 10 pixels gives dragSpeed.x = -10 and a target yaw speed of 10
                // / dragSensitivityX degrees per frame, approached in steps of at most 0.5 per
                // frame.
                dragVel = Mathf.MoveTowards(dragVel, -(dragSpeed.x / dragSensitivityX),0.5f);
            }
            else
            {
                dragVel = Mathf.MoveTowards(dragVel, 0, 0.5f);
            }
            cameraRotator.transform.Rotate(new Vector3(0f,dragVel,0f));
            lastMouse = Input.mousePosition;

            // One scroll notch of 1 moves zoom by 0.1, kept within 0..1; a smoothedZoom of 0.5
            // puts the lock at height 5.21.
            zoomLevel += Input.mouseScrollDelta.y / 10;
            zoomLevel = Mathf.Clamp01(zoomLevel);
            smoothedZoom = Mathf.SmoothDamp(smoothedZoom, zoomLevel, ref vel, 0.3f);
            cameraLock.transform.localPosition = new Vector3(0f,
                Mathf.Lerp(8.7f,1.72f,smoothedZoom), 
                Mathf.Lerp(-6.47f, -7f, zoomCurve.Evaluate(smoothedZoom)));
            camera.transform.localRotation = Quaternion.Euler(Mathf.Lerp(startAngle, endAngle, smoothedZoom), 0f,0f);
            cameraRotator.transform.Rotate(new Vector3(0f, Input.GetAxisRaw("Horizontal"), 0f));
        }
    }


    private void LateUpdate()
    {
        if (isLocalPlayer)
        {
            cameraRotator.transform.position = Vector3.SmoothDamp(cameraRotator.transform.position,transform.position, ref velocity, 0.05f);
        }
    }
}
