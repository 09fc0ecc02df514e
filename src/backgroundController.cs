using UnityEngine;

/// <summary>
/// The sky's gradient: colorUp at the top and colorDown at the bottom, applied every frame to the
/// material that draws the sky.
/// </summary>
public class backgroundController : MonoBehaviour
{
    public Color colorUp;
    public Color colorDown;

    void Update()
    {
        Material sky = GetComponent<Renderer>().material;
        sky.SetColor("_ColorTop", colorUp);
        sky.SetColor("_ColorBottom", colorDown);
    }
}
