/// <summary>
/// A rectangle of cells left out of the floor, from xFrom to xTo and zFrom to zTo inclusive.
/// </summary>
[System.Serializable]
public class HoleInfo
{
    public int width;
    public int height;
    public int xFrom;
    public int xTo;
    public int zFrom;
    public int zTo;
}
