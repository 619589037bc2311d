/*
 * Shows the tutorial panels for a game mode and records in PlayerPrefs which modes have already
 * had theirs shown, as one int per mode under FIRST_TIME_TUTORIAL plus the mode name. From a
 * MapSetting it collects the map's own mode, plus Frozen when any starting tile is frozen.
 * SetupTut must run before Show, because Show marks exactly the modes SetupTut stored. Show slides
 * the panel in and pauses the board; Hide slides it out and returns the board to Playing when the
 * slide ends.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{

    private const string DEFAULT_FIRT_TIME_TUT = "FIRST_TIME_TUTORIAL";

    public CanvasGroup canvasGroup;
    public RectTransform moveObject;
    public int disappearPos;
    public int appearPos;

    [Space()]
    public GameObject textSpecialRule;
    public GameObject classicTut;
    public GameObject classicTutMini;
    public GameObject heartTut;
    public GameObject frozenTut;
    public GameObject maxTut;
    public GameObject painterTut;
    public GameObject painter128Tut;
    public GameObject unicornTut;
    public GameObject zeroTut;
    public GameObject[] allTut;

    public GameObject holderOfOther;

    public Action onClose;

    /// <summary>
    /// Modes set up by the last SetupTut; Show marks these as seen.
    /// </summary>
    private List<GameMode> listCurrentMode = new List<GameMode>();
    /// <summary>
    /// Returns true only when every mode for the map has a stored flag other than 0. For example, a
    /// Classic map with one frozen tile checks Classic and Frozen, and if Frozen was never stored
    /// the result is false.
    /// </summary>
    public bool HasShowForFirstTime(MapSetting map)
    {
        List<GameMode> listMode = new List<GameMode>();
        listMode.Add(map.gameMode);
        for (int i = 0; i < map.listTileInit.Count; i++)
        {
            var type = map.listTileInit[i].type;
            switch (type)
            {
                case TileType.Number:
                case TileType.Max:
                case TileType.Painter:
                case TileType.UniCorn:
                case TileType.Heart:
                    break;
                case TileType.Frozen:
                    // Frozen is added once, however many frozen tiles the map has.
                    if (!listMode.Contains(GameMode.Frozen))
                        listMode.Add(GameMode.Frozen);
                    break;
            }

        }

        for (int i = 0; i < listMode.Count; i++)
        {
            var mode = listMode[i];
            int valueDefault = 0;
            int value = PlayerPrefs.GetInt(DEFAULT_FIRT_TIME_TUT + mode.ToString(), valueDefault);
            if (value == valueDefault)
                return false;
        }

        return true;
    }

    public bool HasShowForFirstTime(GameMode mode)
    {
        int valueDefault = 0;
        int value = PlayerPrefs.GetInt(DEFAULT_FIRT_TIME_TUT + mode.ToString(), valueDefault);
        // Only the exact value 1 counts here, while the map overload accepts any value other than
        // 0.
        if (value == 1)
            return true;

        return false;
    }

    public void SetShowForFirstTime(GameMode mode)
    {
        PlayerPrefs.SetInt(DEFAULT_FIRT_TIME_TUT + mode.ToString(), 1);
    }

    public void HideAllTut()
    {
        holderOfOther.SetActive(false);

        for (int i = 0; i < allTut.Length; i++)
        {
            allTut[i].SetActive(false);
        }
    }

    private void ShowTut(GameMode mode)
    {
        var painterValue = Singleton<GameController>.Instance.painterModeValue;
        // Enabled for every mode except Classic. With several modes, a later non-Classic mode
        // turns it back on, so [Classic, Frozen] ends with it showing.
        holderOfOther.SetActive(true);
        switch (mode)
        {
            case GameMode.Classic:
                holderOfOther.SetActive(false);
                classicTut.SetActive(true);
                break;
            case GameMode.Frozen:
                frozenTut.SetActive(true);
                break;
            case GameMode.Heart:
                heartTut.SetActive(true);
                break;
            case GameMode.Max:
                maxTut.SetActive(true);
                break;
            case GameMode.Painter:
                // A painter value of 128 picks a separate panel.
                if (painterValue == 128)
                    painter128Tut.SetActive(true);
                else
                    painterTut.SetActive(true);
                break;
            case GameMode.UniCorn:
                unicornTut.SetActive(true);
                break;
            case GameMode.Zero:
                zeroTut.SetActive(true);
                break;
        }
    }

    public void SetupTut(List<GameMode> listMode)
    {
        // Panels from an earlier setup are hidden first, since ShowTut only turns panels on.
        HideAllTut();
        listCurrentMode.Clear();
        for (int i = 0; i < listMode.Count; i++)
        {
            var gameMode = listMode[i];
            ShowTut(gameMode);
            listCurrentMode.Add(gameMode);
        }
    }

    public void SetupTut(MapSetting map)
    {
        List<GameMode> listMode = new List<GameMode>();
        listMode.Add(map.gameMode);
        for (int i = 0; i < map.listTileInit.Count; i++)
        {
            var type = map.listTileInit[i].type;
            switch (type)
            {
                case TileType.Number:
                case TileType.Max:
                case TileType.Painter:
                case TileType.UniCorn:
                case TileType.Heart:
                    break;
                case TileType.Frozen:
                    if (!listMode.Contains(GameMode.Frozen))
                        listMode.Add(GameMode.Frozen);
                    break;
            }
        }

        // Builds the same mode list that HasShowForFirstTime builds for the map.
        SetupTut(listMode);
    }

    public void ShowMiniClassicTut()
    {
        textSpecialRule.SetActive(false);
        classicTutMini.SetActive(true);
    }

    public void DisableMiniClassicTut()
    {
        textSpecialRule.SetActive(true);
        classicTutMini.SetActive(false);
    }

    public void Show(Action callback = null)
    {
        canvasGroup.alpha = 1f;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
        moveObject.DOAnchorPosX(appearPos, 0.25f).OnComplete(() =>
        {
            if (callback != null)
                callback.Invoke();
        });
        // The board is paused at once, not after the slide-in.
        Singleton<GameController>.Instance.currentGameManager.state = GameState.Paused;
        for (int i = 0; i < listCurrentMode.Count; i++)
        {
            if (!HasShowForFirstTime(listCurrentMode[i]))
            {
                // Modes count as seen when the tutorial opens, not when it closes.
                PlayerPrefs.SetInt(DEFAULT_FIRT_TIME_TUT + listCurrentMode[i].ToString(), 1);
            }
        }
    }

    public void Hide(Action callback = null)
    {
        moveObject.DOAnchorPosX(disappearPos, 0.25f).OnComplete(() =>
        {
            canvasGroup.alpha = 0f;
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
            // Play resumes only after the 0.25 s slide-out.
            Singleton<GameController>.Instance.currentGameManager.state = GameState.Playing;
        });

        // The callback runs right away, before the slide-out ends.
        if (callback != null)
            callback.Invoke();

        if (onClose != null)
        {
            onClose();
            // Cleared after one call so the handler fires for a single close only.
            onClose = null;
        }
    }
}
