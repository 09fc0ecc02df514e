/// <summary>
/// One level's floor: x by z tiles, each needing touches rolls to break.
/// </summary>
[System.Serializable]
public class LevelInfo
{
    public int x;
    public int z;
    public int touches;
}
