/*
 * Renders the camera image through a low-resolution, point-filtered buffer w pixels wide, so the
 * scene looks pixelated when stretched back to the screen.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/PixelBoy")]
public class PixelBoy : MonoBehaviour
{
    public int w = 720;
    private int h;
    public Camera cam;

    protected void Start()
    {
        cam = GetComponent<Camera>();
    }

    private void Update()
    {
        float ratio = (float)cam.pixelHeight / cam.pixelWidth;
        // Keeps the camera's aspect: a 1920×1080 view with w 720 gives a ratio of 0.5625 and h of
        // 405.
        h = Mathf.RoundToInt(w * ratio);
    }

    // Called by camera to apply image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {

        source.filterMode = FilterMode.Point;
        RenderTexture buffer = RenderTexture.GetTemporary(w, h, -1);
        buffer.filterMode = FilterMode.Point;

        Graphics.Blit(source, buffer);
        Graphics.Blit(buffer, destination);
        RenderTexture.ReleaseTemporary(buffer);
    }
}
