using UnityEngine;

/// <summary>
/// Maps horizontal swipes and arrow keys to the day tabs, and only while the daily leaderboard
/// screen is active.
/// </summary>
public class DailyLeaderboardTouchControl : MonoBehaviour
{
    Vector2 fingerStartPos = Vector2.zero; // Position where touch started

    float minSwipeDist = 60.0f; // Minimal swipe distance to recognize swipe
    float maxSwipeTime = 1.5f; // Maximal swipe time to recognize swipe

    float fingerStartTime = 0.0f;

    bool isSwipe = false;

    public DailyLeaderboardBehaviour dailyLeaderboard;
    private void Update()
    {
        if (GameUIMovementManager.Instance.state != GameUIMovementManager.State.DailyLeaderboard) return;
        
        if (Input.touchCount > 0)
        {
            // All touches share one start position and time, so with several fingers the latest
            // Began overwrites the earlier one.
            for(int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        // Mouse button or touch screen was pressed. 
                        isSwipe = true;
                        fingerStartTime = Time.time;
                        fingerStartPos = touch.position;
                        break;

                    case TouchPhase.Canceled:
                        // The touch input has been cleared without raising the TouchPhase.Ended phase
                        isSwipe = false;
                        break;

                    case TouchPhase.Ended:
                        // The user stopped touching the device, check if touch was long enough and moved at least specified distance
                        
                        float gestureTime = Time.time - fingerStartTime;
                        // Distance is in screen pixels, measured from the recorded start point.
                        float gestureDist = (touch.position - fingerStartPos).magnitude;

                        // A swipe needs less than 1.5 s and more than 60 px. For example, 80 px in
                        // 0.4 s counts, but 50 px at any speed does not.
                        if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                        {
                            // Calculate direction
                            Vector2 direction = touch.position - fingerStartPos;
                            Vector2 swipeType = Vector2.zero;
                            // A diagonal swipe resolves to its larger axis, and an exact 45° swipe
                            // counts as vertical. Vertical swipes do nothing.
                            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
                                // The direction is towards left or right 
                                swipeType = Vector2.right * Mathf.Sign(direction.x);
                            } else {
                                // The direction is towards up or down   
                                swipeType = Vector2.up * Mathf.Sign(direction.y);
                            }

                            if (swipeType.x != 0.0f)
                            {
                                // A right swipe opens Yesterday and a left swipe opens Today.
                                if (swipeType.x > 0.0f)
                                {
                                    // Right swipe
                                    dailyLeaderboard.OnClickYesterday();
                                }
                                else
                                {
                                    // Left swipe
                                    dailyLeaderboard.OnClickToday();
                                }
                            }

                            isSwipe = false;
                        }
                        break;
                }
            }
        }
        else if(Input.GetKeyDown(KeyCode.LeftArrow))
        {
            // Keys are read only when no finger is down. The Left arrow opens Yesterday and the
            // Right arrow opens Today.
            dailyLeaderboard.OnClickYesterday();
        }
        else if(Input.GetKeyDown(KeyCode.RightArrow))
        {
            dailyLeaderboard.OnClickToday();
        }
    }
}
