/*
 * Turns touch gestures into board moves for the current BoardManager while its state is Playing.
 * TouchPhase.Began starts a gesture by recording the time and position. The gesture fires one Move
 * when the finger lifts after more than 52 pixels, or as soon as it rests after more than 40, and
 * in both cases only within 1.5 seconds. The dominant axis of the vector from the start point
 * picks the direction. isSwipe is cleared after a move fires, on cancel, and whenever the game is
 * not Playing, so each gesture gives at most one move.
 */
using UnityEngine;

public class TouchInputManager : MonoBehaviour
{
    // Variables.
    private BoardManager gm;
    /// <summary>
    /// Distance in screen pixels needed when the finger lifts.
    /// </summary>
    private float minSwipeDist = 52f;
    /// <summary>
    /// Smaller distance needed when the finger stops on screen without lifting.
    /// </summary>
    private float minSwipeDistEnd = 40f;
    /// <summary>
    /// Seconds from the start of the touch within which a gesture still counts.
    /// </summary>
    private float maxSwipeTime = 1.5f;

    private float fingerStartTime;
    private Vector2 fingerStartPos = Vector2.zero;

    private bool isSwipe;

    private void Update()
    {
        // Read every frame, so moves always go to whichever board manager GameController holds
        // now.
        gm = Singleton<GameController>.Instance.currentGameManager;
        if (gm == null)
            return;

        if (gm.state != GameState.Playing)
        {
            // A gesture begun before a pause cannot fire a move after play resumes.
            isSwipe = false;
            return;
        }

        if (gm.state == GameState.Playing)
        {
            if (Input.touchCount > 0)
            {
                // All touches share one start time and position, so a second finger's Began
                // restarts the gesture for both fingers.
                for (int i = 0; i < Input.touchCount; i++)
                {
                    var touch = Input.GetTouch(i);
                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            isSwipe = true;
                            fingerStartTime = Time.time;
                            fingerStartPos = touch.position;
                            break;
                        case TouchPhase.Canceled:
                            isSwipe = false;
                            break;
                        case TouchPhase.Ended:
                            // Measured from the last Began; for example, a lift 0.3 s later at 80
                            // px right and 30 px down passes both limits.
                            float gestureTime = Time.time - fingerStartTime;
                            float gestureDist = (touch.position - fingerStartPos).magnitude;

                            if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                            {
                                Vector2 dir = touch.position - fingerStartPos;
                                Vector2 swipeType = Vector2.zero;

                                // The larger component wins, so (80, -30) is a right swipe; equal
                                // components count as vertical.
                                if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
                                {
                                    // the swipe is horizontal:
                                    swipeType = Vector2.right * Mathf.Sign(dir.x);
                                }
                                else
                                {
                                    // the swipe is vertical:
                                    swipeType = Vector2.up * Mathf.Sign(dir.y);
                                }

                                // Only one component of swipeType is nonzero, so exactly one Move
                                // call happens.
                                if (swipeType.x != 0.0f)
                                {
                                    if (swipeType.x > 0.0f)
                                    {
                                        gm.Move(MoveDirection.Right);
                                    }
                                    else
                                    {
                                        gm.Move(MoveDirection.Left);
                                    }
                                }

                                if (swipeType.y != 0.0f)
                                {
                                    if (swipeType.y > 0.0f)
                                    {
                                        gm.Move(MoveDirection.Up);
                                    }
                                    else
                                    {
                                        gm.Move(MoveDirection.Down);
                                    }
                                }

                                // Clearing the flag stops later phases of this touch from firing
                                // again.
                                isSwipe = false;
                            }
                            break;
                        case TouchPhase.Stationary:
                            float fingerTime = Time.time - fingerStartTime;
                            float fingerDist = (touch.position - fingerStartPos).magnitude;

                            // Lets a move fire when the finger pauses mid-drag, without waiting
                            // for release; the flag is then cleared, so the later Ended does
                            // nothing.
                            if (isSwipe && fingerTime < maxSwipeTime && fingerDist > minSwipeDistEnd)
                            {
                                Vector2 dir = touch.position - fingerStartPos;
                                Vector2 swipeType = Vector2.zero;

                                if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
                                {
                                    // the swipe is horizontal:
                                    swipeType = Vector2.right * Mathf.Sign(dir.x);
                                }
                                else
                                {
                                    // the swipe is vertical:
                                    swipeType = Vector2.up * Mathf.Sign(dir.y);
                                }

                                if (swipeType.x != 0.0f)
                                {
                                    if (swipeType.x > 0.0f)
                                    {
                                        gm.Move(MoveDirection.Right);
                                    }
                                    else
                                    {
                                        gm.Move(MoveDirection.Left);
                                    }
                                }

                                if (swipeType.y != 0.0f)
                                {
                                    if (swipeType.y > 0.0f)
                                    {
                                        gm.Move(MoveDirection.Up);
                                    }
                                    else
                                    {
                                        gm.Move(MoveDirection.Down);
                                    }
                                }

                                isSwipe = false;
                            }
                            break;
                    }
                }
            }
        }

    }
}
