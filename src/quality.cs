using UnityEngine;

/// <summary>
/// One shade of tile: its material and how many touches a tile of that shade still takes.
/// </summary>
[System.Serializable]
public class quality
{
    public Material material;
    public int touches;
}
