/*
 * Runs the shop panel. Each time it is enabled it fills the price labels, colours each coin price
 * by whether the balance covers it, and enables the rewarded-video button only when the internet
 * check succeeds and a video is ready. The three power-up purchases share one flow: canClickButton
 * blocks repeat taps until the result dialog's OK callback, 10 of the power-up are granted, the
 * price is deducted and saved, then both coin bars, the price colours and analytics are updated.
 * Coin packs and combos go to IAPController, and the coin-pack taps first register a coin fly-in
 * effect as its success callback.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using DG.Tweening;

public class ShopController : MonoBehaviour
{
	#region Variables
	public CanvasGroup canvasGroup;
	public GameObject iconNormal;
	public GameObject iconArrow;

	[Space]
	public CoinBarBehaviour coinBar;
	public Transform coinTarget;
	public Transform coinPack;
	public Transform bigCoinPack;

	[Header("Prices")]
	public Color notEnoughColor;
	public int doublerPrice;
	public int removerPrice;
	public int undoPrice;
	public Text txtDoublerPrice;
	public Text txtRemoverPrice;
	public Text txtUndoPrice;

	[Space]
	public Text txtCoinPackPrice;
	public Text txtBigCoinPackPrice;

	[Space]
	public CanvasGroup btnWatchAds;

	/// <summary>
	/// Prefix for the PlayerPrefs key that counts reward videos watched per map ID.
	/// </summary>
	private const string DEFAULT_REWARD = "REWARD_ADS_";
	private const int MAX_VIDEO_CAN_WATCH = 1;

	private bool canClickButton = true;
	#endregion
	#region Behaviour Functions    
	private void OnEnable()
	{
		// Reset on each enable so the buy buttons start usable whenever the shop opens.
		canClickButton = true;
		iconNormal.SetActive(false);
		iconArrow.SetActive(true);

		txtDoublerPrice.text = doublerPrice.ToString();
		txtRemoverPrice.text = removerPrice.ToString();
		txtUndoPrice.text = undoPrice.ToString();

		// Coin pack prices come from IAPController's localized store strings, looked up by product
		// ID.
		txtCoinPackPrice.text = IAPController.Instance.localizePrices[IAPController.kProductID_CoinPack];
		txtBigCoinPackPrice.text = IAPController.Instance.localizePrices[IAPController.kProductID_BigCoinPack];


		UpdateTextPriceStatus();
		// Offline, the ad button is disabled and dimmed to 0.8 alpha; online, UpdateButtonState
		// decides from ad readiness.
		AppManager.Instance.CheckInternetConnection(success =>
		{
			if (success == true)
			{
				UpdateButtonState();
			}
			else
			{
				btnWatchAds.interactable = false;
				btnWatchAds.alpha = 0.8f;
			}
		});
	}
	#endregion
	#region Update UI Helpers
	/// <summary>
	/// A label turns notEnoughColor only when coins &lt; price; equal counts as affordable, so 50
	/// coins against a price of 50 stays white.
	/// </summary>
	public void UpdateTextPriceStatus()
	{
		if (PlayerDataManagement.Instance.currentData.coin < doublerPrice)
		{
			txtDoublerPrice.color = notEnoughColor;
		}
		else
		{
			txtDoublerPrice.color = Color.white;
		}

		if (PlayerDataManagement.Instance.currentData.coin < removerPrice)
		{
			txtRemoverPrice.color = notEnoughColor;
		}
		else
		{
			txtRemoverPrice.color = Color.white;
		}

		if (PlayerDataManagement.Instance.currentData.coin < undoPrice)
		{
			txtUndoPrice.color = notEnoughColor;
		}
		else
		{
			txtUndoPrice.color = Color.white;
		}
	}

	private void UpdateButtonState()
	{
		btnWatchAds.interactable = AdsManager.Instance.IsVideoReadyInGame();
		if (btnWatchAds.interactable == true)
		{
			btnWatchAds.alpha = 1;
		}
		else
		{
			btnWatchAds.alpha = 0.8f;
		}
	}
	#endregion

	#region Button Listeners
	public void OnTouchRemoveAds()
	{
		// Tapping does nothing once ads are already removed.
		if (PlayerDataManagement.Instance.currentData.isRemovedAds == false)
		{
			IAPController.Instance.BuyRemoveAds();
		}
	}

	public void OnTouchRestorePurchase()
	{
		IAPController.Instance.RestorePurchases();
	}

	//Power up
	public void OnTouchBuyRemover()
	{
		if (canClickButton == false)
		{
			return;
		}
		canClickButton = false;
		SoundManager.Instance.PlayButtonSound();
		if (PlayerDataManagement.Instance.currentData.coin >= removerPrice)
		{
			// The 10 removers are added before coins are deducted, and Save is called after both
			// changes to currentData.
			OnBuyRemoverSuccess();

			PlayerDataManagement.Instance.currentData.coin -= removerPrice;
			PlayerDataManagement.Instance.Save();

			coinBar.UpdateCoin();
			GameController.Instance.coinBarBehaviour.UpdateCoin();
			UpdateTextPriceStatus();

			// Analytics reports quantity 10, matching the fixed amount OnBuyRemoverSuccess adds.
			AnalyticManager.Instance.SetEventPowerupsPurchase(PowerUpType.Remover.ToString().ToUpper(), 10, "COINS");

			DialogsManager.Instance.ShowMessageDialogs(GameTextManager.Instance.LoadTextFromId(TEXT_ID.PURCHASE_SUCCESFUL), string.Format(GameTextManager.Instance.LoadTextFromId(TEXT_ID.BUY_POWER_UP_SUCCESS_MESSAGE), GameTextManager.Instance.LoadTextFromId(TEXT_ID.REMOVE)), GameTextManager.Instance.LoadTextFromId(TEXT_ID.OK), () =>
			{
				// The guard is released only by the dialog's OK callback, so further buy taps are
				// ignored while the dialog is open.
				canClickButton = true;
			});
		}
		else
		{
			// Without enough coins nothing is changed; the dialog still releases the guard on OK.
			DialogsManager.Instance.ShowMessageDialogs(GameTextManager.Instance.LoadTextFromId(TEXT_ID.NOT_ENOUGH_COINS), GameTextManager.Instance.LoadTextFromId(TEXT_ID.CAN_NOT_BUY_MESSAGE), GameTextManager.Instance.LoadTextFromId(TEXT_ID.OK), () =>
			{
				canClickButton = true;
			});
		}
	}

	/// <summary>
	/// Same flow as OnTouchBuyRemover, checked against undoPrice and granting 10 undos.
	/// </summary>
	public void OnTouchBuyUndo()
	{
		if (canClickButton == false)
		{
			return;
		}
		canClickButton = false;
		SoundManager.Instance.PlayButtonSound();
		if (PlayerDataManagement.Instance.currentData.coin >= undoPrice)
		{
			OnBuyUndoSuccess();

			PlayerDataManagement.Instance.currentData.coin -= undoPrice;
			PlayerDataManagement.Instance.Save();

			coinBar.UpdateCoin();
			GameController.Instance.coinBarBehaviour.UpdateCoin();
			UpdateTextPriceStatus();

			AnalyticManager.Instance.SetEventPowerupsPurchase(PowerUpType.Undo.ToString().ToUpper(), 10, "COINS");

			DialogsManager.Instance.ShowMessageDialogs(GameTextManager.Instance.LoadTextFromId(TEXT_ID.PURCHASE_SUCCESFUL), string.Format(GameTextManager.Instance.LoadTextFromId(TEXT_ID.BUY_POWER_UP_SUCCESS_MESSAGE), GameTextManager.Instance.LoadTextFromId(TEXT_ID.UNDO)), GameTextManager.Instance.LoadTextFromId(TEXT_ID.OK), () =>
			{
				canClickButton = true;
			});
		}
		else
		{
			DialogsManager.Instance.ShowMessageDialogs(GameTextManager.Instance.LoadTextFromId(TEXT_ID.NOT_ENOUGH_COINS), GameTextManager.Instance.LoadTextFromId(TEXT_ID.CAN_NOT_BUY_MESSAGE), GameTextManager.Instance.LoadTextFromId(TEXT_ID.OK), () =>
			{
				canClickButton = true;
			});
		}
	}

	/// <summary>
	/// Same flow again for the doubler; the success message names it with the X2 text.
	/// </summary>
	public void OnTouchBuyDoubler()
	{
		if (canClickButton == false)
		{
			return;
		}
		canClickButton = false;
		SoundManager.Instance.PlayButtonSound();
		if (PlayerDataManagement.Instance.currentData.coin >= doublerPrice)
		{
			OnBuyDoublerSuccess();

			PlayerDataManagement.Instance.currentData.coin -= doublerPrice;
			PlayerDataManagement.Instance.Save();

			coinBar.UpdateCoin();
			GameController.Instance.coinBarBehaviour.UpdateCoin();
			UpdateTextPriceStatus();

			AnalyticManager.Instance.SetEventPowerupsPurchase(PowerUpType.Doubler.ToString().ToUpper(), 10, "COINS");

			DialogsManager.Instance.ShowMessageDialogs(GameTextManager.Instance.LoadTextFromId(TEXT_ID.PURCHASE_SUCCESFUL), string.Format(GameTextManager.Instance.LoadTextFromId(TEXT_ID.BUY_POWER_UP_SUCCESS_MESSAGE), GameTextManager.Instance.LoadTextFromId(TEXT_ID.X2)), GameTextManager.Instance.LoadTextFromId(TEXT_ID.OK), () =>
			{
				canClickButton = true;
			});
		}
		else
		{
			DialogsManager.Instance.ShowMessageDialogs(GameTextManager.Instance.LoadTextFromId(TEXT_ID.NOT_ENOUGH_COINS), GameTextManager.Instance.LoadTextFromId(TEXT_ID.CAN_NOT_BUY_MESSAGE), GameTextManager.Instance.LoadTextFromId(TEXT_ID.OK), () =>
			{
				canClickButton = true;
			});
		}
	}

	/// <summary>
	/// Grants a fixed 10 removers regardless of price and refreshes that button's counter.
	/// </summary>
	public void OnBuyRemoverSuccess()
	{
		PlayerDataManagement.Instance.currentData.remover += 10;
		GameController.Instance.btnRemoverPowerUp.UpdateTextNumber();
	}

	public void OnBuyDoublerSuccess()
	{
		PlayerDataManagement.Instance.currentData.doubler += 10;
		GameController.Instance.btnDoublerPowerUp.UpdateTextNumber();
	}

	public void OnBuyUndoSuccess()
	{
		PlayerDataManagement.Instance.currentData.undo += 10;
		GameController.Instance.btnUndoPowerUp.UpdateTextNumber();
	}

	public void OnTouchWatchVideo()
	{
		SoundManager.Instance.PlayButtonSound();

		AdsManager.Instance.ShowRewardBasedVideo(() =>
		{
			// Runs only after the reward video reports completion: it bumps the per-map counter
			// under DEFAULT_REWARD plus the map ID, then grants a random power-up.
			string currentMapID = GameController.Instance.currentMap.mapID;
			int retryTimes = PlayerPrefs.GetInt(DEFAULT_REWARD + currentMapID, 0);
			retryTimes++;
			PlayerPrefs.SetInt(DEFAULT_REWARD + currentMapID, retryTimes);
			PlayerPrefs.Save();

			// Random.Range(0, 3) yields 0, 1 or 2: 0 gives 1 remover, 1 gives 1 doubler, 2 gives 2
			// undos, and quantity carries that amount into analytics and the dialog.
			int randomPowerUp = UnityEngine.Random.Range(0, 3);
			string powerupType = string.Empty;
			int quantity = 1;
			if (randomPowerUp == 0)
			{
				PlayerDataManagement.Instance.currentData.remover += 1;
				powerupType = GameTextManager.Instance.LoadTextFromId(TEXT_ID.REMOVE);
				quantity = 1;
			}
			else if (randomPowerUp == 1)
			{
				PlayerDataManagement.Instance.currentData.doubler += 1;
				powerupType = GameTextManager.Instance.LoadTextFromId(TEXT_ID.X2);
				quantity = 1;
			}
			else
			{
				PlayerDataManagement.Instance.currentData.undo += 2;
				powerupType = GameTextManager.Instance.LoadTextFromId(TEXT_ID.UNDO);
				quantity = 2;
			}
			GameController.Instance.UpdatePowerUp();

			// Unlike the coin purchases, analytics here gets the localized name uppercased rather
			// than the enum name.
			AnalyticManager.Instance.SetEventPowerupsPurchase(powerupType.ToUpper(), quantity, "ADS");

			DialogsManager.Instance.ShowMessageDialogs(GameTextManager.Instance.LoadTextFromId(TEXT_ID.REWARD), string.Format(GameTextManager.Instance.LoadTextFromId(TEXT_ID.REWARDED_VIDEOS_TEXT), quantity, powerupType), GameTextManager.Instance.LoadTextFromId(TEXT_ID.OK), () =>
			{
			});
			// Ad readiness is read again after playing so the button reflects whether another
			// video is available.
			UpdateButtonState();
			AnalyticManager.Instance.SetEventRewardedAds();
		});
	}

	//Bundle Pack
	public void OnTouchBuyLargeCombo()
	{
		IAPController.Instance.BuyLargeCombo();
	}

	public void OnTouchBuyMegaCombo()
	{
		IAPController.Instance.BuyMegaCombo();
	}

	//Coin Pack
	public void OnTouchBuyCoinPack()
	{
		SoundManager.Instance.PlayButtonSound();

		// The shared success callback is overwritten on each tap, so the coin effect starts at
		// whichever pack was tapped last; the small pack sends 8 coins.
		IAPController.Instance.buyCoinSuccessCallback = () =>
		{
			Vector3 startPos = coinPack.position;
			startPos.z = 0;
			Vector3 endPos = coinTarget.position;
			endPos.z = 0;
			AppManager.Instance.ShowCoinEffect(8, startPos, endPos);
		};

		IAPController.Instance.BuyCoinPack();
	}

	//Big Coin Pack
	public void OnTouchBuyBigCoinPack()
	{
		SoundManager.Instance.PlayButtonSound();

		IAPController.Instance.buyCoinSuccessCallback = () =>
		{
			Vector3 startPos = bigCoinPack.position;
			startPos.z = 0;
			Vector3 endPos = coinTarget.position;
			endPos.z = 0;
			// The big pack sends 10 coins from its own position.
			AppManager.Instance.ShowCoinEffect(10, startPos, endPos);
		};

		IAPController.Instance.BuyBigCoinPack();
	}

	public void OnTouchResume()
	{
		// Ignored while the shop's CanvasGroup is not interactable; otherwise it closes the shop
		// and swaps the arrow icon back to the normal one hidden in OnEnable.
		if (canvasGroup.interactable == false)
		{
			return;
		}
		GameController.Instance.HideShopPanel();
		iconNormal.SetActive(true);
		iconArrow.SetActive(false);
	}
	#endregion
}
