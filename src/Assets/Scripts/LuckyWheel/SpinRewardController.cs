/*
 * Shows the result panel for one wheel spin and adds that reward to the player data. Setup must
 * run first: it stores the reward, switches off every group in allGroup, then enables the group
 * for the reward type and fills in its quantity text and icon. Show scales the panel in and
 * enables the Animator half a second after the tween ends, while Hide disables the Animator and
 * scales the panel out before deactivating it. SaveReward reads the same stored reward, adds it
 * times a multiplier, and calls back after a short delay.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SpinRewardController : MonoBehaviour
{
	/// <summary>
	/// Set by Setup and read again by SaveReward, so Setup has to run before a claim.
	/// </summary>
	public SpinReward reward;

	[Space, SerializeField]
	private Text txtYouGot;
	[SerializeField]
	private GameObject[] allGroup;

	[Space, Header("Power-ups"), SerializeField]
	private GameObject powerupGroup;
	[SerializeField]
	private Image imgPowerUpIcon;
	[SerializeField]
	private Text txtPowerupQuantity;
	[SerializeField]
	private Sprite sprDoubler;
	[SerializeField]
	private Sprite sprRemover;
	[SerializeField]
	private Sprite sprUndo;

	[Space, Header("Coin"), SerializeField]
	private GameObject coinGroup;
	[SerializeField]
	private Text txtCoinQuantity;

	[Space, Header("Jackpot"), SerializeField]
	private GameObject jackpotGroup;

	[Space, SerializeField]
	private GameObject noneGroup;

	[Space, SerializeField]
	private Transform startCoinPos;
	[SerializeField]
	private Transform endCoinPos;
	[SerializeField]
	private Animator anim;

	public void Setup(SpinReward spinReward)
	{
		reward = spinReward;

		// Every group is switched off first so a reused panel shows only the new reward's group;
		// the None case leaves txtYouGot as this reset left it.
		for (int i = 0; i < allGroup.Length; i++)
		{
			allGroup[i].SetActive(false);
		}

		switch (reward.rewardType)
		{
			case SpinRewardType.Coin:
				txtYouGot.gameObject.SetActive(true);
				coinGroup.SetActive(true);
				txtCoinQuantity.text = reward.quantity.ToString();
				break;
			case SpinRewardType.Powerup:
				txtYouGot.gameObject.SetActive(true);
				powerupGroup.SetActive(true);
				txtPowerupQuantity.text = reward.quantity.ToString();
				// Any powerup type other than Doubler or Remover shows the Undo sprite.
				if (reward.powerupType == PowerUpType.Doubler)
				{
					imgPowerUpIcon.sprite = sprDoubler;
				}
				else if (reward.powerupType == PowerUpType.Remover)
				{
					imgPowerUpIcon.sprite = sprRemover;
				}
				else
				{
					imgPowerUpIcon.sprite = sprUndo;
				}
				break;
			case SpinRewardType.Jackpot:
				txtYouGot.gameObject.SetActive(true);
				jackpotGroup.SetActive(true);
				break;
			case SpinRewardType.None:
				noneGroup.SetActive(true);
				break;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		// The Animator is enabled only 0.5 s after the pop-in tween finishes.
		transform.DOScale(1, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
		{
			AppManager.Instance.SafeRunAction(() =>
			{
				anim.enabled = true;
			}, 0.5f);
		});
	}

	public void Hide()
	{
		anim.enabled = false;
		transform.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
		{
			gameObject.SetActive(false);
		});
	}

	public void SaveReward(int multiple = 1, System.Action callback = null)
	{
		switch (reward.rewardType)
		{
			case SpinRewardType.Coin:
				PlayerDataManagement.Instance.currentData.coin += reward.quantity * multiple;
				break;
			case SpinRewardType.Powerup:
				if (reward.powerupType == PowerUpType.Doubler)
				{
					PlayerDataManagement.Instance.currentData.doubler += reward.quantity * multiple;
				}
				else if (reward.powerupType == PowerUpType.Remover)
				{
					PlayerDataManagement.Instance.currentData.remover += reward.quantity * multiple;
				}
				else
				{
					PlayerDataManagement.Instance.currentData.undo += reward.quantity * multiple;
				}
				break;
			case SpinRewardType.Jackpot:
				// Jackpot ignores reward.quantity: a doubled jackpot adds 600 coins and 6 of each
				// power-up.
				PlayerDataManagement.Instance.currentData.coin += 300 * multiple;
				PlayerDataManagement.Instance.currentData.doubler += 3 * multiple;
				PlayerDataManagement.Instance.currentData.remover += 3 * multiple;
				PlayerDataManagement.Instance.currentData.undo += 3 * multiple;
				break;
			case SpinRewardType.None:
				break;
		}

		if(reward.rewardType == SpinRewardType.Coin || reward.rewardType == SpinRewardType.Jackpot)
		{
			Vector3 startPos = startCoinPos.position;
			Vector3 endPos = endCoinPos.position;
			startPos.z = 0;
			endPos.z = 0;
			AppManager.Instance.ShowCoinEffect(5, startPos, endPos);
		}
		GameController.Instance.UpdatePowerUp();

		AppManager.Instance.SafeRunAction(()=> 
		{
			if(callback != null)
			{
				callback();
			}
		}, 0.5f);
	}
}
