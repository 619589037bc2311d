/*
 * Startup scene setup: initializes the Facebook SDK, or activates the app if it is already
 * initialized. It then sets frame rate and input, reschedules local notifications, animates the
 * loading bar and loads scene index 1 asynchronously.
 */
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameInitBehaviour : MonoBehaviour
{
	public Image loadingImage;

	private void Awake()
	{
		Screen.fullScreen = false;
		if (!FB.IsInitialized)
		{
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			FB.ActivateApp();
		}
	}

	private void InitCallback()
	{
		// Initialization may have failed, so activation is guarded again.
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
	}

	private void Start()
	{
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;
		LocalNotification.CancelAllNotification();
		LocalNotification.SendTodayChallengeNotification();
		Debug.Log("[GameInitBehaviour] Time: " + Time.realtimeSinceStartup);
		loadingImage.transform.DOScaleX(1f, 0.2f);
		SceneManager.LoadSceneAsync(1);
	}
}
