/// <summary>
/// Game modes; a map's gameMode picks one, and analytics logs its name.
/// </summary>
public enum GameMode
{
    Classic,
    Zero,
    Max,
    Frozen,
    Painter,
    UniCorn,
    Heart,
    Daily,
    NewUser
}
