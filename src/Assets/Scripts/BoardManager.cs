/*
 * Runs a sliding-tile merge board on a Unity UI canvas. SetupBoard builds the holder cells and
 * splits every row and column into segments broken by Empty holders. SetupDelay then either
 * restores a board saved in PlayerPrefs or places the map's starting tiles, and waits for overlays
 * to close before allowing play. Each Move slides and merges tiles segment by segment, spawns a
 * tile by the current mode's rules, records an undo checkpoint and checks for game over. Painter,
 * unicorn, heart and zero effects run as coroutines that hold state at WaitForEffect and then
 * return it to Playing. allHolder, listAllTile and EmptyTiles are shared by all of this, and
 * EmptyTiles must be rebuilt with UpdateEmptyTiles after tiles change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// Only reacts to moves while state is Playing; SetupBoard, game over and the effect coroutines
/// switch state to block input during their work.
/// </summary>
public class BoardManager : MonoBehaviour
{
    private const float TIME_DELAY_MOVE = 0.01f;
    /// <summary>
    /// Prefix for the per-map PlayerPrefs int that stores timeUsePowerUp; the map ID is appended,
    /// so each map keeps its own count.
    /// </summary>
    private const string TIME_USE_POWER_UP = "USE_POWERUP_";
    /// <summary>
    /// Prefix for the per-map PlayerPrefs string holding analyticData serialized with JsonUtility.
    /// </summary>
    private const string ANALYTIC_DATA = "ANALYTIC_DATA_";

    public GridLayoutGroup gridLayoutGroup;
    public HolderBehaviour holderPrefab;
    public Transform boardHolder;
    public Transform tileMovingHolder;
    public CanvasGroup canvasGroup;
    public Text txtNameMode;
    public GameMode gameMode;
    public GameState state;

    /// <summary>
    /// Both sizes are set from map.boardSize in SetupBoard, so the board is always square.
    /// </summary>
    [Space]
    [Header("Sizes")]
    public int numOfRows;

    public int numOfCols;
    /// <summary>
    /// Flat row-major grid: holder (row, col) sits at row * numOfCols + col, so on a 4x4 board row
    /// 2, column 1 is index 9. Saved boards and undo snapshots use the same indexing.
    /// </summary>
    public HolderBehaviour[] allHolder;
    /// <summary>
    /// Every tile currently placed on the board; spawns append to it, and it is shuffled in place
    /// by the unicorn and heart logic, so its order carries no meaning.
    /// </summary>
    public List<TileBehaviour> listAllTile = new List<TileBehaviour>();
    /// <summary>
    /// Each entry is one unbroken run of Normal holders inside a column or row; moves and CanMove
    /// work per run, so tiles never slide or merge across an Empty holder.
    /// </summary>
    public List<HolderArray> columns = new List<HolderArray>();
    public List<HolderArray> rows = new List<HolderArray>();
    /// <summary>
    /// Normal holders with no tile. Most changes rebuild it through UpdateEmptyTiles, while
    /// Generate() and SetZeroFlyAway also edit it directly.
    /// </summary>
    public List<HolderBehaviour> EmptyTiles = new List<HolderBehaviour>();
    /// <summary>
    /// Holders of type Empty; each one is added once during the row pass and again during the
    /// column pass, and SetupDelay hides them all.
    /// </summary>
    public List<HolderBehaviour> listDisableHolder = new List<HolderBehaviour>();

    /// <summary>
    /// Reusable TileProp objects for undo snapshots, filled with 100 entries the first time a board
    /// is set up so checkpoints mostly avoid new allocations.
    /// </summary>
    private List<TileProp> tilePropPool = new List<TileProp>();
    /// <summary>
    /// Undo snapshots, oldest first; each is one TileProp per holder index, with null for a holder
    /// that had no tile. SaveCheckPoint keeps at most four.
    /// </summary>
    private List<List<TileProp>> listUndo = new List<List<TileProp>>();
    /// <summary>
    /// Score at each snapshot, kept the same length as listUndo because both are appended together
    /// in SaveCheckPoint.
    /// </summary>
    private List<int> listScoreHistory = new List<int>();
    /// <summary>
    /// Powers of two from 2 to 131072; an index into this table ranks a tile value for frozen
    /// spawns and unicorn upgrades.
    /// </summary>
    private int[] numberArray = {2, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 2048, 4096, 8192, 16384, 32768, 65536, 131072};
    /// <summary>
    /// Flat indices of holders the map marks as Empty, converted from map.listEmpty.
    /// </summary>
    public List<int> disableHolderIds = new List<int>();
    /// <summary>
    /// Flat indices of Normal holders that are still free for the initial random spawns in
    /// SetupDelay; the map's fixed starting tiles are removed from it.
    /// </summary>
    private List<int> listActiveHolderIds = new List<int>();
    /// <summary>
    /// Painter tile that the paint projectiles start from; set when a painter is generated or when
    /// a merge absorbs one.
    /// </summary>
    private TileBehaviour painterTile;
    private bool isReady;
    /// <summary>
    /// Set by the line moves whenever any tile merges or slides; Move reads it to decide whether to
    /// spawn, and in Frozen mode its value from the previous move drives the countdown.
    /// </summary>
    private bool madeMove;
    /// <summary>
    /// Set when a merge reaches or passes the cached currentMaxNumber.
    /// </summary>
    private bool hasUpgradeMaxTile;
    /// <summary>
    /// Set when a merge involves a painter tile; Move then calls PaintAllTile after the spawn.
    /// </summary>
    private bool isPainted;

    /// <summary>
    /// Raised by Move in Unicorn mode when no unicorn below 256 is left; GenerateTileForUnicornMode
    /// then turns the second following spawn into a new unicorn and clears it.
    /// </summary>
    private bool canGenerateNewUnicorn;
    /// <summary>
    /// Number of spawns seen since canGenerateNewUnicorn was raised; the spawn that finds it at 1
    /// or more becomes the unicorn.
    /// </summary>
    private int numOfStepForNewUnicorn;

    /// <summary>
    /// Cleared when a merge involves a unicorn, painter or heart tile so that Move skips its
    /// checkpoint; the effect coroutine saves one itself when it finishes.
    /// </summary>
    private bool canSetNewCheckPoin;

    /// <summary>
    /// Moves a board without a painter must go through before a spawn is forced to be a painter,
    /// read from the remote-config key in SetupBoard.
    /// </summary>
    private int numOfStepForNewPainter;
    /// <summary>
    /// Consecutive successful moves with no painter on the board; reset to 0 whenever a painter is
    /// present or one is spawned.
    /// </summary>
    private int stepInPainterMode;

    private float timeDelayForCanclePowerUp;
    /// <summary>
    /// Map passed to SetupBoard; its mapID forms every PlayerPrefs key used here.
    /// </summary>
    private MapSetting currentMap;

    /// <summary>
    /// Set by SetBonusCrown when a new crown is earned and cleared in SetupBoard.
    /// </summary>
    [HideInInspector]
    public bool hasUnlockNewCrown;

    /// <summary>
    /// Power-up use count for the current map, loaded in SetupDelay and written back on hide,
    /// disable and application pause.
    /// </summary>
    [HideInInspector]
    public int timeUsePowerUp;

    /// <summary>
    /// Per-map statistics saved with the board as JSON and reset when a fresh game starts.
    /// </summary>
    public BoardAnalyticData analyticData;

    /// <summary>
    /// Frozen-mode countdown: a spawn becomes frozen when it reaches 0 or below. Move lowers it by
    /// one after each move that moved something, and a frozen spawn resets it from the current
    /// maximum tile.
    /// </summary>
    private int swipeTimeAfterMatchOneFrozenTile;

    /// <summary>
    /// DisableUsingPowerUp returns early unless this is true or the call is forced.
    /// </summary>
    [HideInInspector]
    public bool powerUpDone;

    /// <summary>
    /// Makes the board visible and lets it receive clicks and raycasts through its CanvasGroup.
    /// </summary>
    public void ShowBoard()
    {
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// Besides hiding the canvas, disables every tile and stores the power-up count so it survives
    /// leaving the board.
    /// </summary>
    public void HideBoard()
    {
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        for (int i = 0; i < listAllTile.Count; i++)
        {
            listAllTile[i].Disable();
        }

        PlayerPrefs.SetInt(TIME_USE_POWER_UP + currentMap.mapID, timeUsePowerUp);
    }
    
    /// <summary>
    /// First half of starting a map: it sizes and reuses or creates the holders, applies the map's
    /// empty cells and builds the row and column segments. It then pauses play and hands tile
    /// placement to SetupDelay, which is started on GameController.Instance.
    /// </summary>
    public void SetupBoard(MapSetting map)
    {
        currentMap = map;
        gameMode = map.gameMode;
        numOfCols = map.boardSize;
        numOfRows = map.boardSize;

        hasUnlockNewCrown = false;
        
        canGenerateNewUnicorn = false;
        numOfStepForNewUnicorn = 0;
        // Remote config returns a long; it is cast to int for the painter step threshold.
        numOfStepForNewPainter = (int) FirebaseRemoteConfig.GetValue("moveForRespawnNewTileInPainterMode").LongValue;

        // Holders are created only when none exist or the cell count differs; otherwise the
        // existing ones are shown again.
        if (allHolder == null || allHolder.Length != numOfCols * numOfRows)
        {
            allHolder = new HolderBehaviour[numOfCols * numOfRows];
            for (int i = 0; i < numOfCols * numOfRows; i++)
            {
                HolderBehaviour holder = Instantiate(holderPrefab, boardHolder);
                holder.transform.localScale = Vector3.one;
                allHolder[i] = holder;
            }
        }
        else
        {
            for (int i = 0; i < allHolder.Length; i++)
            {
                // Reactivates holders that the previous SetupDelay hid as Empty cells.
                allHolder[i].gameObject.SetActive(true);
            }
        }

        if (listAllTile != null)
        {
            // Disables tiles left from the previous game, walking from the end of the list.
            for (int i = listAllTile.Count - 1; i >= 0; i--)
            {
                listAllTile[i].Disable();
            }
        }

        // The pool is filled only on the first setup; later setups reuse whatever TileProps have
        // been returned to it.
        if (tilePropPool.Count == 0)
        {
            for (int i = 0; i < 100; i++)
            {
                tilePropPool.Add(new TileProp());
            }
        }

        listDisableHolder.Clear();
        disableHolderIds.Clear();
        listActiveHolderIds.Clear();

        // Every holder goes back to Normal before the map's Empty cells are applied, because
        // reused holders may carry types from another map.
        for (int i = 0; i < allHolder.Length; i++)
        {
            allHolder[i].holderType = HolderType.Normal;
        }

        for (int i = 0; i < map.listEmpty.Count; i++)
        {
            // ToArrayIndex turns the map's cell position into the flat allHolder index for this
            // board size.
            disableHolderIds.Add(map.listEmpty[i].ToArrayIndex(map.boardSize));
        }

        for (int i = 0; i < disableHolderIds.Count; i++)
        {
            allHolder[disableHolderIds[i]].holderType = HolderType.Empty;
        }

        rows.Clear();
        columns.Clear();
        int rowIndex = -1;
        int columnIndex = -1;

        // Row pass: each row opens a new segment, and each Empty holder opens another one. On a
        // 4-wide row with column 2 Empty this gives [c0, c1] and then [c3]. An Empty in the last
        // column leaves an empty segment, which the move and CanMove loops simply skip over.
        for (int r = 0; r < numOfRows; r++)
        {
            rowIndex++;
            rows.Add(new HolderArray());
            for (int c = 0; c < numOfCols; c++)
            {
                HolderBehaviour holder = GetHolderFromArray(r, c);
                if (holder.holderType == HolderType.Normal)
                {
                    rows[rowIndex].list.Add(holder);
                }
                else
                {
                    rowIndex++;
                    rows.Add(new HolderArray());
                    listDisableHolder.Add(holder);
                }
            }
        }

        // Column pass, built the same way as the rows but walking down each column.
        for (int c = 0; c < numOfCols; c++)
        {
            columnIndex++;
            columns.Add(new HolderArray());
            for (int r = 0; r < numOfRows; r++)
            {
                HolderBehaviour holder = GetHolderFromArray(r, c);
                if (holder.holderType == HolderType.Normal)
                {
                    columns[columnIndex].list.Add(holder);
                }
                else
                {
                    columnIndex++;
                    columns.Add(new HolderArray());
                    listDisableHolder.Add(holder);
                }
            }
        }
        
        // EmptyTiles is appended to here without being cleared; UpdateEmptyTiles in SetupDelay
        // rebuilds it from scratch before play starts.
        for (int i = 0; i < allHolder.Length; i++)
        {
            if (allHolder[i].holderType == HolderType.Normal)
            {
                EmptyTiles.Add(allHolder[i]);
                listActiveHolderIds.Add(i);
            }
        }
        GameController.Instance.gameUIController.DisableUndo();
        GameController.Instance.gameUIController.DisableHighlightPowerups();
        // Paused makes Move ignore input until SetupDelay finishes and sets Playing.
        state = GameState.Paused;
        ScoreTracker.Instance.hasNewHighScore = false;
        UpdateNameModeLanguage();
        GameController.Instance.StartCoroutine(SetupDelay(map));
    }

    /// <summary>
    /// Second half of setup. It waits two frames so the GridLayoutGroup has placed the holders,
    /// then disables the layout, because tiles copy the holder positions. It fills the board from
    /// the save or from the map, resets undo history, and waits for overlays to close before
    /// allowing play.
    /// </summary>
    IEnumerator SetupDelay(MapSetting map)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        gridLayoutGroup.enabled = false;
        listAllTile.Clear();
        for (int i = 0; i < listDisableHolder.Count; i++)
        {
            listDisableHolder[i].gameObject.SetActive(false);
        }

        // Null means nothing is saved for this map, or the game was opened from the map editor.
        var recordTile = GetSavedBoard();
        if (recordTile == null)
        {
            // Fresh game: the power-up count and the ads video counter for this map start from
            // zero.
            PlayerPrefs.SetInt(TIME_USE_POWER_UP + map.mapID, 0);
            AdsManager.Instance.ResetTimeWatchVideo(map.mapID);

            // Places the map's fixed tiles and removes their indices from listActiveHolderIds, so
            // the random spawns below cannot pick an occupied holder.
            for (int i = 0; i < map.listTileInit.Count; i++)
            {
                var t = map.listTileInit[i];
                Generate(t.type, t.number, t.index.ToArrayIndex(map.boardSize));
                listActiveHolderIds.Remove(t.index.ToArrayIndex(map.boardSize));
            }

            // A daily challenge with auto-generate turned off starts with only the map's own
            // tiles.
            if (map.isDailyChallenge && map.disableAutoGenerate)
            {
                
            }
            else
            {
                // The first random tile depends on the mode: a painter at the painter value, a
                // unicorn of 32, or a plain 2. Generate() then adds one more tile using the mode's
                // spawn rules.
                if (gameMode == GameMode.Painter)
                {
                    Generate(TileType.Painter, GameController.Instance.painterModeValue, listActiveHolderIds.RandomInList());
                }
                else if (gameMode == GameMode.UniCorn)
                {
                    Generate(TileType.UniCorn, 32, listActiveHolderIds.RandomInList());
                }
                else
                {
                    Generate(TileType.Number, 2, listActiveHolderIds.RandomInList());
                }
                Generate();
            }
            
            analyticData.Reset();
        }
        else
        {
            // Rebuilds the saved board holder by holder; an entry whose number is -1 is treated as
            // an empty holder.
            for (int i = 0; i < allHolder.Length; i++)
            {
                if (recordTile[i].number != -1)
                {
                    Generate(recordTile[i].type, recordTile[i].number, allHolder[i]);
                }
            }

            ScoreTracker.Instance.Score = GetSavedScore();
            // Analytics saved with the board are restored when present; otherwise they are reset.
            string data = PlayerPrefs.GetString(ANALYTIC_DATA + currentMap.mapID);
            if (!string.IsNullOrEmpty(data))
            {
                analyticData = JsonUtility.FromJson<BoardAnalyticData>(data);
            }
            else
            {
                analyticData.Reset();
            }
        }
        // Reads the count back; for a fresh game this is the 0 written above.
        timeUsePowerUp = PlayerPrefs.GetInt(TIME_USE_POWER_UP + map.mapID);

        // Undo history is cleared for the new game; the emptied snapshot lists are dropped rather
        // than returned to the pool.
        for (int i = 0; i < listUndo.Count; i++)
        {
            listUndo[i].Clear();
        }

        listUndo.Clear();
        listScoreHistory.Clear();

        UpdateEmptyTiles();
        SortHolder();
        yield return new WaitForSeconds(0.5f);
        // Polls every half second while the tutorial, the target panel or the rating panel is
        // still showing, so no move can happen under them.
        while (GameController.Instance.tutorialController.canvasGroup.alpha > 0 ||
               GameController.Instance.targetManager.canvasGroup.alpha > 0 ||
               GameController.Instance.ratingPanelBehaviour.gameObject.activeSelf)
        {
            yield return new WaitForSeconds(0.5f);
        }

        state = GameState.Playing;
        
        // Records the starting snapshot; undo needs at least two snapshots, so it stays disabled
        // until the first move saves another.
        SaveCheckPoint();
    }

    #region Save - Load
    /// <summary>
    /// Writes the whole board as JSON under "RECORD_" + mapID and the score under "SCORE_" + mapID.
    /// The list holds one TileProp per holder in allHolder order, with a default TileProp for each
    /// empty holder.
    /// </summary>
    public void SaveBoard()
    {
        // if editor --> not save board
        if (AppManager.Instance.isOpenGameFromMapEditor)
        {
            return;
        }
        
        // not save board when game is not playing
        if (state != GameState.Playing)
        {
            return;
        }
        
        string key = "RECORD_" + currentMap.mapID;
        string keyScore = "SCORE_" + currentMap.mapID;
        BoardData data = new BoardData();
        for (int i = 0; i < allHolder.Length; i++)
        {
            if (allHolder[i].tile != null)
            {
                data.listProp.Add(allHolder[i].tile.tileProp);
            }
            else
            {
                data.listProp.Add(new TileProp());
            }
        }

        string t = JsonUtility.ToJson(data);
        PlayerPrefs.SetString(key, t);
        PlayerPrefs.SetInt(keyScore, ScoreTracker.Instance.Score);

        string analyticString = JsonUtility.ToJson(analyticData);
        PlayerPrefs.SetString(ANALYTIC_DATA + currentMap.mapID, analyticString);
    }

    /// <summary>
    /// Returns the saved per-holder TileProps for this map, or null when there is no save; the list
    /// is indexed like allHolder.
    /// </summary>
    public List<TileProp> GetSavedBoard()
    {
        // not get saved board when in editor
        if (AppManager.Instance.isOpenGameFromMapEditor)
        {
            return null;
        }
        
        string key = "RECORD_" + currentMap.mapID;

        string json = PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        var data = JsonUtility.FromJson<BoardData>(json);
        return data.listProp;
    }

    /// <summary>
    /// Saved score for this map, or 0 when none was stored.
    /// </summary>
    public int GetSavedScore()
    {
        string keyScore = "SCORE_" + currentMap.mapID;
        return PlayerPrefs.GetInt(keyScore, 0);
    }

    /// <summary>
    /// Deletes the board and score keys and flushes PlayerPrefs; the analytics and power-up keys
    /// are left in place. GameOver calls it so a finished game is not restored.
    /// </summary>
    public void ClearSavedBoard()
    {
        string key = "RECORD_" + currentMap.mapID;
        string keyScore = "SCORE_" + currentMap.mapID;

        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.DeleteKey(keyScore);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Disables every tile and stores the power-up count when this component is disabled; the null
    /// check covers a board that was never set up.
    /// </summary>
    private void OnDisable()
    {
        for (int i = 0; i < listAllTile.Count; i++)
        {
            listAllTile[i].Disable();
        }
        if (currentMap != null)
        {
            PlayerPrefs.SetInt(TIME_USE_POWER_UP + currentMap.mapID, timeUsePowerUp);
        }
    }

    #endregion

    /// <summary>
    /// The G key spawns an extra tile. While a power-up is being chosen, any touch release or left
    /// mouse release force-ends it.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            Generate();
        }

        if (state == GameState.UsingPowerUp)
        {
            if (GameController.Instance.currentPowerUpSelect == PowerUpType.None)
                return;
            if (Input.touchCount > 0)
            {
                var touch = Input.touches[0];
                if (touch.phase == TouchPhase.Ended)
                {
                    DisableUsingPowerUp(true);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                DisableUsingPowerUp(true);
            }
        }
    }
    
    /// <summary>
    /// On pause the board is saved only while a move is still possible; SaveBoard itself also
    /// requires the Playing state and skips map-editor sessions.
    /// </summary>
    public void OnApplicationPauseCustom(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (CanMove())
            {
                SaveBoard();
            }
            if (currentMap != null)
            {
                PlayerPrefs.SetInt(TIME_USE_POWER_UP + currentMap.mapID, timeUsePowerUp);
            }
        }
    }

    void YouWon()
    {
    }

    /// <summary>
    /// Runs only from Playing, so repeated end checks cannot report twice. For a daily challenge, a
    /// game that ends on a different day of the month than dayStartChallenge is reported as
    /// yesterday's result; otherwise the daily high score and max tile are stored, reported and the
    /// ranking refreshed.
    /// </summary>
    void GameOver()
    {
        if (state != GameState.Playing)
            return;
        state = GameState.GameOver;
        GameController.Instance.ShowOutOfMovePanel();
        ClearSavedBoard();
        GameController.Instance.gameUIController.EnableHighlightPowerups();
        NativeLeaderboardController.Instance.ReportScore(gameMode, ScoreTracker.Instance.HighScore);

        if (currentMap.isDailyChallenge)
        {
            int maxTile = GetMaxTileNumber();
            if (DateTime.Now.Day != FirebaseManager.Instance.dayStartChallenge)
            {
                FirebaseManager.Instance.ReportHighScoreYesterday(ScoreTracker.Instance.Score, maxTile);
            }
            else
            {
                PlayerDataManagement.Instance.currentData.DailyHighScore = ScoreTracker.Instance.HighScore;
                ScoreTracker.Instance.MaxTileNumber = maxTile;
                PlayerDataManagement.Instance.currentData.playerInfo.maxTile = ScoreTracker.Instance.MaxTileNumber;
                FirebaseManager.Instance.ReportHighScore();
                GameController.Instance.dailyLeaderboard.UpdateRanking();
            }
        }
    }

    /// <summary>
    /// Disables every tile on the board, walking from the end of the list.
    /// </summary>
    public void Clear()
    {
        if (listAllTile != null)
        {
            for (int i = listAllTile.Count - 1; i >= 0; i--)
            {
                listAllTile[i].Disable();
            }
        }
    }

    /// <summary>
    /// Converts a row and column into the row-major index; there is no bounds check, so callers
    /// must keep both inside the board.
    /// </summary>
    public HolderBehaviour GetHolderFromArray(int row, int col)
    {
        return allHolder[(row * numOfCols) + col];
    }

    /// <summary>
    /// Returns the tile with the largest Number, keeping the first one on ties. It returns null
    /// when the board is empty or every number is 0.
    /// </summary>
    public TileBehaviour GetMaxTile()
    {
        TileBehaviour maxTile = null;
        int maxNumber = 0;
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].Number > maxNumber)
            {
                maxNumber = listAllTile[i].Number;
                maxTile = listAllTile[i];
            }
        }
        return maxTile;
    }

    /// <summary>
    /// Cached result of the last GetMaxTileNumber call; the line moves compare merged tiles against
    /// it.
    /// </summary>
    public int currentMaxNumber;
    /// <summary>
    /// Scans all tiles for the largest Number, stores it in currentMaxNumber and returns it; 0 for
    /// an empty board.
    /// </summary>
    public int GetMaxTileNumber()
    {
        int maxNumber = 0;
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].Number > maxNumber)
            {
                maxNumber = listAllTile[i].Number;
            }
        }
        currentMaxNumber = maxNumber;
        return maxNumber;
    }

    /// <summary>
    /// A move is possible if any holder is free. Otherwise each neighbouring pair inside a segment
    /// is checked: two non-frozen tiles with equal numbers, two Max tiles, or exactly one frozen
    /// tile with a number equal to its neighbour. Two frozen tiles never count, and neither do
    /// pairs split by an Empty holder, because each segment is checked on its own.
    /// </summary>
    public bool CanMove()
    {
        if (EmptyTiles.Count > 0)
        {
            return true;
        }
        
        for (int c = 0; c < columns.Count; c++)
        {
            for (int i = 0; i < columns[c].list.Count - 1; i++)
            {
                if (columns[c].list[i].tile != null && columns[c].list[i + 1].tile != null)
                {
                    if (columns[c].list[i].tile.TileType != TileType.Frozen && columns[c].list[i + 1].tile.TileType != TileType.Frozen)
                    {
                        if (columns[c].list[i].tile.Number == columns[c].list[i + 1].tile.Number)
                        {
                            return true;
                        }
                        else if (columns[c].list[i].tile.TileType == TileType.Max && columns[c].list[i + 1].tile.TileType == TileType.Max)
                        {
                            return true;
                        }
                    }

                    // A frozen tile next to an equal movable tile counts in either order, because
                    // swiping the other way reverses which tile absorbs the other.
                    if (columns[c].list[i].tile.TileType == TileType.Frozen && columns[c].list[i + 1].tile.TileType != TileType.Frozen && columns[c].list[i].tile.Number == columns[c].list[i + 1].tile.Number)
                    {
                        return true;
                    }

                    if (columns[c].list[i].tile.TileType != TileType.Frozen && columns[c].list[i + 1].tile.TileType == TileType.Frozen && columns[c].list[i].tile.Number == columns[c].list[i + 1].tile.Number)
                    {
                        return true;
                    }
                }
            }
        }

        for (int r = 0; r < rows.Count; r++)
        {
            for (int i = 0; i < rows[r].list.Count - 1; i++)
            {
                if (rows[r].list[i].tile != null && rows[r].list[i + 1].tile != null)
                {
                    if (rows[r].list[i].tile.TileType != TileType.Frozen && rows[r].list[i + 1].tile.TileType != TileType.Frozen)
                    {
                        if (rows[r].list[i].tile.Number == rows[r].list[i + 1].tile.Number)
                        {
                            return true;
                        }
                        else if (rows[r].list[i].tile.TileType == TileType.Max && rows[r].list[i + 1].tile.TileType == TileType.Max)
                        {
                            return true;
                        }
                    }

                    if (rows[r].list[i].tile.TileType == TileType.Frozen && rows[r].list[i + 1].tile.TileType != TileType.Frozen && rows[r].list[i].tile.Number == rows[r].list[i + 1].tile.Number)
                    {
                        return true;
                    }

                    if (rows[r].list[i].tile.TileType != TileType.Frozen && rows[r].list[i + 1].tile.TileType == TileType.Frozen && rows[r].list[i].tile.Number == rows[r].list[i + 1].tile.Number)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Spawns a 2, or a 4 at the remote-config rate. The 4 is allowed only when more than 3 holders
    /// are free, a count that still includes the holder being filled. A map with generateZero can
    /// then replace the value with 0 at its own rate.
    /// </summary>
    private void GenerateTileForStandarMode(TileBehaviour tile)
    {
        tile.TileType = TileType.Number;
        int fourRate = (int) FirebaseRemoteConfig.GetValue("spawnRateFour").LongValue;
        if (GameUtils.randomPercent(fourRate) && EmptyTiles.Count > 3)
        {
            tile.Number = 4;
        }
        else
        {
            tile.Number = 2;
        }

        if (currentMap.generateZero && GameUtils.randomPercent(currentMap.zeroRate))
        {
            tile.Number = 0;
        }
    }
    
    /// <summary>
    /// Zero is rolled first, so it takes precedence over the 4; this mode ignores the map's zero
    /// settings.
    /// </summary>
    private void GenerateTileForZeroMode(TileBehaviour tile)
    {
        tile.TileType = TileType.Number;
        int fourRate = (int) FirebaseRemoteConfig.GetValue("spawnRateFour").LongValue;
        int zeroRate = (int) FirebaseRemoteConfig.GetValue("spawnRateZero").LongValue;

        if (GameUtils.randomPercent(zeroRate))
        {
            tile.Number = 0;
        }
        else if (GameUtils.randomPercent(fourRate) && EmptyTiles.Count > 3)
        {
            tile.Number = 4;
        }
        else
        {
            tile.Number = 2;
        }
    }
    
    /// <summary>
    /// A Max spawn gets number 0 and type Max. Otherwise a 2 or 4 is rolled as in classic mode, and
    /// the map's zero roll can still change a Number tile to 0.
    /// </summary>
    private void GenerateTileForMaxMode(TileBehaviour tile)
    {
        tile.TileType = TileType.Number;
        int fourRate = (int) FirebaseRemoteConfig.GetValue("spawnRateFour").LongValue;
        int maxRate = (int) FirebaseRemoteConfig.GetValue("spawnRateMax").LongValue;

        if (GameUtils.randomPercent(maxRate))
        {
            tile.TileType = TileType.Max;
            tile.Number = 0;
        }
        else if (GameUtils.randomPercent(fourRate) && EmptyTiles.Count > 3)
        {
            tile.Number = 4;
        }
        else
        {
            tile.Number = 2;
        }

        if (currentMap.generateZero && GameUtils.randomPercent(currentMap.zeroRate))
        {
            tile.Number = 0;
        }
    }

    /// <summary>
    /// Returns the smallest index whose value is at least number. 64 gives 5, 0 gives 0, and
    /// anything above 131072 gives the last index, 16.
    /// </summary>
    private int GetMaxIndexOfNumerArray(int number)
    {
        for (int i = 0; i < numberArray.Length; i++)
        {
            if (number <= numberArray[i])
            {
                return i;
            }
        }

        return numberArray.Length - 1;
    }

    /// <summary>
    /// When the countdown is at 0 or below the spawn is frozen, with a random power of two up to
    /// the current maximum. A maximum of 64 gives index 5, a random index 0–5 (2 to 64), and a new
    /// countdown of (5 + 1) * 2 = 12 moves. Otherwise a plain 2 or 4 is rolled. The map's zero roll
    /// applies to both cases.
    /// </summary>
    private void GenerateTileForFrozenMode(TileBehaviour tile)
    {
        int fourRate = (int) FirebaseRemoteConfig.GetValue("spawnRateFour").LongValue;

        int random = UnityEngine.Random.Range(0, 100);
        tile.TileType = TileType.Number;
        if (swipeTimeAfterMatchOneFrozenTile <= 0)
        {
            tile.TileType = TileType.Frozen;
            int maxNumber = GetMaxTileNumber();
            int indexMaxNumber = GetMaxIndexOfNumerArray(maxNumber);
            int randomIndex = UnityEngine.Random.Range(0, indexMaxNumber + 1);
            tile.Number = numberArray[randomIndex];
            swipeTimeAfterMatchOneFrozenTile = (indexMaxNumber + 1) * 2;
        }
        else
        {
            if (GameUtils.randomPercent(fourRate) && EmptyTiles.Count > 3)
            {
                tile.Number = 4;
            }
            else
            {
                tile.Number = 2;
            }
        }
        if (currentMap.generateZero && GameUtils.randomPercent(currentMap.zeroRate))
        {
            tile.Number = 0;
        }
    }

    /// <summary>
    /// Rolls an ordinary 2, 4 or 0 first. If no painter is on the board, the spawn becomes a
    /// painter right away when no Number tile already has the painter value, or else once
    /// stepInPainterMode reaches the remote-config threshold.
    /// </summary>
    private void GenerateTileForPainterMode(TileBehaviour tile)
    {
        int fourRate = (int) FirebaseRemoteConfig.GetValue("spawnRateFour").LongValue;

        int random = UnityEngine.Random.Range(0, 10);

        tile.TileType = TileType.Number;
        if (GameUtils.randomPercent(fourRate) && EmptyTiles.Count > 3)
        {
            tile.Number = 4;
        }
        else
        {
            tile.Number = 2;
        }
        if (currentMap.generateZero && GameUtils.randomPercent(currentMap.zeroRate))
        {
            tile.Number = 0;
        }
        
        if (!HasAnyTileInBoardWithType(TileType.Painter))
        {
            if (!HasAnyTileNumber(GameController.Instance.painterModeValue))
            {
                tile.TileType = TileType.Painter;
                tile.Number = GameController.Instance.painterModeValue;
                painterTile = tile;
            }
            else if (stepInPainterMode >= numOfStepForNewPainter)
            {
                tile.TileType = TileType.Painter;
                tile.Number = GameController.Instance.painterModeValue;
                painterTile = tile;
                stepInPainterMode = 0;
            }
        }
    }
    
    /// <summary>
    /// Rolls an ordinary 2, 4 or 0. While canGenerateNewUnicorn is raised, the first spawn only
    /// bumps the counter and the next one becomes a unicorn of 2.
    /// </summary>
    private void GenerateTileForUnicornMode(TileBehaviour tile)
    {
        int fourRate = (int) FirebaseRemoteConfig.GetValue("spawnRateFour").LongValue;

        int random = UnityEngine.Random.Range(0, 10);

        tile.TileType = TileType.Number;
        if (GameUtils.randomPercent(fourRate) && EmptyTiles.Count > 3)
        {
            tile.Number = 4;
        }
        else
        {
            tile.Number = 2;
        }
        if (currentMap.generateZero && GameUtils.randomPercent(currentMap.zeroRate))
        {
            tile.Number = 0;
        }

        if (canGenerateNewUnicorn)
        {
            if (numOfStepForNewUnicorn >= 1)
            {
                tile.TileType = TileType.UniCorn;
                tile.Number = 2;
                canGenerateNewUnicorn = false;
                numOfStepForNewUnicorn = 0;
            }
            else
            {
                numOfStepForNewUnicorn++;
            }
        }
    }
    
    /// <summary>
    /// A heart spawn gets number 0 at the remote-config heart rate; otherwise a 2 or 4 is rolled,
    /// and the map's zero roll can still set the number to 0.
    /// </summary>
    private void GenerateTileForHeartMode(TileBehaviour tile)
    {
        tile.TileType = TileType.Number;
        int fourRate = (int) FirebaseRemoteConfig.GetValue("spawnRateFour").LongValue;
        int heartRate = (int) FirebaseRemoteConfig.GetValue("spawnRateHeart").LongValue;
        
        if (GameUtils.randomPercent(heartRate))
        {
            tile.TileType = TileType.Heart;
            tile.Number = 0;
        }
        else if (GameUtils.randomPercent(fourRate) && EmptyTiles.Count > 3)
        {
            tile.Number = 4;
        }
        else
        {
            tile.Number = 2;
        }

        if (currentMap.generateZero && GameUtils.randomPercent(currentMap.zeroRate))
        {
            tile.Number = 0;
        }
    }
    
    /// <summary>
    /// Spawns one tile on a random free holder. It takes a pooled object, parents it under
    /// tileMovingHolder at the holder's position, links tile and holder both ways and lets the mode
    /// rule pick type and number. It then removes the holder from EmptyTiles and schedules an
    /// end-of-game check one frame later. With no free holder, or no pooled object, nothing spawns
    /// but EmptyTiles is still rebuilt.
    /// </summary>
    public void Generate()
    {
        if (EmptyTiles.Count > 0)
        {
            int randomId = UnityEngine.Random.Range(0, EmptyTiles.Count);
            GameObject tileObj = null;

            ObjectPoolManager.Instance.emptyTilePool.TryGetNextObject(EmptyTiles[randomId].tileHolder.position, Quaternion.identity, out tileObj);
            if (tileObj != null)
            {
                tileObj.transform.SetParent(tileMovingHolder);
                tileObj.transform.localScale = Vector3.one;
                tileObj.GetComponent<RectTransform>().position = EmptyTiles[randomId].tileHolder.position;
                TileBehaviour tile = tileObj.GetComponent<TileBehaviour>();
                tile.holder = EmptyTiles[randomId];
                EmptyTiles[randomId].tile = tile;
                // The mode rules read EmptyTiles.Count, so this holder must still be in the list
                // at this point; it is removed only afterwards.
                switch (gameMode)
                {
                    case GameMode.Classic:
                        GenerateTileForStandarMode(tile);
                        break;
                    case GameMode.Zero:
                        GenerateTileForZeroMode(tile);
                        break;
                    case GameMode.Max:
                        GenerateTileForMaxMode(tile);
                        break;
                    case GameMode.Frozen:
                        GenerateTileForFrozenMode(tile);
                        break;
                    case GameMode.Painter:
                        GenerateTileForPainterMode(tile);
                        break;
                    case GameMode.UniCorn:
                        GenerateTileForUnicornMode(tile);
                        break;
                    case GameMode.Heart:
                        GenerateTileForHeartMode(tile);
                        break;
                }
                tile.PlayerAppearAnimation();

                EmptyTiles.RemoveAt(randomId);
                // Checked a frame later, after the new tile is fully registered.
                StartCoroutine(CheckEndGameDelay());
                listAllTile.Add(tile);
            }
        }
        
        UpdateEmptyTiles();
        SortHolder();
    }

    /// <summary>
    /// Places a tile at a flat allHolder index; see the holder overload.
    /// </summary>
    public void Generate(TileType type, int number, int index)
    {
        Generate(type, number, allHolder[index]);
    }

    /// <summary>
    /// Places a tile of a given type and number. An occupied holder has its tile rewritten in
    /// place; a free one gets a new pooled tile. A painter placed this way becomes the painterTile.
    /// EmptyTiles is rebuilt afterwards, but sibling order is not.
    /// </summary>
    public void Generate(TileType type, int number, HolderBehaviour holder)
    {
        if (holder.tile != null)
        {
            holder.tile.TileType = type;
            holder.tile.Number = number;
        }
        else
        {
            GameObject tileObj = null;

            ObjectPoolManager.Instance.emptyTilePool.TryGetNextObject(holder.tileHolder.position, Quaternion.identity, out tileObj);
            if (tileObj != null)
            {
                tileObj.transform.SetParent(tileMovingHolder);
                tileObj.transform.localScale = Vector3.one;
                tileObj.GetComponent<RectTransform>().position = holder.tileHolder.position;
                TileBehaviour tile = tileObj.GetComponent<TileBehaviour>();
                tile.holder = holder;
                holder.tile = tile;

                holder.tile.TileType = type;
                holder.tile.Number = number;

                listAllTile.Add(tile);
                tile.PlayerAppearAnimation();
            }
        }

        if (type == TileType.Painter)
        {
            painterTile = holder.tile;
        }
        
        UpdateEmptyTiles();
    }

    /// <summary>
    /// Rebuilds EmptyTiles from every Normal holder without a tile, then refreshes the remover
    /// button, which depends on the tile count.
    /// </summary>
    public void UpdateEmptyTiles()
    {
        EmptyTiles.Clear();
        for (int i = 0; i < allHolder.Length; i++)
        {
            if (allHolder[i].tile == null && allHolder[i].holderType == HolderType.Normal)
            {
                EmptyTiles.Add(allHolder[i]);
            }
        }

        UpdateRemoveButtonStatus();
    }

    /// <summary>
    /// Puts tiles in allHolder order among their siblings; in Unity UI later siblings draw on top,
    /// so tiles at higher holder indices render above lower ones.
    /// </summary>
    private void SortHolder()
    {
        for (int i = 0; i < allHolder.Length; i++)
        {
            if (allHolder[i].tile != null)
            {
                allHolder[i].tile.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Left shifts every row segment toward index 0; Up does the same on columns, and Right and
    /// Down shift toward the segment's end.
    /// </summary>
    private void MoveLeft()
    {
        SortHolder();
        for (int h = 0; h < rows.Count; h++)
        {
            MoveOneLineUp(rows[h].list);
        }
    }

    private void MoveRight()
    {
        SortHolder();
        for (int h = 0; h < rows.Count; h++)
        {
            MoveOneLineDown(rows[h].list);
        }
    }

    private void MoveUp()
    {
        SortHolder();
        for (int v = 0; v < columns.Count; v++)
        {
            MoveOneLineUp(columns[v].list);
        }
    }

    private void MoveDown()
    {
        SortHolder();
        for (int v = 0; v < columns.Count; v++)
        {
            MoveOneLineDown(columns[v].list);
        }
    }

    /// <summary>
    /// Handles one swipe. It clears the per-move flags, shifts every segment, and only if something
    /// moved spawns a tile, saves a checkpoint unless a special tile merged, starts painting,
    /// checks crowns and updates the unicorn and painter counters. When nothing moved it only
    /// checks for game over.
    /// </summary>
    public void Move(MoveDirection md)
    {
        if (state != GameState.Playing)
        {
            return;
        }

        // Uses madeMove before it is reset, so the frozen countdown drops once for each earlier
        // move that changed the board.
        if (madeMove && gameMode == GameMode.Frozen)
        {
            swipeTimeAfterMatchOneFrozenTile--;
        }
        
        madeMove = false;
        hasUpgradeMaxTile = false;
        isPainted = false;
        canSetNewCheckPoin = true;
        switch (md)
        {
            case MoveDirection.Left:
                MoveLeft();
                break;
            case MoveDirection.Right:
                MoveRight();
                break;
            case MoveDirection.Up:
                MoveUp();
                break;
            case MoveDirection.Down:
                MoveDown();
                break;
        }

        if (madeMove)
        {
            UpdateEmptyTiles();
            // The spawn comes before the checkpoint, so the snapshot includes the new tile.
            Generate();

            if (canSetNewCheckPoin)
            {
                SaveCheckPoint();
            }

            if (hasUpgradeMaxTile)
            {
                SoundManager.Instance.PlayRandomMatchSound();
            }
            else
            {
                SoundManager.Instance.PlayRandomMatchSound();
            }

            if (isPainted)
            {
                PaintAllTile();
            }

            CheckCrownBonus();
            
            if (gameMode == GameMode.UniCorn)
            {
                // A new unicorn is allowed once no unicorn below the default 256 remains.
                if (!HaveAnyUnicornTileSmallThan())
                {
                    canGenerateNewUnicorn = true;
                }
            }
            else if (gameMode == GameMode.Painter)
            {
                if (!HasAnyTileInBoardWithType(TileType.Painter))
                {
                    stepInPainterMode++;
                }
                else
                {
                    stepInPainterMode = 0;
                }
            }
        }
        else
        {
            CheckEndGame();
        }
    }

    /// <summary>
    /// The remover power-up needs at least two non-frozen tiles; with one or none its button is
    /// disabled.
    /// </summary>
    public void UpdateRemoveButtonStatus()
    {
        int normalTileCount = 0;
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].TileType != TileType.Frozen)
            {
                normalTileCount++; 
            }
        }

        if (normalTileCount > 1)
        {
            GameController.Instance.gameUIController.EnableRemover();
        }
        else
        {
            GameController.Instance.gameUIController.DisableRemover();
        }
    }

    /// <summary>
    /// value is the 1-based crown number: its coin reward is listReward[value - 1], and the count
    /// is stored per map so the crown is not paid again.
    /// </summary>
    public void SetBonusCrown(int value)
    {
        hasUnlockNewCrown = true;
        PlayerDataManagement.Instance.currentData.coin += currentMap.listReward[value - 1].coinBonus;
        PlayerPrefs.SetInt(GameConts.DEFAULT_CROWN + currentMap.mapID, value);
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Needs at least three rewards. Starting from the saved crown count, every reward whose
    /// required tile the current maximum has reached is paid in order. With 1 crown saved,
    /// thresholds 64/128/256 and a maximum tile of 256, crowns 2 and 3 are both awarded.
    /// </summary>
    public void CheckCrownBonus()
    {
        if (currentMap.listReward.Count < 3)
            return;
        int number = GetMaxTileNumber();
        int crown = PlayerPrefs.GetInt(GameConts.DEFAULT_CROWN + currentMap.mapID, 0);
        for (int i = crown; i < currentMap.listReward.Count; i++)
        {
            if (number >= currentMap.listReward[i].requiredTileNumber)
            {
                SetBonusCrown(i+1);
            }
        }
    }

    /// <summary>
    /// Only plain Number tiles with value 0 count; Max and heart tiles also carry 0 but are
    /// excluded.
    /// </summary>
    public bool HasZeroTile()
    {
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].TileType == TileType.Number && listAllTile[i].Number == 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// When no move is left, any zero tiles fly off the board first to free space; game over comes
    /// only when there are none.
    /// </summary>
    public void CheckEndGame()
    {
        if (!CanMove())
        {
            if (HasZeroTile())
            {
                StartCoroutine(SetZeroFlyAway());
            }
            else
            {
                GameOver();
            }
        }
    }

    IEnumerator CheckEndGameDelay()
    {
        yield return new WaitForEndOfFrame();
        CheckEndGame();
    }

    /// <summary>
    /// Reparents the tile to the main game rect so it leaves the board, tweens it up to world (0,
    /// 10, 0) over 1.1 s and disables it at the end.
    /// </summary>
    void SetTileFlyAway(TileBehaviour tile)
    {
        SoundManager.Instance.PlaySound(SoundType.ZeroFly);
        tile.transform.DOScale(1f, 0.55f);
        tile.transform.SetParent(GameController.Instance.mainGameRect);
        tile.transform.DOMove(new Vector3(0, 10, 0), 1.1f).SetEase(Ease.InBack).OnComplete(
            () => { tile.Disable(); });   
    }
    
    /// <summary>
    /// Holds state at WaitForEffect and sends away every tile whose Number is 0, adding its holder
    /// to EmptyTiles and waiting 0.05 s between tiles. After 1.5 s play resumes. If no tile
    /// matched, play resumes and the game ends when still stuck.
    /// </summary>
    IEnumerator SetZeroFlyAway()
    {
        state = GameState.WaitForEffect;
        bool hasZero = false;
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].Number == 0)
            {
                EmptyTiles.Add(listAllTile[i].holder);
                SetTileFlyAway(listAllTile[i]);
                hasZero = true;
                yield return new WaitForSeconds(0.05f);
            }
        }

        if (hasZero)
        {
            yield return new WaitForSeconds(1.5f);
            state = GameState.Playing;
        }
        else
        {
            state = GameState.Playing;
            if (!CanMove())
            {
                GameOver();
            }
        }
    }
    
    /// <summary>
    /// Only these types can be absorbed into the tile before them; frozen and any other type return
    /// false.
    /// </summary>
    private bool IsTileCanMove(TileBehaviour tile)
    {
        switch (tile.TileType)
        {
            case TileType.Number:
            case TileType.Max:
            case TileType.Painter:
            case TileType.UniCorn:
            case TileType.Heart:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Shifts one segment toward index 0 in three phases: pair merges, sliding into gaps, then
    /// animation and scoring. Example [2, 2, 4, _]: the first 2 absorbs the second, the 4 slides
    /// left, giving [4, 4, _, _]. The new 4 does not merge again in the same move, because a merged
    /// pair skips past both tiles.
    /// </summary>
    private void MoveOneLineUp(List<HolderBehaviour> line)
    {
        List<TileBehaviour> cells = new List<TileBehaviour>();
        List<TileBehaviour> cellsToRemove = new List<TileBehaviour>();
        List<TileBehaviour> cellsToUpgrade = new List<TileBehaviour>();
        for (int h = 0; h < line.Count; h++)
        {
            if (line[h].tile != null)
            {
                cells.Add(line[h].tile);
            }
        }

        //Double the values
        for (int i = 0; i < cells.Count - 1; i++)
        {
            // The absorbed tile must be movable, so a frozen tile can absorb an equal tile behind
            // it but can never be absorbed. Two Max tiles always merge.
            if ((cells[i].Number == cells[i + 1].Number && IsTileCanMove(cells[i + 1])) ||
                (cells[i].TileType == TileType.Max && cells[i + 1].TileType == TileType.Max))
            {
                cellsToUpgrade.Add(cells[i]);
                cellsToRemove.Add(cells[i + 1]);
                i++;
                madeMove = true;
            }
        }

        // Absorbed tiles are unlinked from their holders before sliding, so those holders count as
        // gaps.
        for (int h = 0; h < line.Count; h++)
        {
            if (line[h].tile != null && cellsToRemove.Contains(line[h].tile))
            {
                line[h].tile = null;
            }
        }
        
        //Move to empty cells
        for (int i = 0; i < line.Count; i++)
        {
            // Each gap pulls in the next tile after it, but stops at a frozen tile, which never
            // slides and blocks tiles behind it from passing.
            if (line[i].tile == null)
            {
                for (int j = i + 1; j < line.Count; j++)
                {
                    if (line[j].tile != null)
                    {
                        if (line[j].tile.TileType == TileType.Frozen)
                        {
                            break;
                        }
                        var tempTile = line[j].tile;
                        line[j].tile = null;
                        line[i].tile = tempTile;
                        madeMove = true;
                        break;
                    }
                }
            }
        }
        
        //upgrade tile
        Action<TileBehaviour> action = (t) =>
        {
            t.UpgradeTileWithoutChangeNumber();
        };
        for (int i = 0; i < cellsToRemove.Count; i++)
        {
            // Absorbing a unicorn turns the surviving tile into a unicorn, and absorbing a painter
            // makes the survivor the painterTile.
            if (cellsToRemove[i].TileType == TileType.UniCorn)
            {
                cellsToUpgrade[i].TileType = TileType.UniCorn;
            }

            if (cellsToRemove[i].TileType == TileType.Painter)
            {
                painterTile = cellsToUpgrade[i];
            }
            
            // The absorbed tile animates into the survivor's holder, fading and growing, and when
            // done it is unlinked and disabled.
            cellsToUpgrade[i].holder.ResetPosition(cellsToRemove[i], tRes => {tRes.holder = null;
                    tRes.Disable();},
                (t) =>
                {
                    t.tileImage.DOFade(0.2f, 0.12f);
                    t.transform.DOScale(1.1f, 0.12f).SetEase(Ease.OutBack);
                });
        }

        // Marks painting and starts heart power for the merges; any unicorn, painter or heart on
        // either side of a merge cancels Move's checkpoint, because the effect saves one when it
        // finishes.
        for (int i = 0; i < cellsToRemove.Count; i++)
        {
            if (cellsToRemove[i].TileType == TileType.Painter || cellsToUpgrade[i].TileType == TileType.Painter)
            {
                isPainted = true;
            }

            if (cellsToUpgrade[i].TileType == TileType.Heart)
            {
                StartCoroutine(UsingHeartPower(cellsToUpgrade[i]));
            }
            
            if (cellsToUpgrade[i].TileType == TileType.UniCorn || cellsToUpgrade[i].TileType == TileType.Painter ||
                cellsToUpgrade[i].TileType == TileType.Heart)
            {
                canSetNewCheckPoin = false;
            }
            
            if (cellsToRemove[i].TileType == TileType.UniCorn || cellsToRemove[i].TileType == TileType.Painter ||
                cellsToRemove[i].TileType == TileType.Heart)
            {
                canSetNewCheckPoin = false;
            }
        }
        // Survivors snap to their holders; the score gains the survivor's number before
        // UpgradeTileNumberOnly runs, and the visual upgrade happens in the ResetPosition
        // callback.
        for (int i = 0; i < line.Count; i++)
        {
            if (line[i].tile != null)
            {
                if (cellsToUpgrade.Contains(line[i].tile))
                {
                    line[i].ResetPosition(null, action);
                    ScoreTracker.Instance.Score += line[i].tile.Number;
                    line[i].tile.UpgradeTileNumberOnly();
                }
                else
                {
                    line[i].ResetPosition();
                }
            }
        }

        // A merged tile at or above the cached maximum raises hasUpgradeMaxTile and refreshes the
        // cache.
        if (madeMove)
        {
            for (int i = 0; i < cellsToUpgrade.Count; i++)
            {
                if (cellsToUpgrade[i].Number >= currentMaxNumber)
                {
                    hasUpgradeMaxTile = true;
                    GetMaxTileNumber();
                }
            }
        }
    }

    /// <summary>
    /// Mirror of MoveOneLineUp toward the end of the segment: pairs are matched from the far end
    /// and the later tile survives. Example [4, 2, 2, _]: the last 2 absorbs the middle one, giving
    /// [4, _, 2, _], and sliding from the end gives [_, _, 4, 4].
    /// </summary>
    private void MoveOneLineDown(List<HolderBehaviour> line)
    {
        List<TileBehaviour> cells = new List<TileBehaviour>();
        List<TileBehaviour> cellsToRemove = new List<TileBehaviour>();
        List<TileBehaviour> cellsToUpgrade = new List<TileBehaviour>();
        for (int h = 0; h < line.Count; h++)
        {
            if (line[h].tile != null)
            {
                cells.Add(line[h].tile);
            }
        }

        //Double the values
        for (int i = cells.Count - 1; i > 0; i--)
        {
            if ((cells[i].Number == cells[i - 1].Number && IsTileCanMove(cells[i - 1])) ||
                (cells[i].TileType == TileType.Max && cells[i - 1].TileType == TileType.Max))
            {
                cellsToUpgrade.Add(cells[i]);
                cellsToRemove.Add(cells[i - 1]);
                i--;
                madeMove = true;
            }
        }

        for (int h = 0; h < line.Count; h++)
        {
            if (line[h].tile != null && cellsToRemove.Contains(line[h].tile))
            {
                line[h].tile = null;
            }
        }

        //Move to empty cells
        for (int i = line.Count - 1; i > 0; i--)
        {
            // Walks gaps from the end; index 0 is never a target because no tile lies before it.
            if (line[i].tile == null)
            {
                for (int j = i - 1; j >= 0; j--)
                {
                    if (line[j].tile != null)
                    {
                        if (line[j].tile.TileType == TileType.Frozen)
                        {
                            break;
                        }
                        var tempTile = line[j].tile;
                        line[j].tile = null;
                        line[i].tile = tempTile;
                        madeMove = true;
                        break;
                    }
                }
            }
        }
        
        //upgrade tile
        Action<TileBehaviour> action = (t) =>
        {
            t.UpgradeTileWithoutChangeNumber();
        };
        for (int i = 0; i < cellsToRemove.Count; i++)
        {
            if (cellsToRemove[i].TileType == TileType.UniCorn)
            {
                cellsToUpgrade[i].TileType = TileType.UniCorn;
            }

            if (cellsToRemove[i].TileType == TileType.Painter)
            {
                painterTile = cellsToUpgrade[i];
            }
            
            cellsToUpgrade[i].holder.ResetPosition(cellsToRemove[i], tRes => {tRes.holder = null;
                    tRes.Disable();},
                (t) =>
                {
                    t.tileImage.DOFade(0.2f, 0.12f);
                    t.transform.DOScale(1.1f, 0.12f).SetEase(Ease.OutBack);
                });
        }

        for (int i = 0; i < cellsToRemove.Count; i++)
        {
            if (cellsToRemove[i].TileType == TileType.Painter || cellsToUpgrade[i].TileType == TileType.Painter)
            {
                isPainted = true;
            }

            if (cellsToUpgrade[i].TileType == TileType.Heart)
            {
                StartCoroutine(UsingHeartPower(cellsToUpgrade[i]));
            }
            
            if (cellsToUpgrade[i].TileType == TileType.UniCorn || cellsToUpgrade[i].TileType == TileType.Painter ||
                cellsToUpgrade[i].TileType == TileType.Heart)
            {
                canSetNewCheckPoin = false;
            }
            
            if (cellsToRemove[i].TileType == TileType.UniCorn || cellsToRemove[i].TileType == TileType.Painter ||
                cellsToRemove[i].TileType == TileType.Heart)
            {
                canSetNewCheckPoin = false;
            }
        }
        for (int i = 0; i < line.Count; i++)
        {
            if (line[i].tile != null)
            {
                if (cellsToUpgrade.Contains(line[i].tile))
                {
                    line[i].ResetPosition(null, action);
                    ScoreTracker.Instance.Score += line[i].tile.Number;
                    line[i].tile.UpgradeTileNumberOnly();
                }
                else
                {
                    line[i].ResetPosition();
                }
            }
        }

        if (madeMove)
        {
            for (int i = 0; i < cellsToUpgrade.Count; i++)
            {
                if (cellsToUpgrade[i].Number >= currentMaxNumber)
                {
                    hasUpgradeMaxTile = true;
                    GetMaxTileNumber();
                }
            }
        }
    }

    #region Check point

    /// <summary>
    /// Skips saving when no move is possible. It keeps at most four snapshots: once four exist, the
    /// oldest is dropped and its TileProps go back to the pool. Each holder is recorded as a pooled
    /// or freshly copied TileProp, or null when empty, together with the score. Undo turns on at
    /// two snapshots, because the last one is always the current board.
    /// </summary>
    public void SaveCheckPoint()
    {
        if (!CanMove())
        {
            return;
        }

        List<TileProp> firstProp = null;
        if (listUndo.Count >= 4)
        {
            firstProp = listUndo[0];
        }
        if (listScoreHistory.Count >= 4)
        {
            listScoreHistory.RemoveAt(0);
        }
        
        if (firstProp != null)
        {
            for (int i = 0; i < firstProp.Count; i++)
            {
                if (firstProp[i] != null)
                {
                    tilePropPool.Add(firstProp[i]);
                }
            }
            listUndo.Remove(firstProp);
        }
        
        
        List<TileProp> recordProp = new List<TileProp>();
        for (int i = 0; i < allHolder.Length; i++)
        {
            if (allHolder[i].tile != null)
            {
                if (tilePropPool.Count > 0)
                {
                    TileProp tp = tilePropPool[tilePropPool.Count - 1];
                    tilePropPool.Remove(tp);
                    tp.type = allHolder[i].tile.TileType;
                    tp.number = allHolder[i].tile.Number;
                    recordProp.Add(tp);
                }
                else
                {
                    TileProp tp = new TileProp(allHolder[i].tile.tileProp);
                    recordProp.Add(tp);
                }
            }
            else
            {
                recordProp.Add(null);
            }
        }
        listUndo.Add(recordProp);
        listScoreHistory.Add(ScoreTracker.Instance.Score);

        if (listUndo.Count > 1)
        {
            GameController.Instance.gameUIController.EnableUndo();
        }
    }

    /// <summary>
    /// The last snapshot is the current board, so undo restores the second-to-last. With snapshots
    /// [A, B, C] and C on screen, both B and C are removed, the board is rebuilt from B, and
    /// SaveCheckPoint records B again, leaving [A, B].
    /// </summary>
    public void RestoreLastCheckPoint()
    {
        if (listUndo.Count <= 1)
        {
            return;
        }
        var recordProp = listUndo[listUndo.Count - 2];
        
        listUndo.RemoveAt(listUndo.Count - 1);
        listUndo.RemoveAt(listUndo.Count - 1);
        
        ScoreTracker.Instance.Score = listScoreHistory[listScoreHistory.Count - 2];

        listScoreHistory.RemoveAt(listScoreHistory.Count - 1);
        listScoreHistory.RemoveAt(listScoreHistory.Count - 1);

        for (int i = 0; i < allHolder.Length; i++)
        {
            if (allHolder[i].tile != null)
            {
                allHolder[i].tile.Disable();
            }
        }

        for (int i = 0; i < allHolder.Length; i++)
        {
            if (recordProp[i] != null)
            {
                Generate(recordProp[i].type, recordProp[i].number, allHolder[i]);
                // Generate copies type and number into the tile, so the restored TileProp can go
                // straight back to the pool.
                tilePropPool.Add(recordProp[i]);
            }
        }

        UpdateEmptyTiles();
        SortHolder();
        
        if (listUndo.Count > 1)
        {
            GameController.Instance.gameUIController.EnableUndo();
        }
        else
        {
            GameController.Instance.gameUIController.DisableUndo();
        }
        
        SaveCheckPoint();
    }

    /// <summary>
    /// True while any tile reports isMoving.
    /// </summary>
    private bool IsSomeTileMoving()
    {
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].isMoving)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Waits frame by frame until no tile is moving, then saves, so the snapshot does not catch
    /// tiles mid-animation.
    /// </summary>
    public IEnumerator SaveCheckPointDelay()
    {
        while (IsSomeTileMoving())
        {
            yield return null;
        }
        SaveCheckPoint();
    }
    
    #endregion

    #region PowerUp

    /// <summary>
    /// The doubler only applies below the current maximum. Frozen and unicorn tiles qualify at any
    /// smaller value, other tiles only when they are plain Number tiles above 0. With a maximum of
    /// 64, a 32 qualifies, but 64 and 0 do not.
    /// </summary>
    private bool CanUseX2(TileBehaviour tile)
    {
        int max = GetMaxTileNumber();
        
        if (tile.TileType == TileType.Frozen || tile.TileType == TileType.UniCorn)
        {
            return tile.Number < max;
        }
        else
        {
            return tile.TileType == TileType.Number && tile.Number > 0 && tile.Number < max;
        }
    }

    /// <summary>
    /// Makes qualifying tiles clickable and dims the rest.
    /// </summary>
    public void EnableClickTilesForDoublerPowerUp()
    {
        int max = GetMaxTileNumber();
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (CanUseX2(listAllTile[i]))
            {
                listAllTile[i].EnableClick();
            }
            else
            {
                listAllTile[i].DownLight();
            }
        }
    }

    /// <summary>
    /// Uses the same two-non-frozen-tile rule as the remover button, then makes every tile
    /// clickable, frozen ones included.
    /// </summary>
    public void EnableClickTiles()
    {
        int normalTileCount = 0;
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].TileType != TileType.Frozen)
            {
                normalTileCount++; 
            }
        }

        if (normalTileCount <= 1)
        {
            return;
        }
        for (int i = 0; i < listAllTile.Count; i++)
        {
            listAllTile[i].EnableClick();
        }
    }

    public void DisableClickTiles()
    {
        for (int i = 0; i < allHolder.Length; i++)
        {
            if (allHolder[i].tile != null)
            {
                allHolder[i].tile.DisableClick();
            }
        }
    }

    public void DisableUsingPowerUpAnim()
    {
        DisableClickTiles();
        GameController.Instance.HideHintTexts();
    }
    
    /// <summary>
    /// Ignored until powerUpDone is set unless forced, and ignored while the game is ending. It
    /// returns to Playing, clears the tile callback and selection, and checks for game over one
    /// second later.
    /// </summary>
    public void DisableUsingPowerUp(bool forceStop = false)
    {
        if (!powerUpDone && !forceStop)
        {
            return;
        }

        if (GameController.Instance.isEndGame)
        {
            return;
        }

        state = GameState.Playing;
        DisableClickTiles();
        GameController.Instance.tileCallback = null;
        GameController.Instance.HideHintTexts();
        GameController.Instance.currentPowerUpSelect = PowerUpType.None;
        AppManager.Instance.SafeRunAction(()=>{ CheckEndGame();}, 1f);
    }
    
    /// <summary>
    /// Same cleanup without touching state or checking for game over.
    /// </summary>
    public void DisableUsingPowerUpWithOutCheckEndGame()
    {
        DisableClickTiles();
        GameController.Instance.tileCallback = null;
        GameController.Instance.HideHintTexts();
        GameController.Instance.currentPowerUpSelect = PowerUpType.None;
    }

    #endregion

    #region Paint
    public bool HasAnyTileInBoardWithType(TileType type)
    {
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].TileType == type)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first painter found in listAllTile, or null.
    /// </summary>
    public TileBehaviour GetPainterTile()
    {
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].TileType == TileType.Painter)
            {
                return listAllTile[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Only plain Number tiles match, so a painter carrying the same value does not count.
    /// </summary>
    public bool HasAnyTileNumber(int value)
    {
        for (int i = 0; i < allHolder.Length; i++)
        {
            if (allHolder[i].tile != null)
            {
                if (allHolder[i].tile.TileType == TileType.Number && allHolder[i].tile.Number == value)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void PaintTile(TileBehaviour tile)
    {
        tile.Number = GameController.Instance.painterModeValue;
    }

    /// <summary>
    /// Holds state at WaitForEffect and paints every Number tile below the painter value, in
    /// shuffled order.
    /// </summary>
    public void PaintAllTile()
    {
        state = GameState.WaitForEffect;
        List<TileBehaviour> paintList = new List<TileBehaviour>();
        for (int i = 0; i < allHolder.Length; i++)
        {
            if (allHolder[i].tile != null && allHolder[i].tile.TileType == TileType.Number &&
                allHolder[i].tile.Number < GameController.Instance.painterModeValue)
            {
                paintList.Add(allHolder[i].tile);
            }
        }
        paintList.Shuffle();
        ShowPaintEffect(painterTile, paintList);
    }

    private void ShowPaintEffect(TileBehaviour painterTile, List<TileBehaviour> listPaintTile)
    {
        StartCoroutine(PaintEffect(painterTile, listPaintTile));
    }

    /// <summary>
    /// Paints one tile every 0.1 s, waits 1.5 s, then resumes play and saves the checkpoint that
    /// Move skipped.
    /// </summary>
    IEnumerator PaintEffect(TileBehaviour painterTile, List<TileBehaviour> listPaintTile)
    {
        for (int i = 0; i < listPaintTile.Count; i++)
        {
            yield return new WaitForSeconds(0.1f);
            PaintOneTile(painterTile, listPaintTile[i], null);
        }
        yield return new WaitForSeconds(0.1f);
        painterTile = null;
        
        yield return new WaitForSeconds(1.5f);
        state = GameState.Playing;
        SaveCheckPoint();
    }

    /// <summary>
    /// Does nothing without a painter tile. It fires a pooled projectile from just above the
    /// painter toward the target, plays the "painter_" + value animation, and sets the target's
    /// number when the projectile arrives.
    /// </summary>
    private void PaintOneTile(TileBehaviour painterTile, TileBehaviour upgradeTile, Action callback)
    {
        if (painterTile != null)
        {
            GameObject effectObj = null;
            Vector3 startPos = painterTile.transform.position;
            startPos.y += 0.2f;
            startPos.z = 0;
            Vector3 endPos = upgradeTile.transform.position;
            endPos.y += 0.5f;
            endPos.z = 0;
            ObjectPoolManager.Instance.painterEffectPool.TryGetNextObject(startPos, Quaternion.identity, out effectObj);
            if (effectObj != null)
            {
                var effectScript = effectObj.GetComponent<SpineAnimHelper>();
                effectScript.SetAnim("painter_" + painterTile.Number, false);
                float angle = GameUtils.GetAngleBetweenVector(startPos, endPos);
                effectObj.transform.eulerAngles = new Vector3(0, 0, angle - 90);
                effectObj.transform.localScale = Vector3.one * 0.25f;
                effectObj.transform.DOScale(0.5f, 0.25f);

                SoundManager.Instance.PlaySound(SoundType.PainterShoot);
                effectObj.transform.DOMove(endPos, 0.35f).SetEase(Ease.OutExpo).OnComplete(() =>
                {
                    effectObj.transform.DOScale(UnityEngine.Random.Range(0.55f, 0.8f), 0.15f).OnComplete(
                        () => { effectObj.SetActive(false); });
                    PaintTile(upgradeTile);
                });
            }
        }
    }

    #endregion

    #region Unicorn

    /// <summary>
    /// True when some unicorn is below number, 256 by default.
    /// </summary>
    public bool HaveAnyUnicornTileSmallThan(int number = 256)
    {
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].TileType == TileType.UniCorn && listAllTile[i].Number < number)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Holds state at WaitForEffect. When no count is given, it takes the number of targets from
    /// GameUtils.GetNumberOfLetter of the unicorn's value, then waits until every unicorn
    /// projectile has landed before saving and resuming play.
    /// </summary>
    public IEnumerator UsingUnicornPower(TileBehaviour tileUnicorn, int numOfLetter = 0)
    {
        state = GameState.WaitForEffect;
        yield return new WaitForSeconds(0.1f);
        
        if (numOfLetter == 0)
        {
            numOfLetter = GameUtils.GetNumberOfLetter(tileUnicorn.Number);
        }
        UpgradeTileByUnicorn(tileUnicorn, numOfLetter);
        while (countUnicornEffect > 0)
        {
            yield return null;
        }
        if (state != GameState.Playing)
        {
            SaveCheckPoint();
            state = GameState.Playing;
        }
    }

    /// <summary>
    /// Shuffles listAllTile and takes up to number targets from the front, capped at one fewer than
    /// the tile count. Each time the unicorn or the current maximum tile turns up, the bound grows
    /// by one so it is skipped without losing a slot. With 5 tiles, number 3 and the unicorn at
    /// index 1, indices 0, 2 and 3 are picked. With no target, play resumes after 0.5 s.
    /// </summary>
    public void UpgradeTileByUnicorn(TileBehaviour tileUnicorn, int number)
    {
        List<TileBehaviour> list = new List<TileBehaviour>();
        listAllTile.Shuffle();
        if (number >= listAllTile.Count)
        {
            number = listAllTile.Count - 1;
        }
        for (int i = 0; i < number && i < listAllTile.Count; i++)
        {
            if (listAllTile[i] == tileUnicorn || listAllTile[i] == GetMaxTile())
            {
                number++;
            }
            else
            {
                if (i < listAllTile.Count)
                {
                    list.Add(listAllTile[i]);
                }
            }
        }
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                UseUnicorn(tileUnicorn, list[i]);
            }
        }
        else
        {
            AppManager.Instance.SafeRunAction(() => { state = GameState.Playing; }, 0.5f);
        }
    }

    /// <summary>
    /// Finds the tile's holder index by linear search (0 if not found) and returns the largest
    /// number among the tile and its up, down, left and right neighbours in the full grid. A 4 with
    /// neighbours 2, 16 and 8 returns 16.
    /// </summary>
    public int CaculateNumberForUnicornUpgrading(TileBehaviour tile)
    {
        List<TileBehaviour> cells = new List<TileBehaviour>();
        
        HolderBehaviour holder = null;
        
        var nodeCenter = tile.holder;
        int indexTileArray = 0;
        for (int n = 0; n < allHolder.Length; n++)
        {
            if (allHolder[n] == nodeCenter)
            {
                indexTileArray = n;
                break;
            }
        }
        
        int rowTileIndex = indexTileArray / numOfCols;
        int colTileIndex = indexTileArray % numOfCols;
        
        if (rowTileIndex > 0)
        {
            holder = GetHolderFromArray(rowTileIndex - 1, colTileIndex);
            if (holder.tile != null)
            {
                cells.Add(holder.tile);
            }
        }
        
        if (rowTileIndex < numOfRows - 1)
        {
            holder = GetHolderFromArray(rowTileIndex + 1, colTileIndex);
            if (holder.tile != null)
            {
                cells.Add(holder.tile);
            }
        }
        
        if (colTileIndex > 0)
        {
            holder = GetHolderFromArray(rowTileIndex, colTileIndex - 1);
            if (holder.tile != null)
            {
                cells.Add(holder.tile);
            }
        }
        
        if (colTileIndex < numOfCols - 1)
        {
            holder = GetHolderFromArray(rowTileIndex, colTileIndex + 1);
            if (holder.tile != null)
            {
                cells.Add(holder.tile);
            }
        }

        int maxNumber = tile.Number;
        for (int a = 0; a < cells.Count; a++)
        {
            if (cells[a].Number > maxNumber)
            {
                maxNumber = cells[a].Number;
            }
        }

        return maxNumber;
    }

    /// <summary>
    /// Flies a unicorn projectile to the tile and upgrades it on arrival. A tile already at least
    /// as large as its neighbours is doubled (frozen and unicorn directly, others through
    /// UpGradeTile). Otherwise it jumps to a random power above its own, up to the neighbour
    /// maximum: a 4 beside a 32 picks from 8, 16 or 32, and the score gains half the new value.
    /// </summary>
    private void UseUnicorn(TileBehaviour tileUnicorn, TileBehaviour tile)
    {
        if (tile == tileUnicorn)
        {
            return;
        }
        int maxNumber = CaculateNumberForUnicornUpgrading(tile);
        
        ShowUnicornEffect(tileUnicorn, tile,() =>
        {
            if (maxNumber == tile.Number)
            {
                if (tile.TileType == TileType.Frozen)
                {
                    tile.Number *= 2;
                    ScoreTracker.Instance.Score += tile.Number / 2;
                }
                else
                {
                    ScoreTracker.Instance.Score += tile.Number;
                    if (tile.TileType != TileType.UniCorn)
                    {
                        tile.UpGradeTile();
                    }
                    else
                    {
                        tile.Number *= 2;
                    }
                }
            }
            else
            {
                int currentTileNumIndex = 0;
                int maxtileNumIndex = 0;
                for (int a = 0; a < numberArray.Length; a++)
                {
                    if (numberArray[a] == tile.Number)
                    {
                        currentTileNumIndex = a;
                    }
                    if (numberArray[a] == maxNumber)
                    {
                        maxtileNumIndex = a;
                    }
                }
                if (tile.TileType == TileType.Frozen)
                {
                    tile.Number = numberArray[UnityEngine.Random.Range(currentTileNumIndex + 1, maxtileNumIndex + 1)];
                    ScoreTracker.Instance.Score += tile.Number / 2;
                }
                else if (currentTileNumIndex == 0 || maxtileNumIndex == 0 || currentTileNumIndex == maxtileNumIndex)
                {
                    ScoreTracker.Instance.Score += tile.Number;
                    if (tile.TileType != TileType.UniCorn)
                    {
                        tile.UpGradeTile();
                    }
                    else
                    {
                        tile.Number *= 2;
                    }
                }
                else
                {
                    tile.Number = numberArray[UnityEngine.Random.Range(currentTileNumIndex + 1, maxtileNumIndex + 1)];
                    ScoreTracker.Instance.Score += tile.Number / 2;
                }
            }

            // A unicorn that was upgraded and is still at most 65536 fires its own power at one
            // target, chaining the effect.
            if (tile.TileType == TileType.UniCorn && tile.Number <= 65536)
            {
                StartCoroutine(UsingUnicornPower(tile, 1));
            }
        });
    }
    /// <summary>
    /// Unicorn projectiles still in flight; UsingUnicornPower waits for this to reach 0.
    /// </summary>
    int countUnicornEffect = 0;
    private void ShowUnicornEffect(TileBehaviour unicornTile, TileBehaviour upgradeTile, Action callback)
    {
        StartCoroutine(UnicornEffect(unicornTile, upgradeTile, callback));
    }
    
    /// <summary>
    /// Holds state at WaitForEffect and sends a pooled projectile over 0.8 s. The callback runs
    /// after 0.7 s whether or not a projectile could be taken from the pool.
    /// </summary>
    IEnumerator UnicornEffect(TileBehaviour unicornTile, TileBehaviour upgradeTile, Action callback)
    {
        state = GameState.WaitForEffect;
        if (unicornTile != null)
        {
            GameObject effectObj = null;
            Vector3 startPos = unicornTile.transform.position;
            startPos.y += 1f;
            startPos.z = 0;
            Vector3 endPos = upgradeTile.transform.position;
            endPos.y += 0.5f;
            endPos.z = 0;
            ObjectPoolManager.Instance.unicornEffectPool.TryGetNextObject(startPos, Quaternion.identity, out effectObj);
            if (effectObj != null)
            {
                countUnicornEffect++;
                var effectScript = effectObj.GetComponent<SpineAnimHelper>();
                effectScript.SetAnim("unicorn_fly", false);
                float angle = GameUtils.GetAngleBetweenVector(startPos, endPos);
                effectObj.transform.eulerAngles = new Vector3(0, 0, angle - 90);

                SoundManager.Instance.PlaySound(SoundType.UnicornShoot);
                effectObj.transform.DOMove(endPos, 0.8f).SetEase(Ease.OutExpo).OnComplete(() =>
                {
                    countUnicornEffect--;
                    effectObj.transform.DOScale(0.5f, 0.3f).OnComplete(() => { effectObj.SetActive(false); });
                });
            }
        }

        yield return new WaitForSeconds(0.7f); // time effect
        if (callback != null)
        {
            callback.Invoke();
        }
    }

    /// <summary>
    /// Returns the first unicorn found, or null.
    /// </summary>
    public TileBehaviour GetUnicornTile()
    {
        for (int i = 0; i < listAllTile.Count; i++)
        {
            if (listAllTile[i].TileType == TileType.UniCorn)
            {
                return listAllTile[i];
            }
        }

        return null;
    }

    #endregion

    #region Heart

    /// <summary>
    /// Started when a merge leaves a heart tile. It cancels the move's checkpoint, holds state at
    /// WaitForEffect and picks a pair after 0.1 s.
    /// </summary>
    private IEnumerator UsingHeartPower(TileBehaviour heartTile)
    {
        canSetNewCheckPoin = false;
        state = GameState.WaitForEffect;
        yield return new WaitForSeconds(0.1f);
        ChoseTileForUsingHeart(heartTile);
    }

    /// <summary>
    /// Looks at the tile's four orthogonal neighbours in shuffled order and returns the first plain
    /// Number tile, or null.
    /// </summary>
    public TileBehaviour CaculateNumberForHeartUpgrading(TileBehaviour tile)
    {
        List<TileBehaviour> cells = new List<TileBehaviour>();
        
        HolderBehaviour holder = null;
        
        var nodeCenter = tile.holder;
        int indexTileArray = 0;
        for (int n = 0; n < allHolder.Length; n++)
        {
            if (allHolder[n] == nodeCenter)
            {
                indexTileArray = n;
                break;
            }
        }
        
        int rowTileIndex = indexTileArray / numOfCols;
        int colTileIndex = indexTileArray % numOfCols;
        
        if (rowTileIndex > 0)
        {
            holder = GetHolderFromArray(rowTileIndex - 1, colTileIndex);
            if (holder.tile != null)
            {
                cells.Add(holder.tile);
            }
        }
        
        if (rowTileIndex < numOfRows - 1)
        {
            holder = GetHolderFromArray(rowTileIndex + 1, colTileIndex);
            if (holder.tile != null)
            {
                cells.Add(holder.tile);
            }
        }
        
        if (colTileIndex > 0)
        {
            holder = GetHolderFromArray(rowTileIndex, colTileIndex - 1);
            if (holder.tile != null)
            {
                cells.Add(holder.tile);
            }
        }
        
        if (colTileIndex < numOfCols - 1)
        {
            holder = GetHolderFromArray(rowTileIndex, colTileIndex + 1);
            if (holder.tile != null)
            {
                cells.Add(holder.tile);
            }
        }

        cells.Shuffle();
        for (int a = 0; a < cells.Count; a++)
        {
            if (cells[a].TileType == TileType.Number)
            {
                return cells[a];
            }
        }

        return null;
    }

    /// <summary>
    /// Up to 10 attempts: shuffle, take the first Number tile, and look for a Number neighbour of
    /// it. The result can be a lone tile or no tile at all, which the effect and upgrade handle.
    /// </summary>
    public void ChoseTileForUsingHeart(TileBehaviour heartTile)
    {
        TileBehaviour tile1 = null;
        TileBehaviour tile2 = null;
        int count = 0;
        while (tile2 == null && count < 10)
        {
            count++;
            listAllTile.Shuffle();
            for (int i = 0; i < listAllTile.Count; i++)
            {
                if (listAllTile[i].TileType == TileType.Number)
                {
                    tile1 = listAllTile[i];
                    break;
                }
            }

            tile2 = tile1 == null ? null : CaculateNumberForHeartUpgrading(tile1);
        }

        StartCoroutine(HeartEffect(heartTile, tile1, tile2));
    }

    /// <summary>
    /// The heart disappears and its effect flies to the midpoint of the pair, or toward (0, 7, 0)
    /// when no partner was found; with no first tile, no effect is shown. After 1.3 s the pair is
    /// upgraded, and 0.2 s later play resumes with a checkpoint.
    /// </summary>
    IEnumerator HeartEffect(TileBehaviour heartTile, TileBehaviour tile1, TileBehaviour tile2)
    {
        heartTile.PlayerDisappearAnimation();
        Vector3 endPos = new Vector3(0, 7, 0);
        if (tile1 != null)
        {
            GameObject effectObj = null;
            Vector3 startPos = heartTile.transform.position;
            startPos.y += 1f;
            startPos.z = 0;
            if (tile2 != null)
            {
                endPos = tile1.transform.position + tile2.transform.position;
                endPos /= 2f;
            }
            endPos.y += 0.5f;
            endPos.z = 0;
            ObjectPoolManager.Instance.heartEffectPool.TryGetNextObject(startPos, Quaternion.identity, out effectObj);
            if (effectObj != null)
            {
                var effectScript = effectObj.GetComponent<HeartEffectBehaviour>();
                effectScript.targetPosition = endPos;
                effectScript.StarHeartProgress();
            }
        }

        yield return new WaitForSeconds(1.3f);
        UpgradeTileByHeart(tile1, tile2);

        yield return new WaitForSeconds(0.2f);
        UpdateEmptyTiles();
        state = GameState.Playing;
        SaveCheckPoint();
    }

    /// <summary>
    /// Sends the heart effect to a holder and, after 1.3 s, creates a Number tile there with
    /// tile1's value, then resumes play.
    /// </summary>
    IEnumerator HeartFlyAway(TileBehaviour heartTile, TileBehaviour tile1, HolderBehaviour holder)
    {
        heartTile.PlayerDisappearAnimation();
        GameObject effectObj = null;
        Vector3 startPos = heartTile.transform.position;
        startPos.y += 1f;
        startPos.z = 0;
        
        Vector3 endPos = holder.transform.position;
        endPos.y += 0.5f;
        endPos.z = 0;
        ObjectPoolManager.Instance.heartEffectPool.TryGetNextObject(startPos, Quaternion.identity, out effectObj);
        if (effectObj != null)
        {
            var effectScript = effectObj.GetComponent<HeartEffectBehaviour>();
            effectScript.targetPosition = endPos;
            effectScript.StarHeartProgress();
        }

        yield return new WaitForSeconds(1.3f);
        
        CreateNewTileByHeart(holder, tile1.Number);

        yield return new WaitForSeconds(0.2f);
        UpdateEmptyTiles();
        state = GameState.Playing;
    }

    /// <summary>
    /// Sets both tiles to the larger value and adds the difference to the score; 4 and 16 both
    /// become 16 for +12. Equal tiles are doubled instead: 8 and 8 become 16 for +(16 - 8) * 2 =
    /// 16. Nothing happens unless both tiles exist.
    /// </summary>
    private void UpgradeTileByHeart(TileBehaviour tile1, TileBehaviour tile2)
    {
        if (tile1 == null || tile2 == null)
        {
            return;
        }
        int maxNumber = tile1.Number;
        if (tile1.Number < tile2.Number)
        {
            maxNumber = tile2.Number;
            ScoreTracker.Instance.Score += maxNumber - tile1.Number;
        }
        else if (tile1.Number > tile2.Number)
        {
            ScoreTracker.Instance.Score += maxNumber - tile2.Number;
        }


        if (tile1.Number == tile2.Number)
        {
            maxNumber *= 2;
            ScoreTracker.Instance.Score += (maxNumber - tile2.Number) * 2;
        }

        tile1.Number = maxNumber;
        tile2.Number = maxNumber;
        tile1.PlayMergeAnimation(1.25f, 0.12f);
        tile2.PlayMergeAnimation(1.25f, 0.12f);
        tile1.PlayExplodeEffect();
        tile2.PlayExplodeEffect();
    }

    private void CreateNewTileByHeart(HolderBehaviour holder, int number)
    {
        Generate(TileType.Number, number, holder);
    }

    #endregion

    /// <summary>
    /// A daily challenge shows its own title; otherwise the label shows the localized name of the
    /// game mode.
    /// </summary>
    public void UpdateNameModeLanguage()
    {
        if (currentMap.isDailyChallenge)
        {
            txtNameMode.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.TODAY_CHALLENGE);
        }
        else
        {
            switch (gameMode)
            {
                case GameMode.Classic:
                    txtNameMode.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.CLASSIC);
                    break;
                case GameMode.Zero:
                    txtNameMode.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.ZERO);
                    break;
                case GameMode.Max:
                    txtNameMode.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.MAXIMUM);
                    break;
                case GameMode.Frozen:
                    txtNameMode.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.FROZEN);
                    break;
                case GameMode.Painter:
                    txtNameMode.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.PAINTER);
                    break;
                case GameMode.UniCorn:
                    txtNameMode.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.UNICORN);
                    break;
                case GameMode.Heart:
                    txtNameMode.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.HEART);
                    break;
            }
        }
    }
}
