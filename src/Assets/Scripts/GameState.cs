/// <summary>
/// States of play, from playing through power-up use to game over.
/// </summary>
public enum GameState
{
    Playing,
    Paused,
    UsingPowerUp,
    WaitForEffect,
    GameOver
}
