/*
 * Runs the lucky-wheel panel: it slides the panel in and out, draws a weighted random result,
 * starts the wheel, and swaps button sets as a spin moves to claiming or closing. OnTouchSpin
 * draws the result, passes it to SpinWheelController, and leaves a stop callback that shows the
 * matching listReward entry and picks claim or close buttons. One rewarded video per opening buys
 * either a respin or a doubled claim; hasWatchVideo, reset in Show, then hides both offers.
 * isRotating blocks Hide from the spin until the wheel stops.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SpinnerController : MonoBehaviour
{
	public enum State
	{
		Appear,
		Disappear,
	}

	public CanvasGroup canvasGroup;
	public SpinReward[] listReward;
	public float[] listPercent;
	public SpinWheelController wheelController;
	public SpinRewardController rewardController;

	[Space]
	public RectTransform moveRect;
	public int appearPosX;
	public int disappearPosX;

	[Space, Header("Buttons")]

	public Button btnSpin;
	public Button btnClose;
	public Button btnClaim;
	public Button btnReSpin;
	public Button btnX2Reward;

	private bool hasWatchVideo = false;
	private bool isRotating = false;

	[Space]
	public State state = State.Disappear;

	public void Show(System.Action callback = null)
	{
		if (state == State.Disappear)
		{
			SoundManager.Instance.PlaySound(SoundType.Slide);

			hasWatchVideo = false;

			state = State.Appear;
			canvasGroup.alpha = 1;

			ShowUIForSpin();
			moveRect.DOAnchorPosX(appearPosX, 0.25f);

			GameUIMovementManager.Instance.state = GameUIMovementManager.State.Spinner;
		}
	}

	public void Hide(System.Action callback = null)
	{
		// Hide is ignored when already hidden or while isRotating is set by a spin.
		if (state == State.Disappear || isRotating == true)
		{
			return;
		}
		SoundManager.Instance.PlaySound(SoundType.Slide);

		moveRect.DOAnchorPosX(disappearPosX, 0.25f).OnComplete(() =>
		{
			if (callback != null)
			{
				callback();
			}
			state = State.Disappear;

			GameUIMovementManager.Instance.state = GameUIMovementManager.State.Menu;
			canvasGroup.alpha = 0;
		});
	}

	public int CalculateSpinResult()
	{
		// Draws an integer 0 to 100 inclusive and adds up listPercent until the running total
		// reaches the draw. For example, with {10, 20, ...} and a draw of 25 the totals are 10
		// then 30, so index 1 wins. Index 0 is returned as 8 because SetupResult treats results as
		// 1-based slices; if no total ever reaches the draw, the result stays 1.
		int random = Random.Range(0, 101);

		float currentPercent = 0;
		int result = 1;
		for (int i = 0; i < listPercent.Length; i++)
		{
			currentPercent += listPercent[i];
			if (random <= currentPercent)
			{
				result = i;
				break;
			}
		}

		if (result == 0)
		{
			return 8;
		}
		return result;
	}

	public void OnTouchSpin()
	{
		SoundManager.Instance.PlayButtonSound();

		GameController.Instance.mainMenuController.ResetTimeForLuckyWheel();
		isRotating = true;
		wheelController.SpinWheel();
		int result = CalculateSpinResult();
		wheelController.SetupResult(result);
		wheelController.onStopCallback = () =>
		{
			int tempResult = result;
			// Result 8 maps back to listReward index 0, undoing the remap in CalculateSpinResult.
			if (result == 8)
			{
				tempResult = 0;
			}
			rewardController.Setup(listReward[tempResult]);
			rewardController.Show();
			isRotating = false;

			// Index 7 is handled as the losing slot: it plays the lose sound and shows the close
			// buttons instead of claim.
			if (tempResult != 7)
			{
				SoundManager.Instance.PlaySound(SoundType.Spin_Win);
				ShowUIForClaimReward();
			}
			else
			{
				SoundManager.Instance.PlaySound(SoundType.Spin_Lose);
				ShowUIForCloseSpin();
			}
		};
	}

	public void OnTouchRespin()
	{
		SoundManager.Instance.PlayButtonSound();

		AdsManager.Instance.ShowRewardBasedVideo(() =>
		{
			hasWatchVideo = true;
			ShowUIForSpin();
		});
	}

	public void OnTouchClaim()
	{
		SoundManager.Instance.PlayButtonSound();
		btnClaim.interactable = false;
		rewardController.SaveReward(callback: () =>
		{
			isRotating = false;
			rewardController.Hide();
			ShowUIForCloseSpin();
		});
	}

	public void OnTouchX2Reward()
	{
		SoundManager.Instance.PlayButtonSound();
		AdsManager.Instance.ShowRewardBasedVideo(() =>
		{
			hasWatchVideo = true;
			rewardController.SaveReward(2, () =>
			{
				rewardController.Hide();
				AppManager.Instance.SafeRunAction(() =>
				{
					Hide();
				}, 0.5f);
			});
		});
	}

	public void OnTouchClose()
	{
		SoundManager.Instance.PlayButtonSound();
		Hide();
	}

	public void ShowUIForSpin()
	{
		btnSpin.gameObject.SetActive(true);
		btnSpin.interactable = true;

		btnClaim.gameObject.SetActive(false);
		btnClose.gameObject.SetActive(false);
		btnReSpin.gameObject.SetActive(false);
		btnX2Reward.gameObject.SetActive(false);

		rewardController.Hide();
	}

	public void ShowUIForClaimReward()
	{
		btnSpin.gameObject.SetActive(false);

		btnClaim.gameObject.SetActive(true);
		btnClaim.interactable = true;
		btnClose.gameObject.SetActive(false);
		btnReSpin.gameObject.SetActive(false);

		if (hasWatchVideo == false)
		{
			btnX2Reward.gameObject.SetActive(true);
		}
		else
		{
			btnX2Reward.gameObject.SetActive(false);
		}
	}

	public void ShowUIForCloseSpin()
	{
		btnSpin.gameObject.SetActive(false);

		btnClaim.gameObject.SetActive(false);
		btnClose.gameObject.SetActive(true);
		btnX2Reward.gameObject.SetActive(false);

		if (hasWatchVideo == false)
		{
			btnReSpin.gameObject.SetActive(true);
		}
		else
		{
			btnReSpin.gameObject.SetActive(false);
			// After a watched video no respin offer is left, so closing the spin also slides the
			// panel away.
			Hide();
		}
	}
}
