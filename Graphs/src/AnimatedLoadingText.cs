/*
 * Cycles a TextMeshPro label through the localized "Loading" text followed by zero to three dots.
 * After a 0.1 s delay it updates every 0.3 s for as long as the object stays active.
 */
using System.Collections;
using UnityEngine;

public class AnimatedLoadingText : MonoBehaviour
{
    private TMPro.TextMeshPro tm;

    void Start()
    {
        tm = gameObject.GetComponent<TMPro.TextMeshPro>();
        StartCoroutine(AnimateText());
    }

    private IEnumerator AnimateText()
    {
        string text = string.Empty;
        int dotCount = 0;
        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            text = LanguageManager.Instance.GetTextForId("Loading");
            for (int i = 0; i < dotCount; i++)
            {
                text += ".";
            }

            // dotCount runs 0, 1, 2, 3 and then wraps to 0, so four frames repeat with no dots,
            // one dot, two dots and three dots.
            dotCount++;
            if (dotCount > 3)
            {
                dotCount = 0;
            }

            tm.text = text;
            yield return new WaitForSeconds(0.3f);
        }
    }
}
