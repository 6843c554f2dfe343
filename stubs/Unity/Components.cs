// Stand-in for the Unity engine's built-in components and assets (camera, 2D physics, renderers,
// sound, animation, canvas, immediate GUI, cursor) and its script attributes. Nothing is drawn or
// played: what needs a renderer or a sound card keeps its state or does nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 640, pixelHeight = 360;

        /// <summary>
        /// Disabled cameras are found too, since Live filters only on active objects; Unity's
        /// Camera.main returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        float UnitsPerPixel => 2 * orthographicSize / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position +
            new Vector3((p.x - pixelWidth / 2f) * UnitsPerPixel, (p.y - pixelHeight / 2f) * UnitsPerPixel, p.z);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return new Vector3(d.x / UnitsPerPixel + pixelWidth / 2f, d.y / UnitsPerPixel + pixelHeight / 2f, d.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
    }

    public enum ForceMode2D { Impulse }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        Vector2? moveTo;

        public Vector2 position => transform.position;
        public void MovePosition(Vector2 target) => moveTo = target;
        /// <summary>
        /// The mode and mass are ignored and the force goes straight into velocity; in Unity an
        /// impulse changes velocity by force divided by the body's mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force;

        internal void Step()
        {
            Vector2 p = moveTo ?? position + velocity * Time.fixedDeltaTime;
            moveTo = null;
            transform.position = new Vector3(p.x, p.y, transform.position.z);
            velocity *= Mathf.Clamp01(1 - drag * Time.fixedDeltaTime);
        }
    }

    public class Collider2D : Behaviour { }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The angle is ignored and each collider box is axis-aligned, centred on its transform and
        /// unscaled, whereas Unity rotates the query box and applies collider offset and scale.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle) => Engine.Live<BoxCollider2D>()
            .Where(c => c.enabled && Math.Abs(c.transform.position.x - point.x) * 2 < c.size.x + size.x
                && Math.Abs(c.transform.position.y - point.y) * 2 < c.size.y + size.y)
            .ToArray<Collider2D>();
    }

    public sealed class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
        public Bounds bounds => new Bounds();
    }

    public enum FilterMode { Bilinear, Point }

    public class Texture : Object
    {
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture();
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public sealed class Material : Object
    {
        public Texture mainTexture;
    }

    public sealed class Font : Object
    {
        public Material material;
    }

    public sealed class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Material sharedMaterial;
        public bool flipX, flipY;
        public int sortingOrder;
    }

    public sealed class AudioSource : Behaviour
    {
        public void Play() { }
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() { }
    }

    public sealed class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { }
    }

    public sealed class AnimationCurve
    {
        float startValue, endValue;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { startValue = valueStart, endValue = valueEnd };

        /// <summary>
        /// The start and end times are ignored and time is read as a clamped 0 to 1 fraction, so
        /// Linear(0, a, 2, b).Evaluate(1) gives b here but the midpoint in Unity.
        /// </summary>
        public float Evaluate(float time) => Mathf.Lerp(startValue, endValue, time);
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public static class GUI
    {
        internal static string click;

        /// <summary>Called by the start: the button with this text reports a click in this frame's OnGUI.</summary>
        public static void Click(string text) => click = text;

        public static void Label(Rect position, string text) { }

        public static bool Button(Rect position, string text)
        {
            if (click != text) return false;
            click = null;
            return true;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null) { }
    }
}
