/*
 * Fades a trap tile in from transparent to targetOpacity, triggers its final effect, and holds for
 * finalStayDuration. It then fades out in a quarter of the fade-in time and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class trapTile : MonoBehaviour
{
    public float fadeInDuration = 2f;
    public float targetOpacity = 1f;
    public GameObject finalEffect;
    public float finalStayDuration;

    void Start()
    {
        if (Core.MySkin() == SkinsNames.Timelapse) {
            fadeInDuration *= 1.25f;
        }
        
        Color color = GetComponent<MeshRenderer>().material.color;
        color.a = 0f; // start with zero opacity
        GetComponent<MeshRenderer>().material.color = color;

        StartCoroutine(FadeTo(targetOpacity, fadeInDuration));
    }

    /// <summary>
    /// FadeTo chains itself: a call that ends at targetOpacity spawns the effect and starts the
    /// fade to 0, and that second call takes the destroy branch. Example: fadeInDuration 2 fades
    /// out in 0.5 s, or in 0.625 s under Timelapse.
    /// </summary>
    IEnumerator FadeTo(float opacity, float duration)
    {
        Color color = GetComponent<MeshRenderer>().material.color;
        float startOpacity = color.a;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / duration);
            color.a = Mathf.Lerp(startOpacity, opacity, t);
            GetComponent<MeshRenderer>().material.color = color;
            yield return null;
        }

        if (opacity == targetOpacity) {
             if (finalEffect != null) {
                Instantiate(finalEffect, transform.position, finalEffect.transform.rotation);
             }

            yield return new WaitForSeconds(finalStayDuration);
            StartCoroutine(FadeTo(0f,fadeInDuration/4));
        } else {
            Destroy(gameObject);
        }
    }
}
