/*
 * Slides one RectTransform horizontally so a different screen comes into view, each screen having
 * its own anchored X set in the Inspector. The named Show methods record the target State
 * immediately, before the slide starts. isMoving stays true until the tween finishes and the
 * optional callback has run.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameUIMovementManager : Singleton<GameUIMovementManager>
{
    public enum State{
        Menu,
        Game,
        Option,
        Shop,
        DailyLeaderboard,
        Credit,
        Spinner
    }

    public State                  state;

    public RectTransform          rectTransform;

    public int menuPos;
    public int gamePos;
    public int optionPos;
    public int shopPos;
    public int dailyLeaderboardPos;
    [Space]
    public float timeDelay;
    public AnimationCurve appearEase;
    public AnimationCurve disappearEase;
    [HideInInspector]
    public bool isMoving = false;
    
    /// <summary>
    /// Tweens anchored X to pos over timeDelay seconds using the appear curve; the callback runs
    /// only on completion, so work that needs the screen in place belongs there.
    /// </summary>
    public void Show(int pos,System.Action callback = null){
        isMoving = true;
        rectTransform.DOAnchorPosX(pos, timeDelay).SetEase(appearEase).OnComplete(()=>{
            isMoving = false;
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void ShowMenu(System.Action callback = null){
        state = State.Menu;
        Show(menuPos, callback);
    }

    public void ShowGame(System.Action callback = null){
        state = State.Game;
        Show(gamePos, callback);
    }

    public void ShowOption(System.Action callback = null){
        state = State.Option;
        Show(optionPos, callback);
    }

    public void ShowShop(System.Action callback = null){
        state = State.Shop;
        Show(shopPos, callback);
    }

    public void ShowDailyLeaderboard(System.Action callback = null){
        state = State.DailyLeaderboard;
        Show(dailyLeaderboardPos, callback);
    }
}
