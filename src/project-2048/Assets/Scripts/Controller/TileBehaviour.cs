/*
 * Drives one 2048 tile on the board. Its TileProp number and type decide which sprites show on the
 * tile, crown and frozen images, and the upgrade methods change that data when tiles merge, with
 * separate rules for each tile type. Tiles are pooled: Disable deactivates a tile and reparents it
 * under the pool, OnDisable breaks the two-way link with its HolderBehaviour and drops it from the
 * game manager's tile list, and OnEnable kills tweens left over from the last use. DOTween drives
 * the merge, appear, clear and pulse animations. A click only acts while GameController holds a
 * pending tileCallback, and the first tile clicked uses it up.
 */
using UnityEngine;
using UnityEngine.UI;


using DG.Tweening;
using System;

public class TileBehaviour : MonoBehaviour
{
    /// <summary>
    /// Holds the tile's value and type; a number of -1 means the tile draws as empty.
    /// </summary>
    public TileProp tileProp;
    public Image tileImage;
    public Image crownImage;
    public Image frozenImage;
    public Button tileButton;

    /// <summary>
    /// Filled in Awake from this object's own RectTransform.
    /// </summary>
    public RectTransform rectTile;

    // get link to holder
    public HolderBehaviour holder;


    #region Property
    // Number value of the tile
    /// <summary>
    /// Không nên dùng số quá lớn cho object pooling
    /// </summary>
    public int Number
    {
        set { SetTileNumber(value); }
        get
        {
            // Clamps and writes the clamped value back, so reading Number can change tileProp.
            if (tileProp.number > GameConts.MAX_NUMBER)
                tileProp.number = GameConts.MAX_NUMBER;
            return tileProp.number;
        }
    }
    // Type of the tile
    public TileType TileType
    {
        // Setting the type does not redraw; the images change only on the next UpdateImage call.
        set { tileProp.type = value; }
        get { return tileProp.type; }
    }

    public bool isMoving = false;

    #endregion

    #region Awake/Start/OnDisable

    /// <summary>
    /// The looping pulse started by PlayZoomInOutAmination, kept so it can be killed before another
    /// starts or when clicking is turned off.
    /// </summary>
    DG.Tweening.Tweener tweenAnim = null;

    void Awake()
    {
        rectTile = this.GetComponent<RectTransform>();
    }

    void Start()
    {

    }

    void OnEnable()
    {
        // A pooled tile can come back with tweens from its last use still attached, so they are
        // stopped before it is shown again.
        if (tweenAnim != null)
            tweenAnim.Kill();
        tileImage.DOKill();
    }

    void OnDisable()
    {
        // Clears both sides of the tile-holder link so the holder's slot reads as empty once this
        // tile leaves the board.
        if (holder != null)
        {
            if (holder.tile != null)
                holder.tile = null;
            holder = null;
        }
        tweenAnim.Kill();
        tileImage.DOKill();
        //disable
        if (Singleton<GameController>.Instance != null)
            Singleton<GameController>.Instance.currentGameManager.listAllTile.Remove(this);
    }

    public void Disable()
    {
        // Deactivating runs OnDisable, which unlinks the holder and removes the tile from
        // listAllTile before the tile is reparented to the pool.
        this.gameObject.SetActive(false);
        if (Singleton<ObjectPoolManager>.Instance != null)
            transform.SetParent(Singleton<ObjectPoolManager>.Instance.emptyTilePool.transform);
    }

    #endregion

    #region Tile Main logics/API

    /// <summary>
    /// Set tile's number value
    /// </summary>
    /// <param name="number"></param>
    public void SetTileNumber(int number)
    {
        // Values above the cap are stored as the cap, so doubling a tile already at MAX_NUMBER
        // leaves it there.
        if (number > GameConts.MAX_NUMBER)
            number = GameConts.MAX_NUMBER;
        this.tileProp.number = number;
        UpdateImage();
    }


    /// <summary>
    /// Update tile images
    /// </summary>
    public void UpdateImage()
    {
        // check lại
        if (this.tileProp.number > GameConts.MAX_NUMBER)
            this.tileProp.number = GameConts.MAX_NUMBER;
        // nếu -1 thì -> trống rỗng
        // hình trống
        if (this.tileProp.number == -1)
        {
            // An empty tile goes back to the plain Number type, so a later value draws with the
            // number sprites.
            this.tileProp.type = TileType.Number;
            SetEmpty();
            return;
        }
        else
        {
            // Picks the main sprite by type: Number, Frozen and UniCorn use the value sprite,
            // Painter uses its own set by value, and Max and Heart use fixed sprites.
            if (this.tileProp.type == TileType.Number)
            {
                tileImage.enabled = true;
                tileImage.sprite = Singleton<TileSpriteManager>.Instance.GetTileSpriteByValue(this.tileProp.number);
            }
            else if (this.tileProp.type == TileType.Max)
            {
                crownImage.enabled = false;
                tileImage.enabled = true;
                tileImage.sprite = Singleton<TileSpriteManager>.Instance.tile_wonderful;
            }
            else if (this.tileProp.type == TileType.Frozen)
            {
                tileImage.enabled = true;
                tileImage.sprite = Singleton<TileSpriteManager>.Instance.GetTileSpriteByValue(this.tileProp.number);
            }
            else if (this.tileProp.type == TileType.Painter)
            {
                tileImage.enabled = true;
                tileImage.sprite = Singleton<TileSpriteManager>.Instance.GetPainterSpriteByValue(this.tileProp.number);
            }
            else if (this.tileProp.type == TileType.UniCorn)
            {
                tileImage.enabled = true;
                tileImage.sprite = Singleton<TileSpriteManager>.Instance.GetTileSpriteByValue(this.tileProp.number);
            }
            else if (this.tileProp.type == TileType.Heart)
            {
                tileImage.enabled = true;
                tileImage.sprite = Singleton<TileSpriteManager>.Instance.heart;
            }
            // Each sprite keeps its own pixel size.
            tileImage.SetNativeSize();
            //crown
            if (this.tileProp.type == TileType.UniCorn)
            {
                SetupUnicorn(this.tileProp.number);
            }
            else
            {
                SetupCrown(this.tileProp.number);
            }

            //image
            SetupFrozen(this.tileProp.number);
        }
    }

    /// <summary>
    /// Setup crown
    /// </summary>
    /// <param name="number"></param>
    public void SetupCrown(int number)
    {
        // Crowns start at 1024. A tile of 512 hides the crown, 2048 asks TileSpriteManager for a
        // crown sprite, and a missing sprite also hides it.
        if (number < 1024)
        {
            crownImage.enabled = false;
        }
        else
        {
            crownImage.enabled = true;
            var sp = Singleton<TileSpriteManager>.Instance.GetCrownSpriteByValue(number);
            if (sp != null)
            {
                crownImage.sprite = sp;
                crownImage.SetNativeSize();
            }
            else
                crownImage.enabled = false;
        }
    }

    /// <summary>
    /// Setup crown cho unicorn
    /// </summary>
    /// <param name="number"></param>
    public void SetupUnicorn(int number)
    {
        // At or above the cap the unicorn marker is hidden; below it a unicorn sprite is looked up
        // by value and hidden if none exists.
        if (number >= GameConts.MAX_NUMBER)
            crownImage.enabled = false;
        else
        {
            crownImage.enabled = true;
            var sp = Singleton<TileSpriteManager>.Instance.GetUnicornSpriteByValue(number);
            if (sp != null)
            {
                crownImage.sprite = sp;
                crownImage.SetNativeSize();
            }
            else
                crownImage.enabled = false;
        }
    }

    /// <summary>
    /// Setup frozen
    /// </summary>
    /// <param name="number"></param>
    public void SetupFrozen(int number)
    {
        // The number parameter is not read; the overlay sprite comes from tileProp.number.
        if (tileProp.type == TileType.Frozen)
        {
            frozenImage.enabled = true;
            frozenImage.sprite = Singleton<TileSpriteManager>.Instance.GetFrozenSpriteByValue(tileProp.number);
            frozenImage.SetNativeSize();
        }
        else
            frozenImage.enabled = false;
    }

    /// <summary>
    /// Chỉ có cần upgrade number
    /// </summary>
    public void UpgradeTileNumberOnly()
    {
        // Changes only the data, with no image refresh and no animation, so the tile keeps showing
        // its old sprite until UpdateImage runs.
        if (tileProp.type == TileType.Number)
            tileProp.number *= 2;
        // max
        else if (tileProp.type == TileType.Max)
        {
            tileProp.type = TileType.Number;
            // A Max tile takes the board's highest number as its value and becomes a plain tile.
            tileProp.number = Singleton<GameController>.Instance.currentGameManager.GetMaxTileNumber();
        }
        // frozen
        else if (tileProp.type == TileType.Frozen)
        {
            tileProp.type = TileType.Number;
            tileProp.number *= 2;
            Singleton<SoundManager>.Instance.PlaySound(SoundType.IceBreak);
        }
        // painter
        else if (tileProp.type == TileType.Painter)
        {
            tileProp.number *= 2;
        }
        // unicorn
        else if (tileProp.type == TileType.UniCorn)
        {
            // Only a unicorn at exactly 65536 starts the unicorn power, after doubling to 131072;
            // other unicorn values just double.
            if (tileProp.number == 65536)
            {
                tileProp.number *= 2;
                Singleton<GameController>.Instance.StartCoroutine(
                            Singleton<GameController>.Instance.currentGameManager.UsingUnicornPower(this));
            }
            else
                tileProp.number *= 2;
        }
        else if (tileProp.type == TileType.Heart)
        {

        }

        if (this.tileProp.number > GameConts.MAX_NUMBER)
            tileProp.number = GameConts.MAX_NUMBER;
    }

    /// <summary>
    /// Upgrade tile
    /// </summary>
    public void UpgradeTileWithoutChangeNumber()
    {
        // Keeps the value and only drops the special type, then redraws and animates; a Number
        // tile at 0 plays a zero sound instead.
        if (tileProp.type == TileType.Number)
        {
            if (tileProp.number == 0)
            {
                Singleton<SoundManager>.Instance.PlayRandomZeroSound();
            }
        }
        // max
        else if (tileProp.type == TileType.Max)
        {
            tileProp.type = TileType.Number;
            Singleton<SoundManager>.Instance.PlaySound(SoundType.Max);
        }
        // frozen
        else if (tileProp.type == TileType.Frozen)
        {
            tileProp.type = TileType.Number;
            Singleton<SoundManager>.Instance.PlaySound(SoundType.IceBreak);
        }
        // painter
        else if (tileProp.type == TileType.Painter)
        {
            tileProp.type = TileType.Number;
        }
        // unicorn
        else if (tileProp.type == TileType.UniCorn)
        {
            // A unicorn above 65536 becomes a plain tile; at 65536 or below it keeps its type and
            // starts the unicorn power coroutine on GameController.
            if (tileProp.number > 65536)
            {
                tileProp.type = TileType.Number;
            }
            else
            {
                Singleton<GameController>.Instance.StartCoroutine(
                            Singleton<GameController>.Instance.currentGameManager.UsingUnicornPower(this));
            }
        }
        else if (tileProp.type == TileType.Heart)
        {

        }
        UpdateImage();
        PlayMergeAnimation();
    }

    /// <summary>
    /// Upgrade tile, work for both normal and special mode
    /// </summary>
    public void UpGradeTile()
    {
        // Doubling goes through SetTileNumber, which clamps and redraws. A tile of 0 stays 0,
        // since 0 * 2 = 0, and plays a zero sound.
        if (tileProp.type == TileType.Number)
        {
            this.SetTileNumber(this.tileProp.number * 2);
            if (tileProp.number == 0)
            {
                Singleton<SoundManager>.Instance.PlayRandomZeroSound();
            }
        }
        // max
        else if (tileProp.type == TileType.Max)
        {
            // The type changes before SetTileNumber so that its redraw uses the plain number
            // sprite.
            tileProp.type = TileType.Number;
            this.SetTileNumber(Singleton<GameController>.Instance.currentGameManager.GetMaxTileNumber());
            Singleton<SoundManager>.Instance.PlaySound(SoundType.Max);
        }
        // frozen
        else if (tileProp.type == TileType.Frozen)
        {
            tileProp.type = TileType.Number;
            this.SetTileNumber(this.tileProp.number * 2);
            Singleton<SoundManager>.Instance.PlaySound(SoundType.IceBreak);
        }
        // painter
        else if (tileProp.type == TileType.Painter)
        {
            tileProp.type = TileType.Number;
            this.SetTileNumber(this.tileProp.number * 2);
        }
        // unicorn
        else if (tileProp.type == TileType.UniCorn)
        {
            // A unicorn above 65536 doubles as a plain tile. Otherwise it doubles, stays a unicorn
            // and starts the unicorn power, so 65536 becomes a 131072 unicorn.
            if (tileProp.number > 65536)
            {
                tileProp.type = TileType.Number;
                this.SetTileNumber(this.tileProp.number * 2);
            }
            else
            {
                this.SetTileNumber(this.tileProp.number * 2);
                Singleton<GameController>.Instance.StartCoroutine(Singleton<GameController>.Instance.currentGameManager.UsingUnicornPower(this));
            }
        }
        else if (tileProp.type == TileType.Heart)
        {

        }
        PlayMergeAnimation();
        if (this.tileProp.number > GameConts.MAX_NUMBER)
            tileProp.number = GameConts.MAX_NUMBER;
    }

    /// <summary>
    /// Nâng cấp unicorn
    /// </summary>
    public void UpgradeUnicornTile(int number = 0)
    {
        // Only unicorn tiles react; the number parameter is not read.
        if (tileProp.type == TileType.UniCorn)
        {
            this.SetTileNumber(this.tileProp.number * 2);
            Singleton<GameController>.Instance.StartCoroutine(Singleton<GameController>.Instance.currentGameManager.UsingUnicornPower(this, 0));
        }
    }

    /// <summary>
    /// Clear
    /// </summary>
    public void Clear(Action callback = null)
    {
        // The holder is freed at once, so its slot is empty while the 0.4 s shrink still plays.
        this.holder.tile = null;

        tileImage.transform.DOScale(0f, 0.4f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            Disable();
            // Scale is restored after Disable so the pooled tile is full size when reused; the
            // callback runs last.
            tileImage.transform.localScale = Vector3.one;
            if (callback != null)
                callback();
        });
    }

    public void PlayMergeAnimation(float scale = 1.1f, float time = 0.12f)
    {
        // Grows to scale (1.1 by default) over time, then eases back to 1 in 0.11 s.
        tileImage.transform.DOScale(scale, time).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            tileImage.transform.DOScale(1f, 0.11f);
        });
    }

    public void PlayerAppearAnimation()
    {
        // Starts from zero scale and 0.2 alpha, then fades in over 0.2 s and grows to full size
        // over 0.15 s.
        tileImage.transform.localScale = Vector3.zero;
        tileImage.color = new Color(1, 1, 1, 0.2f);
        tileImage.DOFade(1f, 0.2f);
        tileImage.transform.DOScale(1f, 0.15f).SetEase(Ease.OutQuad);
    }

    public void PlayerDisappearAnimation()
    {
        // Frees the holder immediately, then fades and shrinks for 0.5 s before returning the tile
        // to the pool.
        holder.tile = null;
        tileImage.DOFade(0f, 0.5f);
        tileImage.transform.DOScale(0.5f, 0.5f).SetEase(Ease.InOutBack).OnComplete(() => {
            Disable();
        });
    }

    public void PlayZoomInOutAmination()
    {
        // Stops any earlier pulse first. SetLoops(-1) repeats forever, so the pulse lasts until
        // DisableClick runs or the tile is enabled or disabled again.
        tweenAnim.Kill();
        tweenAnim = tileImage.transform.DOPunchScale(Vector3.one * 0.06f, 0.4f, 3).SetLoops(-1);
    }

    public void PlayExplodeEffect()
    {
        GameObject effectObj = null;
        var pos = this.transform.position;
        // z is zeroed so the effect sits at the tile's x and y on the z = 0 plane.
        pos.z = 0;
        Singleton<ObjectPoolManager>.Instance.explodeEffectPool.TryGetNextObject(pos, Quaternion.identity, out effectObj);
        if (effectObj != null)
        {
            var anim = effectObj.GetComponent<SpineAnimHelper>();
            anim.SetAnim("explode");
            // The effect object hides itself when the explode animation ends; if the pool gives no
            // object, no effect plays.
            anim.endCallback = () => { effectObj.SetActive(false); };
        }
    }

    #endregion

    #region API call by button

    /// <summary>
    /// Set tile type
    /// </summary>
    public void SetEmpty()
    {
        crownImage.enabled = false;
        tileImage.enabled = false;
    }

    /// <summary>
    /// Enable tile
    /// </summary>
    public void EnableClick()
    {
        // Used while a power-up waits for a target: the button becomes clickable and the tile
        // pulses.
        tileButton.enabled = true;
        PlayZoomInOutAmination();
    }

    /// <summary>
    /// Disable tile
    /// </summary>
    public void DisableClick()
    {
        // Undoes DownLight's fade and any pulse scale, and stops the pulse loop.
        tileImage.DOFade(1f, 0.2f);
        tileButton.enabled = false;
        tileImage.transform.DOScale(1f, 0.2f);
        tweenAnim.Kill();
    }

    /// <summary>
    /// Tile is about the destroyed by a power up
    /// </summary>
    public void DownLight()
    {
        tileImage.DOFade(0.7f, 0.3f);
    }

    /// <summary>
    /// Tile clicked
    /// </summary>
    public void OnClick()
    {
        Singleton<GameController>.Instance.HideHintTexts();
        // Clicks do nothing unless a power-up has set tileCallback, which is cleared right after
        // use so only the first clicked tile receives it.
        if (Singleton<GameController>.Instance.tileCallback != null)
        {
            Singleton<GameController>.Instance.tileCallback(this);
            Singleton<GameController>.Instance.tileCallback = null;
            Singleton<GameController>.Instance.currentGameManager.DisableUsingPowerUpAnim();
            // Power-up mode closes 0.5 s later, after the power-up animation has been turned off.
            Invoke("DisablePowerUpMode", 0.5f);
            Singleton<GameController>.Instance.currentPowerUpSelect = PowerUpType.None;
        }
    }

    private void DisablePowerUpMode()
    {
        // Marks the power-up finished, then shows the play UI only if the board still allows a
        // move.
        Singleton<GameController>.Instance.currentGameManager.powerUpDone = true;
        Singleton<GameController>.Instance.currentGameManager.DisableUsingPowerUp(false);

        Singleton<AppManager>.Instance.SafeRunAction(() =>
        {
            if (Singleton<GameController>.Instance.currentGameManager.CanMove())
            {
                Singleton<GameController>.Instance.gameUIController.ShowUIForPlayGame();
            }
        }, 1f);
    }

    #endregion
}
