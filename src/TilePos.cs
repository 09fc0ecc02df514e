/// <summary>
/// A cell of the floor that still has a tile; teleportTile marks a teleport.
/// </summary>
[System.Serializable]
public class TilePos
{
    public float x;
    public float z;
    public bool teleportTile;
}
