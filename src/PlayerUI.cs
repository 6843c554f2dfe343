/*
 * Draws the local player's HUD on a canvas: health, mana and experience bars, stats, coins,
 * inventory and equipment slots, item tooltip windows, chat and a software cursor. Nothing is
 * drawn until PlayerUIHandler calls Setup with the player object, which caches the player's
 * components and sets the active flag that Update checks. After that, Update polls PlayerStats
 * every frame, while inventory, coins and equipment are pushed in through the Redraw methods.
 * Pointer enter and exit tell PlayerCombat whether the mouse is over the UI, and dropping a
 * dragged item becomes a swap request sent through PlayerInventory.
 */
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using MongoDB.Bson;
using UnityEngine.UI;
using UnityEngine.U2D;

public class PlayerUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    GameObject container;
    GameObject player;

    [Header("Cursor")]
    [SerializeField] GameObject cursor;
    [SerializeField] Sprite reticleSprite;
    [SerializeField] Sprite overUISprite;
    [SerializeField] Sprite dragSprite;
    Canvas canvas;
    bool active = false;
    PlayerStats playerStats;
    PlayerName playerName;
    PlayerCombat playerCmb;
    PlayerInventory playerInv;
    PlayerUIHandler uiHandler;

    public DraggingItem currentDraggingItem;

    /// <summary>
    /// Keyed by slot number and refilled by RedrawInventory; RedrawSlot looks slots up here, so it
    /// works only for indexes created by the latest RedrawInventory.
    /// </summary>
    Dictionary<int, InventorySlot> spawnedInventorySlots = new Dictionary<int, InventorySlot>();

    [Header("PlayerPortrait")]
    [SerializeField] Image mpBar;
    [SerializeField] Image hpBar;
    [SerializeField] Image xpBar;
    [SerializeField] TextMeshProUGUI mpBarText;
    [SerializeField] TextMeshProUGUI hpBarText;
    [SerializeField] TextMeshProUGUI xpBarText;

    [SerializeField] Image playerPortrait;
    [SerializeField] Image classIcon;
    [SerializeField] TextMeshProUGUI levelText;
    [SerializeField] TextMeshProUGUI playerNameText;

    [Header("Inventory")]
    [SerializeField] RectTransform inventoryWindow;
    [SerializeField] TextMeshProUGUI goldCoinsText;
    [SerializeField] TextMeshProUGUI silverCoinsText;
    [SerializeField] TextMeshProUGUI copperCoinsText;
    [SerializeField] GameObject inventorySlot;
    [SerializeField] GridLayoutGroup inventorySlots;
    [SerializeField] ItemWindow inventoryItemWindow;
    [Header("Chat")]
    [SerializeField] Chat chat;
    [SerializeField] GameObject chatMessagesParent;
    [SerializeField] GameObject chatMessagePrefab;
    [SerializeField] TMP_InputField chatInput;
    [SerializeField] CanvasGroup chatWindowGroup;

    [Header("PlayerWindow")]
    [SerializeField] TextMeshProUGUI atkText;
    [SerializeField] TextMeshProUGUI strText;
    [SerializeField] TextMeshProUGUI dexText;
    [SerializeField] TextMeshProUGUI defText;
    [SerializeField] TextMeshProUGUI agiText;
    [SerializeField] TextMeshProUGUI conText;
    [SerializeField] TextMeshProUGUI wisText;
    [SerializeField] TextMeshProUGUI intText;
    [SerializeField] TextMeshProUGUI hpText;
    [SerializeField] TextMeshProUGUI mpText;
    [SerializeField] TextMeshProUGUI xpText;
    [SerializeField] Image hpFill;
    [SerializeField] Image mpFill;
    [SerializeField] Image xpFill;
    [SerializeField] InventorySlot headSlot;
    [SerializeField] InventorySlot neckSlot;
    [SerializeField] InventorySlot bodySlot;
    [SerializeField] InventorySlot weaponSlot;
    [SerializeField] InventorySlot offhandSlot;
    [SerializeField] InventorySlot legSlot;
    [SerializeField] InventorySlot feetSlot;
    

    [SerializeField] ItemWindow playerItemWindow;

    [Header("Misc")]
    [SerializeField] ItemDragDisplay draggingItemDisplay;
    public bool overSlot = false;
    /// <summary>
    /// Starts at -1; AttemptDragAndDrop passes it as the drop target together with overType when
    /// overSlot is set.
    /// </summary>
    public int slotOverIndex = -1;
    public DraggingItem.WindowType overType;

    public bool doingDrag = false;
    Dictionary<DraggingItem.WindowType, ItemWindow> itemWindows;
    private bool lastChatFocus;
    private Vector2 lastMouse;
    public Vector2 cursorPosition;
    PixelPerfectCamera ppCam;
    /// <summary>
    /// Index of the first of the four chat messages shown; RedrawChat clamps it.
    /// </summary>
    public int chatBaseLine = 0;

    void Start()
    {
        canvas = GetComponent<Canvas>();
        chat.OnMessageReceived += OnMessageReceived;
        ppCam = canvas.worldCamera.GetComponent<PixelPerfectCamera>();
        container = transform.GetChild(0).gameObject;
        // The HUD container stays hidden until Setup is called.
        container.SetActive(false);
    }

    public void Setup(GameObject player)
    {
        Cursor.visible = false;
        this.player = player;
        container.SetActive(true);
        playerStats = player.GetComponent<PlayerStats>();
        playerName = player.GetComponent<PlayerName>();
        playerCmb = player.GetComponent<PlayerCombat>();
        playerInv = player.GetComponent<PlayerInventory>();
        uiHandler = player.GetComponent<PlayerUIHandler>();
        active = true;
    }
    void Update()
    {
        // Setup has not run yet, so the player components are still unset.
        if (!active)
        {
            return;
        }
        // Casting to float keeps the ratio fractional; 30 of 120 mana fills the bar to 0.25.
        float mpPercent = (float)playerStats.currentMp / playerStats.maxMp;
        float hpPercent = (float)playerStats.currentHp / playerStats.maxHp;
        float xpPercent = (float)playerStats.currentXp / playerStats.LevelXP;
        mpBar.fillAmount = mpPercent;
        hpBar.fillAmount = hpPercent;
        xpBar.fillAmount = xpPercent;

        levelText.SetText(playerStats.currentLevel.ToString());
        playerNameText.SetText(playerName.playerName);

        mpBarText.SetText(playerStats.currentMp.ToString());
        hpBarText.SetText(playerStats.currentHp.ToString());
        xpBarText.SetText(playerStats.currentXp.ToString());

        atkText.SetText("ATK: "+playerStats.attack.ToString());
        defText.SetText("DEF: " + playerStats.defense.ToString());
        strText.SetText("STR: " + playerStats.strength.ToString());
        dexText.SetText("DEX: " +playerStats.dexterity.ToString());
        agiText.SetText("AGI: " + playerStats.agility.ToString());
        conText.SetText("CON: " + playerStats.constitution.ToString());
        wisText.SetText("WIS: " + playerStats.wisdom.ToString());
        intText.SetText("INT: " + playerStats.intelligence.ToString());
        hpText.SetText($"{playerStats.currentHp}/{playerStats.maxHp}");
        mpText.SetText($"{playerStats.currentMp}/{playerStats.maxMp}");
        xpText.SetText($"{playerStats.currentXp}/{playerStats.LevelXP}");

        hpFill.fillAmount = hpPercent;
        mpFill.fillAmount = mpPercent;
        xpFill.fillAmount = xpPercent;

        if (Input.GetKeyDown(KeyCode.I) && !lastChatFocus)
        {
            if (inventoryWindow.gameObject.activeSelf)
            {
                HideInventory();
            }
            else
            {
                ShowInventory();
            }
        }
        // Return sends only if the input field was focused last frame.
        if (Input.GetKeyDown(KeyCode.Return) && lastChatFocus)
        {
            SendChatMessage();
        }

        // A window flagged showWindow is shown every frame; once unflagged it is hidden only after
        // 0.5 seconds past the timeAtHide stamped by HideItemDisplay.
        foreach (ItemWindow itemWindow in new[] { inventoryItemWindow, playerItemWindow })
        {
            if (itemWindow.showWindow)
            {
                itemWindow.ShowWindow();
            }
            else
            {
                if (Time.time - itemWindow.timeAtHide > 0.5f)
                {
                    itemWindow.HideWindow();
                }
            }
        }

        // The dragged sprite follows cursorPosition as computed in the previous frame, because the
        // cursor position is updated further down.
        if (currentDraggingItem.sprite != null)
        {
            draggingItemDisplay.SetSprite(currentDraggingItem.sprite);
            draggingItemDisplay.UpdatePosition(cursorPosition);
        }
        else
        {
            draggingItemDisplay.SetSprite(null);
        }

        // Without a PixelPerfectCamera on the canvas camera, the cursor, chat alpha and
        // lastChatFocus are not updated this frame.
        if (!ppCam) {
            return;
        }

        Camera cam = canvas.worldCamera;
        // Maps the mouse to the pixel-perfect reference resolution and rounds to whole pixels;
        // viewport (0.5, 0.25) with a 320 by 180 reference gives (160, 45).
        cursorPosition = cam.ScreenToViewportPoint(Input.mousePosition);
        cursorPosition *= new Vector2(ppCam.refResolutionX, ppCam.refResolutionY);
        float newX = Mathf.Round(cursorPosition.x);
        float newY = Mathf.Round(cursorPosition.y);
        cursorPosition = new Vector2(newX, newY);
        cursor.GetComponent<RectTransform>().anchoredPosition = cursorPosition;


        // The chat window is fully opaque while typing and at 0.7 alpha otherwise.
        if (chatInput.isFocused)
        {
            chatWindowGroup.alpha = 1f;
        }
        else
        {
            chatWindowGroup.alpha = 0.7f;
        }
        lastChatFocus = chatInput.isFocused;
    }
    void LateUpdate()
    {
        
    }
    /// <summary>
    /// Entering the UI tells PlayerCombat the pointer is over the UI and swaps to the UI cursor;
    /// leaving restores the reticle.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        playerCmb.OverUI = true;
        ChangeCursor(overUISprite);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        playerCmb.OverUI = false;
        ChangeCursor(reticleSprite);
    }
    private void OnGUI()
    {
        // Immediate-mode button at (0, 100), 100 by 100 pixels, that hides the system cursor
        // again.
        if (GUI.Button(new Rect(0, 100, 100, 100), "Hide Cursor"))
        {
            Cursor.visible = false;
        }
    }

    public void ChangeCursor(Sprite newCursorSprite)
    {
        cursor.GetComponentInChildren<Image>().sprite = newCursorSprite;
        cursor.transform.GetChild(0).localPosition = newCursorSprite.bounds.center * 16;
    }
    public void ShowDragIcon()
    {
        ChangeCursor(dragSprite);
    }

    public void HideDragIcon()
    {
        ChangeCursor(overUISprite);
    }

    public void HideInventory()
    {
        inventoryItemWindow.showWindow = false;
        inventoryWindow.gameObject.SetActive(false);
    }
    public void ShowInventory()
    {
        inventoryWindow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Splits one coin count into base-100 denominations: 12345 gives copper 45, then (12345 - 45)
    /// / 100 = 123 gives silver 23, then (123 - 23) / 100 = 1 gold.
    /// </summary>
    internal void RedrawCoins(int coins)
    {
        int copperCoins = coins % 100;
        coins = (coins - copperCoins) / 100;
        int silverCoins = coins % 100;
        coins = (coins - silverCoins) / 100;
        int goldCoins = coins;
        copperCoinsText.SetText(copperCoins.ToString());
        silverCoinsText.SetText(silverCoins.ToString());
        goldCoinsText.SetText(goldCoins.ToString());
    }

    /// <summary>
    /// Rebuilds every slot from scratch. newInv is read by position, not by its keys, so it must
    /// hold at least slots entries or the indexing throws; Destroy is deferred by Unity, so the old
    /// slot objects remain until the frame ends.
    /// </summary>
    internal void RedrawInventory(int slots, List<KeyValuePair<int, Item>> newInv)
    {
        foreach (Transform child in inventorySlots.transform)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < slots; i++)
        {
            InventorySlot slot = Instantiate(inventorySlot, inventorySlots.transform).GetComponent<InventorySlot>();
            slot.slotNumber = i;
            slot.UpdateDisplay(newInv[i].Value);
            spawnedInventorySlots[i] = slot;
        }
    }

    /// <summary>
    /// Only the Inventory and Player types have a window; other window types are ignored.
    /// </summary>
    public void DisplayItem(Item item, DraggingItem.WindowType type)
    {
        switch (type)
        {
            case DraggingItem.WindowType.Inventory:
                inventoryItemWindow.ShowItem(item);
                inventoryItemWindow.showWindow = true;
                break;
            case DraggingItem.WindowType.Player:
                playerItemWindow.ShowItem(item);
                playerItemWindow.showWindow = true;
                break;
        }
    }

    /// <summary>
    /// Hides at once and stamps timeAtHide; the 0.5 second delay in Update applies only while
    /// showWindow stays false.
    /// </summary>
    public void HideItemDisplay(DraggingItem.WindowType type)
    {
        switch (type)
        {
            case DraggingItem.WindowType.Inventory:
                inventoryItemWindow.HideWindow();
                inventoryItemWindow.showWindow = false;
                inventoryItemWindow.timeAtHide = Time.time;
                break;
            case DraggingItem.WindowType.Player:
                playerItemWindow.HideWindow();
                playerItemWindow.showWindow = false;
                playerItemWindow.timeAtHide = Time.time;
                break;
        }
    }

    internal void RedrawSlot(int index, Item newItem)
    {
        spawnedInventorySlots[index].UpdateDisplay(newItem);
    }

    /// <summary>
    /// Equipment index order: 0 head, 1 neck, 2 offhand, 3 body, 4 weapon, 5 feet, 6 legs; any
    /// other index is ignored.
    /// </summary>
    internal void RedrawEquipped(int index, Item newItem)
    {
        switch (index)
        {
            case 0:
                headSlot.UpdateDisplay(newItem);
                break;
            case 1:
                neckSlot.UpdateDisplay(newItem);
                break;
            case 2:
                offhandSlot.UpdateDisplay(newItem);
                break;
            case 3:
                bodySlot.UpdateDisplay(newItem);
                break;
            case 4:
                weaponSlot.UpdateDisplay(newItem);
                break;
            case 5:
                feetSlot.UpdateDisplay(newItem);
                break;
            case 6:
                legSlot.UpdateDisplay(newItem);
                break;
        }
    }

    /// <summary>
    /// A drop counts only when the pointer is over a slot during a drag; the swap is requested
    /// through CmdSwapInventorySlot with the source slot and window and the target slot and window,
    /// and true tells the caller the drop was sent.
    /// </summary>
    internal bool AttemptDragAndDrop()
    {
        if (overSlot && doingDrag) {
            playerInv.CmdSwapInventorySlot(currentDraggingItem.slot, slotOverIndex, currentDraggingItem.draggedFrom, overType);
            return true;
        }
        else
        {
            return false;
        }
    }

    private void OnMessageReceived(Chat.ChatMessage m)
    {
        RedrawChat();
    }
    public void ScrollChatUp()
    {
        // Moves the four-message window to higher message indexes; RedrawChat clamps the result.
        chatBaseLine += 1;
        RedrawChat();
    }
    public void ScrollChatDown()
    {
        chatBaseLine -= 1;
        RedrawChat();
    }
    private void RedrawChat()
    {
        // With 10 messages the baseline is clamped to 0..6, so at most indexes 6 to 9 are shown.
        // With fewer than four messages the upper bound is negative, and the bounds check below
        // skips any index outside the list.
        chatBaseLine = Mathf.Clamp(chatBaseLine, 0, chat.messages.Count-4);
        foreach (Transform child in chatMessagesParent.transform)
        {
            Destroy(child.gameObject);
        }
        for (int i = chatBaseLine; i < chatBaseLine+4; i++)
        {
            if (chat.messages.Count > i && i>=0)
            {
                Chat.ChatMessage m = chat.messages[i];
                GameObject messageObj = Instantiate(chatMessagePrefab,chatMessagesParent.transform);
                messageObj.GetComponent<ChatMessageHandler>().SetMessage(m);
            }
        }
    }
    public void SendChatMessage()
    {
        chat.SendMessage(chatInput.text);
        chatInput.text = "";
    }
    public void BeginEditText()
    {
        // Flags PlayerUIHandler.editingText while text is edited; EndEditText clears it.
        uiHandler.editingText = true;
    }
    public void EndEditText()
    {
        uiHandler.editingText = false;
    }
}
