/// <summary>
/// The four directions a move can take: left, right, up, down.
/// </summary>
public enum MoveDirection
{
    Left,
    Right,
    Up,
    Down
}
