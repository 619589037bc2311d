/*
 * Runs the end-of-game screen and its reversal for the board view. Show records the board's
 * current scale and anchored position, sets the game-mode icon and the formatted score, then fades
 * in the end-game canvas group while the board shrinks and moves onto boardHolder. When the move
 * finishes, the board is reparented into the group and the share buttons move out to the group's
 * parent. Hide undoes these steps using the recorded scale and position, so it relies on Show
 * having run first. Both methods switch the rest of the UI through GameController's
 * gameUIController.
 */
using DG.Tweening;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameEndBehaviour : MonoBehaviour
{
    public RectTransform boardTransform;
    public Vector3 normalScale;
    public Vector3 smallScale;

    public Vector2 normalPos;
    [Space]
    public CanvasGroup endgameCanvasGroup;
    public Transform boardHolder;
    public Text endGameScore;
    public Transform buttonShareHolder;

    [Space]
    [Header("GameMode Icon")]
    public Image tileImage;

    public Image crownImage;
    public Image frozenImage;

    [Space]
    public GameObject newHighScore;

    public void Show()
    {
        // Captured before any tween changes them, so Hide can return the board to exactly this
        // scale and anchored position.
        normalScale = boardTransform.localScale;
        normalPos = boardTransform.anchoredPosition;

        SetupIconGameMode();

        // Formats with the sv-SE culture's group separator and no decimals, the same way
        // ScoreTracker formats its own labels.
        CultureInfo provider = CultureInfo.CreateSpecificCulture("sv-SE");
        provider.NumberFormat.NumberDecimalDigits = 0;
        endGameScore.text = Singleton<ScoreTracker>.Instance.Score.ToString("N", provider);

        // The world position is read once, now, so the move targets where boardHolder is at the
        // start of the animation.
        var position = boardHolder.position;
        endgameCanvasGroup.interactable = true;
        endgameCanvasGroup.blocksRaycasts = true;
        // The fade, scale and move share the same 0.2 s delay and 0.3 s duration, so they end
        // together; only the move tween carries the completion step.
        endgameCanvasGroup.DOFade(1, 0.3f).SetDelay(0.2f);
        boardTransform.DOScale(smallScale, 0.3f).SetDelay(0.2f);
        boardTransform.DOMove(position, 0.3f).SetDelay(0.2f).OnComplete(() =>
        {
            // SetParent keeps the world position by default, so the board stays where the tween
            // left it.
            boardTransform.SetParent(this.endgameCanvasGroup.transform);
            buttonShareHolder.SetParent(this.endgameCanvasGroup.transform.parent);
            // Reparenting keeps world scale, which can change localScale, so it is set back to one
            // under the new parent.
            buttonShareHolder.localScale = Vector3.one;
            Singleton<GameController>.Instance.gameUIController.ShowReTryButton();
            Singleton<GameController>.Instance.canUseBackKey = true;
        });
        Singleton<GameController>.Instance.gameUIController.ShowUIForEndGame();

        // The badge follows the flag that ScoreTracker's Score setter sets.
        newHighScore.gameObject.SetActive(Singleton<ScoreTracker>.Instance.hasNewHighScore);
    }

    public void Hide()
    {
        boardTransform.DOScale(normalScale, 0.3f);
        boardTransform.DOAnchorPos(normalPos, 0.3f);
        // The board is reparented straight away, while its tweens run, so DOAnchorPos moves it
        // relative to its new parent.
        boardTransform.SetParent(this.endgameCanvasGroup.transform.parent);
        buttonShareHolder.SetParent(this.endgameCanvasGroup.transform);
        // Sets the board's draw order among its new parent's children.
        boardTransform.SetSiblingIndex(2);
        // Interaction is turned off only after the fade finishes, so the group still blocks
        // raycasts during those 0.3 s.
        endgameCanvasGroup.DOFade(0, 0.3f).OnComplete(() =>
        {
            endgameCanvasGroup.alpha = 0;
            endgameCanvasGroup.interactable = false;
            endgameCanvasGroup.blocksRaycasts = false;
        });

        Singleton<GameController>.Instance.gameUIController.ShowUIForPlayGame();
    }
    public void SetupIconGameMode()
    {
        // All three icons start hidden, so only what the mode's case turns on is shown; a mode
        // with no case leaves all of them hidden.
        tileImage.enabled = false;
        crownImage.enabled = false;
        frozenImage.enabled = false;

        var maxTile = Singleton<GameController>.Instance.currentGameManager.GetMaxTileNumber();
        switch (Singleton<GameController>.Instance.currentGameManager.gameMode)
        {
            case GameMode.Classic:
                SetupImage(TileType.Number, maxTile);
                break;

            case GameMode.Zero:
                // Zero mode always shows the value-0 tile, and SetupCrown(0) hides the crown
                // because 0 is below its threshold.
                SetupImage(TileType.Number, 0);
                break;

            case GameMode.Max:
                // The number is ignored for Max; the tile_wonderful sprite is used instead.
                SetupImage(TileType.Max, 0);
                break;

            case GameMode.Frozen:
                SetupImage(TileType.Frozen, maxTile);
                break;

            case GameMode.Painter:
                SetupImage(TileType.Painter, maxTile);
                break;

            case GameMode.UniCorn:
                SetupImage(TileType.UniCorn, maxTile);
                break;

            case GameMode.Heart:
                SetupImage(TileType.Heart, maxTile);
                break;
        }
    }

    public void SetupImage(TileType type, int number)
    {
        if (type == TileType.Number)
        {
            tileImage.enabled = true;
            tileImage.sprite = Singleton<TileSpriteManager>.Instance.GetTileSpriteByValue(number);
            tileImage.SetNativeSize();
            SetupCrown(number);
        }
        else if (type == TileType.Max)
        {
            // The crown is hidden here too, so a direct call does not keep a crown shown by an
            // earlier call.
            crownImage.enabled = false;
            tileImage.enabled = true;
            tileImage.sprite = Singleton<TileSpriteManager>.Instance.tile_wonderful;
            tileImage.SetNativeSize();
        }
        else if (type == TileType.Frozen)
        {
            tileImage.enabled = true;
            tileImage.sprite = Singleton<TileSpriteManager>.Instance.GetTileSpriteByValue(number);
            tileImage.SetNativeSize();
            SetupCrown(number);
            SetupFrozen(number);
        }
        else if (type == TileType.Painter)
        {
            tileImage.enabled = true;
            // Painter ignores the number argument and picks its sprite from GameController's
            // painterModeValue.
            tileImage.sprite = Singleton<TileSpriteManager>.Instance.GetPainterSpriteByValue(Singleton<GameController>.Instance.painterModeValue);
            tileImage.SetNativeSize();
        }
        else if (type == TileType.UniCorn)
        {
            tileImage.enabled = true;
            tileImage.sprite = Singleton<TileSpriteManager>.Instance.GetTileSpriteByValue(number);
            tileImage.SetNativeSize();
            SetupUnicorn(number);
        }
        else if (type == TileType.Heart)
        {
            crownImage.enabled = false;
            tileImage.enabled = true;
            tileImage.sprite = Singleton<TileSpriteManager>.Instance.heart;
            tileImage.SetNativeSize();
        }
    }

    public void SetupCrown(int number)
    {
        // Crowns start at 1024: for example, 512 hides the crown, while 2048 looks one up.
        if (number < 1024)
        {
            crownImage.enabled = false;
        }
        else
        {
            // Enabled before the lookup; if no crown sprite exists for the value, the else branch
            // hides it again.
            crownImage.enabled = true;
            var crownSprite = Singleton<TileSpriteManager>.Instance.GetCrownSpriteByValue(number);
            if (crownSprite != null)
            {
                crownImage.sprite = crownSprite;
                crownImage.SetNativeSize();
            }
            else
            {
                crownImage.enabled = false;
            }
        }
    }

    public void SetupUnicorn(int number)
    {
        // Unlike SetupCrown, there is no minimum value, so the lookup is tried for any number and
        // a null result hides the image.
        crownImage.enabled = true;
        var crownSprite = Singleton<TileSpriteManager>.Instance.GetUnicornSpriteByValue(number);
        if (crownSprite != null)
        {
            crownImage.sprite = crownSprite;
            crownImage.SetNativeSize();
        }
        else
        {
            crownImage.enabled = false;
        }
    }

    public void SetupFrozen(int number)
    {
        frozenImage.enabled = true;
        // The returned sprite is assigned directly, with no null check.
        frozenImage.sprite = Singleton<TileSpriteManager>.Instance.GetFrozenSpriteByValue(number);
        frozenImage.SetNativeSize();
    }
}
