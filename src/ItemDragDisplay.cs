/*
 * Image that follows the cursor during a drag: SetSprite chooses what is shown and UpdatePosition
 * moves it to the given anchored position.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class ItemDragDisplay : MonoBehaviour
{
    [SerializeField]
    private Image sprite;
    private RectTransform thisTransform;
    void Start()
    {
        thisTransform = GetComponent<RectTransform>();
    }
    public void SetSprite(Sprite s)
    {
        sprite.sprite = s;
        // A null sprite is made fully transparent so the Image does not draw as a blank rectangle.
        if (s == null)
        {
            sprite.color = new Color(1, 1, 1, 0);
        }
        else
        {
            sprite.color = new Color(1, 1, 1, 1);
        }
    }
    internal void UpdatePosition(Vector2 cursorPosition)
    {
        thisTransform.anchoredPosition = cursorPosition;
    }
}
