/// <summary>
/// Holder kinds; Normal, value 0, is what an unset field holds.
/// </summary>
public enum HolderType
{
    Normal,
    Empty
}
