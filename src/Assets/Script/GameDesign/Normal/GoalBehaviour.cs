/*
 * Drives one goal slot: it shows the required tile, its crown, and a coin reward, and switches
 * between unfinished and finished looks. Setup sets the state without delay, while ShowFinishAnim
 * plays the change once, guarded by isFinish. The finish animation shows coinBonus, and that
 * visible coinBonus is what SetDoubleReward and ShowCoinEffect check before they act. The coin
 * effect spawns pooled coins that fly to a target and refresh the coin bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Data;
using System.Collections;

public class GoalBehaviour : MonoBehaviour
{
    [Header("UI")]
    public Image tileImg;
    public Image crownImg;
    public GameObject crownAndCoinGroup;
    public Text txtCoin;
    public Transform coinHolder;
    public Transform coinTarget;

    public Image tick;

    public GameObject coinBonus;
    public Text txtCoinBonus;

    [Space]
    public RectTransform slot;

    public Vector2 normalSize;
    public Vector2 finishSize;

    public bool isFinish;
    public int numberOfCoinBonus;

    void Start()
    {
    }

    void OnEnable()
    {
    }

    public void Setup(int require, int coin, bool isFinish)
    {
        numberOfCoinBonus = coin;
        this.isFinish = isFinish;
        tileImg.sprite = Singleton<TileSpriteManager>.Instance.GetTileSpriteByValue(require);
        tileImg.SetNativeSize();
        crownImg.enabled = true;
        // Enabled first and then turned off if no crown sprite exists for the required value.
        crownImg.sprite = Singleton<TileSpriteManager>.Instance.GetCrownSpriteByValue(require);
        crownImg.SetNativeSize();
        if (crownImg.sprite == null)
        {
            crownImg.enabled = false;
        }
        coinBonus.SetActive(false);
        txtCoin.text = coin.ToString();
        if (isFinish)
        {
            tick.gameObject.SetActive(true);
            tick.transform.localScale = Vector3.one;
            // A short 0.1 s resize puts an already-finished goal straight into its finished
            // layout.
            slot.DOSizeDelta(finishSize, 0.1f);
            crownAndCoinGroup.SetActive(false);
        }
        else
        {
            tick.gameObject.SetActive(false);
            // Scale zero keeps the tick hidden even if it is shown before a later animation scales
            // it up.
            tick.transform.localScale = Vector3.zero;
            slot.DOSizeDelta(normalSize, 0.1f);
            crownAndCoinGroup.SetActive(true);
        }
    }

    public void ShowFinishAnim()
    {
        // Stops the animation from replaying; a goal set up as finished never plays it.
        if (!isFinish)
        {
            isFinish = true;
            // The 1 s delay comes before the resize. The bonus label pops in only after the slot
            // has grown.
            slot.DOSizeDelta(finishSize, 0.3f).SetDelay(1).OnComplete(() =>
            {
                crownAndCoinGroup.SetActive(false);
                coinBonus.transform.localScale = Vector3.zero;
                coinBonus.SetActive(true);
                coinBonus.transform.DOScale(1, 0.25f);
                txtCoinBonus.text = string.Format("+{0}", numberOfCoinBonus);
            });
        }
    }

    public void SetDoubleReward()
    {
        if (coinBonus.activeSelf)
        {
            txtCoinBonus.text = string.Format("+{0}", numberOfCoinBonus * 2);
            // Adds one extra numberOfCoinBonus. For example, a bonus of 30 makes the label read
            // +60 while this call adds 30 coins.
            Singleton<PlayerDataManagement>.Instance.currentData.coin += numberOfCoinBonus;
        }
    }

    public void ShowCoinEffect()
    {
        if (coinBonus.activeSelf)
        {
            // Five coins are sent to coinTarget, and only once the bonus is visible.
            ShowCoinEffect(5, coinTarget.position);
        }
    }

    public void ShowCoinEffect(int num, Vector3 target)
    {
        StartCoroutine(CoinEffect(num, target));
    }

    IEnumerator CoinEffect(int num, Vector3 target)
    {
        WaitForSeconds timeDelay = new WaitForSeconds(0.05f);

        // Coins are spawned 0.05 s apart, and the wait also follows a coin the pool could not
        // supply, so 5 coins take about 0.25 s to start.
        for (int i = 0; i < num; i++)
        {
            GameObject go = null;
            Singleton<ObjectPoolManager>.Instance.coinEffectPool.TryGetNextObject(coinHolder.position, Quaternion.identity, out go);
            if (go != null)
            {
                // The sound is delayed 0.5 s, which matches the shortest flight time.
                Singleton<AppManager>.Instance.SafeRunAction(() =>
                {
                    Singleton<SoundManager>.Instance.PlaySound(SoundType.EarnCoin);
                }, 0.5f);
                // Each coin flies for a random 0.5 to 0.8 s, then is deactivated and the coin bar
                // is refreshed.
                go.transform.DOMove(target, Random.Range(0.5f, 0.8f)).OnComplete(() =>
                {
                    go.SetActive(false);
                    Singleton<GameController>.Instance.coinBarBehaviour.UpdateCoin();
                });
            }
            yield return timeDelay;
        }
    }
}
