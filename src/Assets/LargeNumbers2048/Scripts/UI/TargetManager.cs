/*
 * Runs the goal panel for one map. SetupGoals reads the map's saved crown count from PlayerPrefs
 * and sets up each goal, marking the ones already earned. Show slides the panel in; when
 * autoEnableSkip is true it swaps to the skip and double-reward buttons and replays the finish
 * animation of earned goals. Skip, or a watched rewarded video, plays each goal's coin effect in
 * turn and then Hide slides the panel out and runs the stored callback once. SetupGoals must run
 * first, since it sets currentMapId and the numOfCrown snapshot that UpdateGoals and HasNewGoal
 * use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TargetManager : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public RectTransform moveObject;
    public int disappearPos;
    public int appearPos;
    [Space]
    public CanvasGroup topGroup;
    public UIMovementController titleGroup;
    [Space]
    public int numOfCrown;
    public GoalBehaviour[] goals;
    [Space]
    public Button btnPlay;
    public Button btnSkip;
    public Button btnX2Reward;
    public Text txtTargetInfo;
    public Action callback;
    bool canSkip = false;
    string currentMapId;

    void Start()
    {
       
    }
    public void SetupGoals(MapSetting map)
    {
        currentMapId = map.mapID;
        canSkip = false;
        numOfCrown = PlayerPrefs.GetInt(GameConts.DEFAULT_CROWN + map.mapID, 0);

        for (int i = 0; i < goals.Length; i++)
        {
            // listReward is read by goal index, so it needs at least goals.Length entries; with
            // numOfCrown 2, goals 0 and 1 start marked as done.
            goals[i].Setup(map.listReward[i].requiredTileNumber, map.listReward[i].coinBonus, i < numOfCrown);
        }
    }
    public void UpdateGoals()
    {
        // Refreshing the snapshot here means HasNewGoal returns false afterwards until the saved
        // count rises again.
        numOfCrown = PlayerPrefs.GetInt(GameConts.DEFAULT_CROWN + currentMapId, 0);
        for (int i = 0; i < goals.Length; i++)
        {

            if (i < numOfCrown)
            {
                goals[i].ShowFinishAnim();
            }

        }
    }
    public void ResetGoals(string id)
    {
        PlayerPrefs.SetInt(GameConts.DEFAULT_CROWN + id, 0);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// True only when the saved count has grown past the last snapshot, e.g. snapshot 1 and saved 2
    /// gives true.
    /// </summary>
    public bool HasNewGoal()
    {
        int now = PlayerPrefs.GetInt(GameConts.DEFAULT_CROWN + currentMapId, 0);
        if (now > numOfCrown)
        {
            return true;
        }
        return false;
    }
    void EnableSkip()
    {
        canSkip = true;
    }

    public void Show(Action action, bool autoEnableSkip = true)
    {
        canSkip = false;
        callback = action;
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        // Both buttons are set interactable again because the skip and double-reward handlers turn
        // them off during the previous showing.
        btnSkip.interactable = true;
        btnX2Reward.interactable = true;
        btnSkip.gameObject.SetActive(false);
        btnX2Reward.gameObject.SetActive(false);
        btnPlay.gameObject.SetActive(true);
        txtTargetInfo.gameObject.SetActive(true);

        moveObject.DOAnchorPosY(appearPos, 0.3f);
        // When false, the panel stays on the Play button and the target text.
        if (autoEnableSkip)
        {
            {
                txtTargetInfo.gameObject.SetActive(false);
                topGroup.DOFade(0, 0.3f);
                titleGroup.Show();
                btnPlay.gameObject.SetActive(false);
                btnSkip.gameObject.SetActive(true);
                btnX2Reward.gameObject.SetActive(AdsManager.Instance.IsVideoReady());
                UpdateGoals();
            }
        }
    }
    public void Hide()
    {
        canSkip = false;
        // The callback runs, and the panel is reset, only once the slide-out tween completes; the
        // callback is cleared so it fires once.
        moveObject.DOAnchorPosY(disappearPos, 0.3f).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
            callback = null;
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            btnPlay.gameObject.SetActive(true);
            btnSkip.gameObject.SetActive(false);
            btnX2Reward.gameObject.SetActive(false);
        });
        topGroup.DOFade(1, 0.3f);
        titleGroup.Hide();
    }
    public void OnClickSkip()
    {
        btnSkip.interactable = false;
        btnX2Reward.interactable = false;
        topGroup.DOFade(0, 0.3f);
        titleGroup.Show();
        StartCoroutine(ShowCoinEffectProgress());
    }
    public void OnClickDoubleReward()
    {
        // The buttons are locked only after the video's callback fires, so closing the ad without
        // that callback leaves them usable.
        AdsManager.Instance.ShowRewardBasedVideo(() =>
        {
            btnSkip.interactable = false;
            btnX2Reward.interactable = false;
            StartCoroutine(DoubleRewardProgress());
        });
    }
    /// <summary>
    /// Goals are revealed 0.1 s apart, then a 1.5 s pause precedes Hide; with 3 goals that is about
    /// 1.8 s in total.
    /// </summary>
    IEnumerator ShowCoinEffectProgress()
    {
        for (int i = 0; i < goals.Length; i++)
        {
            yield return new WaitForSeconds(0.1f);
            goals[i].ShowCoinEffect();
        }
        yield return new WaitForSeconds(1.5f);
        Hide();
    }

    IEnumerator DoubleRewardProgress()
    {
        for (int i = 0; i < goals.Length; i++)
        {
            goals[i].SetDoubleReward();
            yield return new WaitForSeconds(0.15f);
        }
        // Yielding the nested coroutine runs the coin effects to the end, so Hide follows the
        // doubled rewards.
        yield return ShowCoinEffectProgress();
    }

}
