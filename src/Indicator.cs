/*
 * Fades every child TextMeshPro over 60 frames, setting alpha to 1 - i/60 on frame i so the last
 * frame shows 1/60. Each frame it also lowers every text's sorting order by one. After the last
 * frame it destroys the whole object.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Indicator : MonoBehaviour
{
    TextMeshPro[] texts;
    void Start()
    {
        texts = GetComponentsInChildren<TextMeshPro>();
        StartCoroutine(FadeOut());

    }

    private IEnumerator FadeOut()
    {
        for (int i = 0; i < 60; i++)
        {

            for (int j = 0; j < texts.Length; j++)
            {
                Color c = texts[j].color;
                c.a = 1.0f - i / 60.0f;
                texts[j].color = c;
                texts[j].sortingOrder -= 1;
            }
            yield return null;
        }
        Destroy(gameObject);
    }
}
