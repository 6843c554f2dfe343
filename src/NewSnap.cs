/*
 * Offsets this child so its world position lands on the pixel grid while its parent moves freely.
 */
using UnityEngine;

public class NewSnap : MonoBehaviour
{

    [SerializeField]
    private int pixelsPerUnit = 16;

    //This is the object that you want to snap to integers
    private Transform parent;

    // Start is called before the first frame update
    void Start()
    {
        parent = transform.parent;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Vector3 v3Pos = Vector3.zero;
        // At 16 pixels per unit, a parent x of 1.03 rounds to 1.0, so the offset is -0.03. This
        // assumes an unscaled, unrotated parent.
        v3Pos.x = Mathf.Round(parent.position.x * pixelsPerUnit)/pixelsPerUnit - parent.position.x;
        v3Pos.y = Mathf.Round(parent.position.y * pixelsPerUnit)/pixelsPerUnit - parent.position.y;
        transform.localPosition = v3Pos;
    }
}
