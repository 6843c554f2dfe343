/*
 * Item tooltip window that is shown and hidden by changing its CanvasGroup alpha rather than
 * deactivating it. It is filled from an Item's name, description and sprite before its TextScaling
 * resizes it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemWindow : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI itemWindowName;
    [SerializeField]
    private TextMeshProUGUI itemWindowDesc;
    [SerializeField]
    private Image itemWindowSprite;
    private TextScaling scaling;
    private CanvasGroup group;
    public bool showWindow;
    public float timeAtHide;
    void Awake()
    {
        scaling = GetComponent<TextScaling>();
        group = GetComponent<CanvasGroup>();
        // The tooltip never takes pointer events, so it cannot steal hover from the slots under
        // it.
        group.blocksRaycasts = false;
    }
    public void ShowWindow()
    {
        // Covers calls that arrive before Awake has cached the group.
        if (!group) Awake();
        group.alpha = 1;
    }
    public void HideWindow()
    {
        if (!group) Awake();
        group.alpha = 0;
    }
    public void ShowItem(Item i)
    {
        itemWindowName.text = i.name;
        itemWindowDesc.text = i.description;
        itemWindowSprite.sprite = SpriteHandler.GetSprite(i);
        scaling.ResizeWindow();
    }
}
