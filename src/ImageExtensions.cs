/*
 * Coroutine that fades an Image from one color to another over a duration, one step per frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class ImageExtensions
{
    public static IEnumerator LerpToColorFromColor(this Image image, Color startColor, Color endColor, float duration)
    {
        float timer = 0f;

        while (timer < duration)
        {
            image.color = Color.Lerp(startColor, endColor, timer / duration);
            timer += Time.deltaTime;
            yield return null;
        }

        // Setting endColor after the loop makes the last color exact, since timer/duration stays
        // below 1 inside it; a zero duration sets it at once.
        image.color = endColor;
    }
}
