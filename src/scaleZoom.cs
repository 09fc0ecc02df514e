using UnityEngine;
using System.Collections;

/// <summary>
/// A short pulse of its text: it grows to maxScale and back to 1 over duration.
/// </summary>
public class scaleZoom : MonoBehaviour
{
    public float maxScale = 1.3f;
    public float duration = 0.2f;
    Coroutine shot;

    public void StartShot()
    {
        if (!gameObject.activeInHierarchy)
            return;
        if (shot != null)
            StopCoroutine(shot);
        shot = StartCoroutine(Pulse());
    }

    IEnumerator Pulse()
    {
        float t = 0f;
        while (t < duration)
        {
            t += Time.unscaledDeltaTime;
            // Up during the first half, down during the second.
            float s = Mathf.Lerp(1, maxScale, 1 - Mathf.Abs(2 * t / duration - 1));
            transform.localScale = new Vector3(s, s, s);
            yield return null;
        }
        transform.localScale = new Vector3(1, 1, 1);
        shot = null;
    }
}
