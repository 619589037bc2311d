/*
 * App-wide helpers on the AppManager singleton. Delayed actions and the coin effect run as
 * coroutines on this object, so deactivating or destroying it stops them. Each pooled coin flies
 * to end; on arrival it hides, plays the earn-coin sound and refreshes every CoinBarBehaviour.
 * CustomApplicationQuit saves player data and PlayerPrefs first.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class AppManager : Singleton<AppManager>
{
    public bool isOpenGameFromMapEditor;
    public MapSetting currentMapEdit;

    public void SafeRunAction(Action action, float delay)
    {
        StartCoroutine(RunAfter(action, delay));
    }

    private IEnumerator RunAfter(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (action != null)
        {
            action();
        }
    }

    public void CheckInternetConnection(Action<bool> callback)
    {
        // Reports only whether the device has a network route, and runs the callback before
        // returning.
        callback(Application.internetReachability != NetworkReachability.NotReachable);
    }

    public void ShowCoinEffect(int count, Vector3 start, Vector3 end)
    {
        StartCoroutine(CoinEffect(count, start, end));
    }

    private IEnumerator CoinEffect(int count, Vector3 start, Vector3 end)
    {
        WaitForSeconds timeDelay = new WaitForSeconds(0.05f);
        for (int i = 0; i < count; i++)
        {
            GameObject go = null;
            Singleton<ObjectPoolManager>.Instance.coinEffectPool.TryGetNextObject(start, Quaternion.identity, out go);
            // If the pool gives no object, that coin is skipped but the wait still runs. Coins
            // start 0.05 s apart, so 10 coins take 0.5 s to launch, each flying for 0.5–0.8 s.
            if (go != null)
            {
                go.transform.DOMove(end, UnityEngine.Random.Range(0.5f, 0.8f)).OnComplete(() =>
                {
                    go.SetActive(false);
                    Singleton<SoundManager>.Instance.PlaySound(SoundType.EarnCoin);
                    foreach (var coinBar in FindObjectsOfType<CoinBarBehaviour>())
                    {
                        coinBar.UpdateCoin();
                    }
                });
            }
            yield return timeDelay;
        }
    }

    public void CustomApplicationQuit()
    {
        Singleton<PlayerDataManagement>.Instance.Save();
        PlayerPrefs.Save();
        Application.Quit();
    }
}
