/*
 * Lazily builds and serves a static catalogue of generated items, keyed first by type and then by
 * ID. The first ItemCount or GetItem call runs InitializeItems. That method makes an empty table
 * for every ItemType except Coin and Empty, then fills Weapon and Material with IDs 0 to 99. Each
 * item gets a random sprite index and two lorem-ipsum strings. GetItem returns default for Coin,
 * Empty or an unknown ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class ItemHandler
{

    private static Dictionary<Item.ItemType, Dictionary<int, Item>> items = new Dictionary<Item.ItemType, Dictionary<int, Item>>();

    private static bool init = false;

    public static int ItemCount(Item.ItemType type)
    {
        if (!init)
        {
            InitializeItems();
        }
        // Coin and Empty have no table, so asking for their count throws KeyNotFoundException.
        return items[type].Count;
    }

    public static void InitializeItems()
    {
        // Add item types
        foreach (Item.ItemType type in Enum.GetValues(typeof(Item.ItemType)).Cast<Item.ItemType>().ToList()
            .Where(type => type != Item.ItemType.Coin && type != Item.ItemType.Empty))
        {
            items[type] = new Dictionary<int, Item>();
        }



        // Weapons
        int numWeapons = SpriteHandler.SpriteCount(Item.ItemType.Weapon);
        // IDs always run 0 to 99 whatever the sprite count; numWeapons only bounds the image
        // index, and Range(0, n) excludes n.
        for (int i = 0; i < 100; i++)
        {
            items[Item.ItemType.Weapon][i] = new Item(type: Item.ItemType.Weapon, itemID: i, spriteID: UnityEngine.Random.Range(0, numWeapons), stackable: false, LoremIpsum(2, 3, 1, 3, 1), LoremIpsum(1, 1, 1, 1, 1), maxStack: 0);
        }

        // Materials
        int numMaterials = SpriteHandler.SpriteCount(Item.ItemType.Material);
        for (int i = 0; i < 100; i++)
        {
            items[Item.ItemType.Material][i] = new Item(type: Item.ItemType.Material, itemID: i, spriteID: UnityEngine.Random.Range(0, numMaterials), stackable: true, LoremIpsum(2, 3, 1, 3, 1), LoremIpsum(1, 1, 1, 1, 1), maxStack: 64);
        }



        init = true;
    }

    public static Item GetItem(Item.ItemType type, int itemID)
    {
        if (!init)
        {
            InitializeItems();
        }
        if (type == Item.ItemType.Coin || type == Item.ItemType.Empty)
        {
            return default;
        }
        if (items[type].TryGetValue(itemID, out Item item))
        {
            return item;
        }
        return default;
    }


    private static string LoremIpsum(int minWords, int maxWords, int minSentences, int maxSentences, int numParagraphs)
    {

        string[] words = new string[]
        {
        "lorem", "ipsum", "dolor", "sit", "amet", "consectetuer",
        "adipiscing", "elit", "sed", "diam", "nonummy", "nibh", "euismod",
        "tincidunt", "ut", "laoreet", "dolore", "magna", "aliquam", "erat"
        };

        // Seeded from Unity's random generator, so the text follows Unity's random state.
        System.Random rand = new System.Random(UnityEngine.Random.Range(1000, 10000000));

        // Next(n) returns 0 to n-1, so the count falls in min to max. For the (2,3,1,3,1) call
        // that gives 2 or 3 words and 1 to 3 sentences; equal bounds such as 1 and 1 give 1.
        int numSentences = rand.Next(maxSentences - minSentences + 1) + minSentences;
        int numWords = rand.Next(maxWords - minWords + 1) + minWords;


        StringBuilder result = new StringBuilder();
        for (int p = 0; p < numParagraphs; p++)
        {
            for (int s = 0; s < numSentences; s++)
            {
                for (int w = 0; w < numWords; w++)
                {
                    if (w > 0)
                    {
                        result.Append(" ");
                    }
                    result.Append(words[rand.Next(words.Length)]);
                }
                // Each sentence ends with a period, newline and space, and each paragraph adds one
                // more newline.
                result.Append(".\n ");
            }
            result.Append("\n");
        }
        return result.ToString();

    }



}
