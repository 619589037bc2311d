public enum GameState
{
    Normal,
    Playing,
    Paused,
    UsingPowerUp,
    WaitForEffect,
    GameOver
}
