/*
 * Sets point filtering on every listed font's texture at start, so glyphs render unsmoothed.
 */
using UnityEngine;

public class FontFix : MonoBehaviour
{
    public Font[] fonts;

    private void Start()
    {
        for (int i = 0; i < fonts.Length; i++)
        {
            fonts[i].material.mainTexture.filterMode = FilterMode.Point;
        }
    }
}
