/*
 * Serves item sprites by item type and sprite ID from the lists set on the scene's instance.
 * Coin sprites are ordered gold, silver, copper, as GroundCoin numbers them.
 */
using UnityEngine;

public class SpriteHandler : MonoBehaviour
{
    [SerializeField]
    private Sprite[] weaponSprites;
    [SerializeField]
    private Sprite[] materialSprites;
    [SerializeField]
    private Sprite[] coinSprites;

    private static SpriteHandler instance;

    private void Awake()
    {
        instance = this;
    }

    public static int SpriteCount(Item.ItemType type)
    {
        return Sprites(type).Length;
    }

    public static Sprite GetSprite(Item item)
    {
        Sprite[] sprites = Sprites(item.type);
        return item.spriteID < sprites.Length ? sprites[item.spriteID] : null;
    }

    private static Sprite[] Sprites(Item.ItemType type)
    {
        switch (type)
        {
            case Item.ItemType.Weapon:
                return instance.weaponSprites;
            case Item.ItemType.Material:
                return instance.materialSprites;
            case Item.ItemType.Coin:
                return instance.coinSprites;
            default:
                return new Sprite[0];
        }
    }
}
