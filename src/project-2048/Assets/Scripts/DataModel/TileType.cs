/// <summary>
/// Kinds of tile; Number, value 0, is the default.
/// </summary>
public enum TileType
{
    Number,
    Max,
    Frozen,
    Painter,
    UniCorn,
    Heart
}
