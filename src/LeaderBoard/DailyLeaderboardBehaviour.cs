/*
 * Shows today's and yesterday's daily high-score rankings on a strip that slides between them,
 * filling pooled rank rows from Firebase queries. Awake builds both row pools, Start reports the
 * local score and prefetches yesterday, and OnShow reports again before reloading today's list and
 * counts. Results arrive through asynchronous callbacks, so UI fields are written whenever each
 * reply lands. The player's own today row is filled only when the day of the month matches the
 * challenge start.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

public class DailyLeaderboardBehaviour : MonoBehaviour
{
    public enum State{
        Yesterday,
        Today,
    }
    [Space]
    public State                  state = State.Today;

    public CanvasGroup            canvasGroup;
    public RankItemBehaviour      rankItemOfPlayer;
    public GameObject             line; 
    public RankItemBehaviour      rankPrefab;
    public List<RankItemBehaviour>allRankingItem;
    public Transform              rankHolder;
    public Text                   txtTopPlayer;
    public Text                   txtNoInternet;
    public List<PlayerInfo>       listPlayerInfoLeaderboardToday = new List<PlayerInfo>();
    [Space]
    [Header("Yesterday")]
    public RankItemBehaviour      rankItemOfPlayerYesterday;
    public GameObject             lineYesterday; 
    public List<RankItemBehaviour>allRankingItemYesterday;
    public Transform              rankHolderYesterday;

    public List<PlayerInfo>       listPlayerInfoLeaderboardYesterday = new List<PlayerInfo>();
    [Space]
    public TakePictureAndShare    takePictureAndShareBehaviour;
    public RectTransform          tellYourFriends;
    public RectTransform          moveObj;
    public int                    todayPosX;
    public int                    yesterdayPosX;
    public Image                  imgYesterdayButton;
    public Image                  imgTodayButton;
    [Space]
    public GameObject             leaderboardHolder;
    public Button                 btnConnectGoogle;
    public Button                 btnConnectApple;
    public Button                 btnShare;

    /// <summary>
    /// OnShow resets this, so the first switch to yesterday in each showing refetches its data.
    /// </summary>
    private bool                  loadYesterday = false;
    private bool                  isFetchTotalPlayer = false;
    /// <summary>
    /// Zero means not fetched yet: UpdateTotalPlayer retries while it is zero, and the tab handlers
    /// leave the header unchanged until it is set.
    /// </summary>
    private int                   totalPlayerOfYesterdayLeaderboard;
    private int                   totalPlayerOfTodayLeaderboard;

    /// <summary>
    /// Pre-instantiates LIMIT_DAILY_LEADERBOARD hidden rows per tab, so loads only toggle and
    /// refill them and longer lists are cut off.
    /// </summary>
    private void Awake() {
        for (int i = 0; i < GameConts.LIMIT_DAILY_LEADERBOARD; i++)
        {
            var obj = Instantiate(rankPrefab, rankHolder);
            allRankingItem.Add(obj);
            obj.gameObject.SetActive(false);
        }

        for (int i = 0; i < GameConts.LIMIT_DAILY_LEADERBOARD; i++)
        {
            var obj = Instantiate(rankPrefab, rankHolderYesterday);
            allRankingItemYesterday.Add(obj);
            obj.gameObject.SetActive(false);
        }

        // Starts as the loading text; Start swaps it to the no-internet text after one second, and
        // that text stays if no list ever arrives to hide it.
        txtNoInternet.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.LOADING);
    }

    private void Start() {
        UpdatePlayInfo();
        Invoke("ChangeTextStatus",1);
        LoadYesterdayLeaderboard();
    }

    public void OnShow()
    {
        OnClickToday();
        UpdateTotalPlayer();
        // Today's list is queried only after the high-score report succeeds, so the query runs
        // after the new score has been sent.
        UpdatePlayInfo(()=>{
            FirebaseManager.Instance.GetLeaderboard(GameConts.LIMIT_DAILY_LEADERBOARD,(listInfo)=>{
                listPlayerInfoLeaderboardToday = listInfo;
                Load(listInfo);
                UpdateRanking();
            });
        });
        GameTextManager.Instance.CheckFontForVN(txtNoInternet);
        GameTextManager.Instance.CheckFontForVN(txtTopPlayer);
        btnShare.interactable = true;
        loadYesterday = false;

        // The enabled flag reflects the last Load, because the new list arrives later. When a list
        // is shown, signed-out players get the list hidden, sharing disabled and the Google
        // connect button.
        if(!txtNoInternet.enabled)
        {
            if(Social.localUser.authenticated){
                leaderboardHolder.SetActive(true);
                btnConnectGoogle.gameObject.SetActive(false);
                btnConnectApple.gameObject.SetActive(false);
            }else{
                //disable share button
                btnShare.interactable = false;
                leaderboardHolder.SetActive(false);
                btnConnectGoogle.gameObject.SetActive(true);
            }
        }

        // A rank of 0 means no rank is known; ranks 1 to 10 trigger the tell-your-friends bubble.
        if(FirebaseManager.Instance.currentRanking <= 10 && FirebaseManager.Instance.currentRanking != 0){
            ShowTellFriend();
        }
        AnalyticManager.Instance.SetEventViewLeaderboard(FirebaseManager.Instance.currentRanking);
    }
    
    private void ChangeTextStatus(){
        txtNoInternet.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.NO_INTERNET_CONNECTION);
    }

    #region Data
    /// <summary>
    /// Max tile is copied only for a new high score on the challenge day, while the high score is
    /// always copied and reported, with success passed through. The day check compares only
    /// DateTime.Now.Day, so a start day of 5 matches the 5th of any month. On other days the player
    /// row shows its loading look.
    /// </summary>
    public void UpdatePlayInfo(System.Action success = null)
    {
        if(ScoreTracker.Instance.hasNewHighScore)
        {
            var today = System.DateTime.Now;
            if(today.Day == FirebaseManager.Instance.dayStartChallenge){
                //update max tile only when playing in challenge day
                int maxTile = GameController.Instance.currentGameManager.GetMaxTileNumber();
                PlayerDataManagement.Instance.currentData.playerInfo.maxTile = maxTile;
            }
        }
        PlayerDataManagement.Instance.currentData.playerInfo.highScore = ScoreTracker.Instance.HighScore;
        FirebaseManager.Instance.ReportHighScore(success);
        var day = System.DateTime.Now;
        if(day.Day == FirebaseManager.Instance.dayStartChallenge)
        {
            rankItemOfPlayer.Setup(PlayerDataManagement.Instance.currentData.playerInfo);
            UpdateRanking();
        }else
        {
            rankItemOfPlayer.Clear();
        }
    }

    /// <summary>
    /// The header shows the smaller of the limit and the total, then the total. For example, with a
    /// limit of 100 and 40 players it reads 40 and 40. On failure the header is hidden and the
    /// no-internet text is set.
    /// </summary>
    public void UpdateTotalPlayer(){
        if(isFetchTotalPlayer){
            return;
        }
        //get total player
        FirebaseManager.Instance.GetTotalPlayer((result)=>{
            totalPlayerOfTodayLeaderboard = (int)result; 
            txtTopPlayer.enabled = true;
            long showingNumber = GameConts.LIMIT_DAILY_LEADERBOARD;
            if(result < showingNumber)
            {
                showingNumber = result;
            }
            txtTopPlayer.text = string.Format(GameTextManager.Instance.LoadTextFromId(TEXT_ID.TOP_PLAYER), showingNumber, result);
        },()=>
        {
            txtTopPlayer.enabled = false;
            txtNoInternet.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.NO_INTERNET_CONNECTION);
        });
        //get total yesterday player
        if(totalPlayerOfYesterdayLeaderboard == 0){
            FirebaseManager.Instance.GetTotalPlayer((result)=>{
                totalPlayerOfYesterdayLeaderboard = (int)result;
            },null,FirebaseManager.Instance.GetLeaderboardDatabasePathOfYesterDay());
        }
    }

    /// <summary>
    /// Runs only on the challenge day. The rank for the player's high score is stored on the player
    /// data, pushed through FirebaseManager.UpdateRanking, shown on the player row and cached as
    /// currentRanking. A rank within the limit reloads today's list through GameController's
    /// dailyLeaderboard.
    /// </summary>
    public void UpdateRanking(){
        var day = System.DateTime.Now;
        if(day.Day != FirebaseManager.Instance.dayStartChallenge){
            return;
        }
        FirebaseManager.Instance.GetRankingByHighScore(PlayerDataManagement.Instance.currentData.playerInfo.highScore,(rank)=>{
            PlayerDataManagement.Instance.currentData.playerInfo.rank = (int)rank;
            FirebaseManager.Instance.UpdateRanking();
            rankItemOfPlayer.Setup(PlayerDataManagement.Instance.currentData.playerInfo, (int)rank);
            FirebaseManager.Instance.currentRanking = (int)rank;
            if(rank <= GameConts.LIMIT_DAILY_LEADERBOARD){
                FirebaseManager.Instance.GetLeaderboard(GameConts.LIMIT_DAILY_LEADERBOARD,(listInfo)=>{
                    listPlayerInfoLeaderboardToday = listInfo;
                    GameController.Instance.dailyLeaderboard.Load(listInfo);
                });
            }
        });
    }
    #endregion

    #region Leaderboad
    /// <summary>
    /// Hides every pooled row, then fills the first rows with ranks counting up from 1. An empty
    /// list reveals the no-internet text; any entry hides it.
    /// </summary>
    public void Load(List<PlayerInfo> listInfo)
    {
        for (int i = 0; i < allRankingItem.Count; i++)
        {
            allRankingItem[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < listInfo.Count; i++)
        {
            if(i < allRankingItem.Count){
                allRankingItem[i].gameObject.SetActive(true);
                allRankingItem[i].Setup(listInfo[i], i + 1);
            }
        }

        if(listInfo.Count == 0){
            txtNoInternet.enabled = true;
        }else{
            txtNoInternet.enabled = false;
        }
    }
    
    /// <summary>
    /// Same fill as Load for the yesterday pool, but the no-internet text is left alone.
    /// </summary>
    public void LoadLeaderboardForYesterday(List<PlayerInfo> listInfo){
        for (int i = 0; i < allRankingItemYesterday.Count; i++)
        {
            allRankingItemYesterday[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < listInfo.Count; i++)
        {
            if(i < allRankingItemYesterday.Count){
                allRankingItemYesterday[i].gameObject.SetActive(true);
                allRankingItemYesterday[i].Setup(listInfo[i], i + 1);
            }
        }
    }
    
    /// <summary>
    /// The player row and divider stay hidden until the player's entry is found in yesterday's
    /// data. The row is filled first without a rank, then again once the rank query returns. If
    /// there is no entry, the failure callback keeps both hidden. The top list is fetched in
    /// parallel.
    /// </summary>
    public void LoadYesterdayLeaderboard(){
        loadYesterday = true;
        rankItemOfPlayerYesterday.gameObject.SetActive(false);
        lineYesterday.SetActive(false);
        //find the ranking data base path
        string dataPath = FirebaseManager.Instance.GetLeaderboardDatabasePathOfYesterDay();
        FirebaseManager.Instance.GetPlayerInfo(dataPath,PlayerDataManagement.Instance.currentData.playerInfo.id,info => {
            rankItemOfPlayerYesterday.gameObject.SetActive(true);
            lineYesterday.SetActive(true);
            rankItemOfPlayerYesterday.Setup(info);
            FirebaseManager.Instance.GetRankingByHighScore(info.highScore,(rank)=>{
                rankItemOfPlayerYesterday.Setup(info, (int) rank);    
            },null,dataPath);
        },()=>{
            rankItemOfPlayerYesterday.gameObject.SetActive(false);
            lineYesterday.SetActive(false);
        });

        FirebaseManager.Instance.GetLeaderboard(GameConts.LIMIT_DAILY_LEADERBOARD,(listInfo)=>{
            listPlayerInfoLeaderboardYesterday = listInfo;
            LoadLeaderboardForYesterday(listInfo);
        },null,dataPath);
    }
    
    /// <summary>
    /// Both tweens are queued at once with delays counted from now: the bubble grows over 0.3 s
    /// after 1.5 s and shrinks back after 4.5 s.
    /// </summary>
    public void ShowTellFriend(){
        if(!leaderboardHolder.activeSelf){return;}
        tellYourFriends.DOScale(1,0.3f).SetDelay(1.5f);
        tellYourFriends.DOScale(0,0.3f).SetDelay(4.5f);
    }
    #endregion

    #region Button
    /// <summary>
    /// The panel hides only after the slide back to the game finishes; play resumes and an
    /// interstitial shows only if the game has not ended.
    /// </summary>
    public void OnClickResume(){
        SoundManager.Instance.PlayButtonSound();
        GameUIMovementManager.Instance.ShowGame(()=>{
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts= false;
            canvasGroup.interactable = false;
            if(!GameController.Instance.isEndGame){
                GameController.Instance.currentGameManager.state = GameState.Playing;
                AdsManager.Instance.ShowInterstitial();
            }
        });
    }

    public void OnClickShare(){
        SoundManager.Instance.PlayButtonSound();
        takePictureAndShareBehaviour.Share();
        AnalyticManager.Instance.SetEventShareLeaderboard();
    }

    /// <summary>
    /// The chosen tab's image fades out and the other fades in; the header switches to yesterday's
    /// counts only once that total has arrived.
    /// </summary>
    public void OnClickYesterday(){
        if(state == State.Yesterday)return;
        if(!loadYesterday){
            LoadYesterdayLeaderboard();
        }
        SoundManager.Instance.PlaySound(SoundType.Slide);
        moveObj.DOAnchorPosX(yesterdayPosX,0.25f).OnComplete(()=>state = State.Yesterday);
        imgYesterdayButton.DOFade(0,0.25f);
        imgTodayButton.DOFade(1,0.25f);
        if(totalPlayerOfYesterdayLeaderboard != 0){
            long showingNumber = GameConts.LIMIT_DAILY_LEADERBOARD;
            if(totalPlayerOfYesterdayLeaderboard < showingNumber)
            {
                showingNumber = totalPlayerOfYesterdayLeaderboard;
            }
            txtTopPlayer.text = string.Format(GameTextManager.Instance.LoadTextFromId(TEXT_ID.TOP_PLAYER), showingNumber, totalPlayerOfYesterdayLeaderboard);
        }
    }
    
    public void OnClickToday(){
        if(state == State.Today)return;
        SoundManager.Instance.PlaySound(SoundType.Slide);
        moveObj.DOAnchorPosX(todayPosX,0.25f).OnComplete(()=>state = State.Today);
        imgTodayButton.DOFade(0,0.25f);
        imgYesterdayButton.DOFade(1,0.25f);
        if(totalPlayerOfTodayLeaderboard != 0){
            long showingNumber = GameConts.LIMIT_DAILY_LEADERBOARD;
            if(totalPlayerOfTodayLeaderboard < showingNumber)
            {
                showingNumber = totalPlayerOfTodayLeaderboard;
            }
            txtTopPlayer.text = string.Format(GameTextManager.Instance.LoadTextFromId(TEXT_ID.TOP_PLAYER), showingNumber, totalPlayerOfTodayLeaderboard);
        }
    }

    /// <summary>
    /// On sign-in, reveals the list, hides both connect buttons, reports the high score again and
    /// re-enables sharing, then shows the bubble for a top-10 rank as OnShow does.
    /// </summary>
    public void OnClickLogin(){
        NativeLeaderboardController.Instance.SignIn(()=>{
            leaderboardHolder.SetActive(true);
            btnConnectGoogle.gameObject.SetActive(false);
            btnConnectApple.gameObject.SetActive(false);
            FirebaseManager.Instance.ReportHighScore();
            btnShare.interactable = true;
            if(FirebaseManager.Instance.currentRanking <= 10 && FirebaseManager.Instance.currentRanking != 0){
                ShowTellFriend();
            }
        });
    }
    #endregion
}
