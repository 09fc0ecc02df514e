using UnityEngine;
using System.Collections;

/// <summary>
/// Fades a panel's CanvasGroup in or out over fadeDuration on unscaled time, so it also runs while
/// the game is paused. FadeOut ends with the panel inactive; a newer fade stops an older one.
/// </summary>
public class effectsUI : MonoBehaviour
{
    public float fadeDuration = 0.25f;
    int fadeVersion;

    public IEnumerator FadeIn()
    {
        return Fade(0, 1, false);
    }

    public IEnumerator FadeOut()
    {
        return Fade(1, 0, true);
    }

    IEnumerator Fade(float from, float to, bool hideAtEnd)
    {
        int version = ++fadeVersion;
        CanvasGroup group = GetComponent<CanvasGroup>();
        float t = 0f;
        group.alpha = from;
        while (t < fadeDuration)
        {
            yield return null;
            if (version != fadeVersion)
                yield break;
            t += Time.unscaledDeltaTime;
            group.alpha = Mathf.Lerp(from, to, t / fadeDuration);
        }
        group.alpha = to;
        if (hideAtEnd)
            gameObject.SetActive(false);
    }
}
