using UnityEngine;

/// <summary>
/// The five tile shades of the current level; gameController fills them when a level starts.
/// </summary>
public class tileQualities : MonoBehaviour
{
    public quality[] Qualities = new quality[5];
}
