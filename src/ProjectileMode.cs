/// <summary>
/// Where a projectile flies: at the player, or straight along one of the four directions.
/// </summary>
public enum ProjectileMode
{
    ToPlayer,
    Left,
    Right,
    Top,
    Bottom
}
