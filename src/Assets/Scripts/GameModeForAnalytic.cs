/// <summary>
/// Modes as analytics reports them: no NewUser, and in another order than GameMode.
/// </summary>
public enum GameModeForAnalytic
{
    Daily,
    Classic,
    Max,
    Zero,
    UniCorn,
    Frozen,
    Painter,
    Heart
}
