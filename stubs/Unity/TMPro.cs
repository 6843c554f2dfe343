// Stand-in for TextMesh Pro (TMPro): world and UI text that keeps its string, colour and size,
// and the input field whose focus the start sets. Nothing is drawn.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>Eight pixels a line.</summary>
        public float preferredHeight => text.Split('\n').Length * 8;
    }

    public sealed class TextMeshPro : TMP_Text
    {
        public int sortingOrder;
    }

    public sealed class TextMeshProUGUI : TMP_Text { }

    public sealed class TMP_InputField : Behaviour
    {
        public string text = "";
        public UnityEvent<string> onSelect = new UnityEvent<string>(), onDeselect = new UnityEvent<string>();

        public bool isFocused { get; private set; }

        public void ActivateInputField()
        {
            isFocused = true;
            onSelect.Invoke(text);
        }

        public void DeactivateInputField()
        {
            isFocused = false;
            onDeselect.Invoke(text);
        }
    }
}
