/*
 * Runs the in-game mini shop for a single power-up type, with two coin packs and one
 * rewarded-video pack. Show pauses the running game and fades the shop in, and Hide fades it out,
 * deactivates it and sets the game back to Playing. A coin purchase deducts the price, adds the
 * pack quantity to player data, calls the matching GameController setup for that power-up, saves
 * and logs analytics; the video pack grants freeBonus through the ad callback instead. quantities,
 * prices and the text and button arrays are indexed in parallel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MiniShopController : MonoBehaviour
{
	public PowerUpType powerType;
	/// <summary>
	/// quantities[i] and prices[i] describe pack i; UpdateText loops over txtPrices.Length, so both
	/// arrays need at least that many entries.
	/// </summary>
	public int[] quantities;
	public int[] prices;

	[Space]
	[Header("UI")]
	public Text[] txtQuantities;
	public Text[] txtPrices;
	public Button[] btnBuys;

	[Space]
	public int freeBonus;
	public Text txtFreeBonus;
	public Button btnWatchVideo;

	public CanvasGroup canvasGroup;
	public Color notEnoughColor;

	public UIMovementController title;

	public CanvasGroup topCanvasGroup;

	public CoinBarBehaviour coinBar;
	
	// Use this for initialization
	void Start ()
	{
		// Only the first two buy buttons are wired, each with a fixed index.
		btnBuys[0].onClick.AddListener(() => {
			ActionButton(0);
        });
		btnBuys[1].onClick.AddListener(() => {
			ActionButton(1);
        });

		btnWatchVideo.onClick.AddListener(OnWatchVideo);
	}

	void OnEnable()
	{
		UpdateText();
	}

	/// <summary>
	/// Runs Hide when the object is disabled, so its fade-out and state change to Playing are
	/// started here too.
	/// </summary>
	void OnDisable()
	{
		Hide();
	}

	/// <summary>
	/// Hide runs first on every press. With 150 coins and a price of 100 the player keeps 50 and
	/// gains quantities[index]; an Undo purchase also triggers OnClickUndoButton right away. When
	/// coins are short, the main shop opens instead.
	/// </summary>
	public void ActionButton(int index)
	{
		Singleton<SoundManager>.Instance.PlayButtonSound();
		Hide();
		if (Singleton<PlayerDataManagement>.Instance.currentData.coin >= prices[index])
		{
			Singleton<PlayerDataManagement>.Instance.currentData.coin -= prices[index];
			switch (powerType)
			{
				case PowerUpType.Doubler:
					Singleton<PlayerDataManagement>.Instance.currentData.doubler += quantities[index];
					Singleton<GameController>.Instance.SetUpDoublerPowerUp();
					break;
				case PowerUpType.Remover:
					Singleton<PlayerDataManagement>.Instance.currentData.remover += quantities[index];
					Singleton<GameController>.Instance.SetupRemoverPowerUp();
					break;
				case PowerUpType.Undo:
					Singleton<PlayerDataManagement>.Instance.currentData.undo += quantities[index];
					Singleton<GameController>.Instance.OnClickUndoButton();
					break;
				default:
					break;
			}
			Singleton<GameController>.Instance.UpdatePowerUp();
			Singleton<GameController>.Instance.coinBarBehaviour.UpdateCoin();
			Singleton<PlayerDataManagement>.Instance.Save();
			Singleton<AppManager>.Instance.SafeRunAction(Hide, 0.3f);
			Singleton<AnalyticManager>.Instance.SetEventPowerupsPurchase(powerType.ToString().ToUpper(), quantities[index], "COINS");
		}
		else
		{
            Singleton<GameController>.Instance.OpenShopPanel();
		}
	}

	/// <summary>
	/// Prices the player can afford are shown in white and the rest in notEnoughColor; OnEnable
	/// calls this, so it refreshes whenever Show activates the shop.
	/// </summary>
	public void UpdateText()
	{
		for (int i = 0; i < txtPrices.Length; i++)
		{
			txtPrices[i].text = prices[i].ToString();
			txtQuantities[i].text = quantities[i].ToString();
			
			if (Singleton<PlayerDataManagement>.Instance.currentData.coin >= prices[i])
			{
				txtPrices[i].color = Color.white;
			}
			else
			{
				txtPrices[i].color = notEnoughColor;
			}
		}
		txtFreeBonus.text = freeBonus.ToString();
    }

	/// <summary>
	/// Pauses the current game before showing; this expects GameController to have a running game
	/// manager.
	/// </summary>
	public void Show(System.Action callback = null)
	{
		Singleton<GameController>.Instance.currentGameManager.state = GameState.Paused;
		title.Show(); 
		topCanvasGroup.DOFade(0, 0.2f);
		gameObject.SetActive(true);
		canvasGroup.DOFade(1f, 0.25f);
		coinBar.UpdateCoin();
		Singleton<GameController>.Instance.UpdatePowerUp();
	}

	public void Hide()
	{
		title.Hide();
        topCanvasGroup.DOFade(1, 0.2f);
        canvasGroup.DOFade(0f, 0.25f)
		.OnComplete(delegate ()
		{
			gameObject.SetActive(false);
			Singleton<GameController>.Instance.currentGameManager.state = GameState.Playing;
		});
	}

	/// <summary>
	/// The power-up is granted only inside the callback passed to AdsManager, and coins are not
	/// touched; analytics records the source as ADS.
	/// </summary>
	public void OnWatchVideo()
	{
		Singleton<SoundManager>.Instance.PlayButtonSound();
        Singleton<AdsManager>.Instance.ShowRewardBasedVideo(() =>
		{
			switch (powerType)
			{
				case PowerUpType.Doubler:
					Singleton<PlayerDataManagement>.Instance.currentData.doubler += freeBonus;
					Singleton<GameController>.Instance.SetUpDoublerPowerUp();
					break;
				case PowerUpType.Remover:
					Singleton<PlayerDataManagement>.Instance.currentData.remover += freeBonus;
					Singleton<GameController>.Instance.SetupRemoverPowerUp();
					break;
				case PowerUpType.Undo:
					Singleton<PlayerDataManagement>.Instance.currentData.undo += freeBonus;
					Singleton<GameController>.Instance.OnClickUndoButton();
					break;
				default:
					break;
			}

			Singleton<GameController>.Instance.UpdatePowerUp();
			Singleton<PlayerDataManagement>.Instance.Save();
			Singleton<AppManager>.Instance.SafeRunAction(Hide, 0.3f);
			Singleton<AnalyticManager>.Instance.SetEventPowerupsPurchase(powerType.ToString().ToUpper(), freeBonus, "ADS");
        });
	}
}
