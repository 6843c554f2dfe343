/*
 * Keeps the main camera over its target, which the local player sets through Setup; the camera's
 * own depth is kept.
 */
using UnityEngine;

public class CameraFollow2D : MonoBehaviour
{
    private Transform target;

    public void Setup(Transform target)
    {
        this.target = target;
    }

    private void LateUpdate()
    {
        if (target)
        {
            transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
        }
    }
}
