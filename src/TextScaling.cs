/*
 * Fits a window's height to its texts: the padding plus each text's preferred height.
 */
using TMPro;
using UnityEngine;

public class TextScaling : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI[] texts;
    [SerializeField]
    private float padding;

    public void ResizeWindow()
    {
        float height = padding;
        foreach (TextMeshProUGUI text in texts)
        {
            height += text.preferredHeight;
        }
        RectTransform window = GetComponent<RectTransform>();
        window.sizeDelta = new Vector2(window.sizeDelta.x, height);
    }
}
