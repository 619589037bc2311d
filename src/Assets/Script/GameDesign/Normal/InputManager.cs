/*
 * Each frame, reads arrow keys while the current board is Playing and sends at most one move,
 * checked in the order Right, Left, Up, Down.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private BoardManager gm;

    private void Update()
    {
        // ReferenceEquals checks the raw reference and skips UnityEngine.Object's overloaded null
        // comparison.
        if (object.ReferenceEquals(Singleton<GameController>.Instance, null))
            return;
        // Read again every frame so a newly switched board is used.
        gm = Singleton<GameController>.Instance.currentGameManager;
        if (object.ReferenceEquals(gm, null))
            return;
        if (gm.state == GameState.Playing)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                gm.Move(MoveDirection.Right);
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                gm.Move(MoveDirection.Left);
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                gm.Move(MoveDirection.Up);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                gm.Move(MoveDirection.Down);
            }
        }
    }
}
