/// <summary>
/// The cube skins; each value is the skin's id, as stored in PLAYER_SKIN.
/// </summary>
public enum SkinsNames
{
    Super = 0,
    Flash = 1,
    Timelapse = 2,
    Points = 3,
    Shield = 4
}
