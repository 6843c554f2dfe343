// Stand-in for Unity's UI packages: UnityEngine.UI (Image, InputField, Button, GridLayoutGroup),
// UnityEngine.EventSystems (pointer handlers, whose events the start sends), UnityEngine.Events,
// UnityEngine.U2D's PixelPerfectCamera and the UnityEngine.UIElements namespace. Nothing lays out or draws.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => new List<UnityAction>(listeners).ForEach(l => l());
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => new List<UnityAction<T0>>(listeners).ForEach(l => l(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// This class has no fields here, unlike Unity's PointerEventData, which holds the pointer's
    /// position, button and press state.
    /// </summary>
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public sealed class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public sealed class InputField : Behaviour
    {
        public string text = "";
    }

    public sealed class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public sealed class GridLayoutGroup : Behaviour { }
}

namespace UnityEngine.U2D
{
    public sealed class PixelPerfectCamera : Behaviour
    {
        public int refResolutionX = 320, refResolutionY = 180;
    }
}

namespace UnityEngine.UIElements
{
    internal static class UIElementsNamespace { }
}
