/*
 * Runs the options panel. OnEnable reads the music and sound flags from PlayerPrefs, with 1 as the
 * default, and pushes them into the toggles, swaps the menu icon, and refreshes the language label
 * and Google Play status. OnDisable writes the flags back and restores the icon. The toggle
 * handlers flip the local flags and pass them to SoundManager. The other handlers hand off to
 * singletons for restart, rules, resume, language choice and Google Play sign-in or sign-out. The
 * local MusicEnable and SoundEnable properties are the only values persisted, and this happens
 * only in OnDisable.
 */
using DG.Tweening;
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class OptionController : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys that hold 1 for on and 0 for off. OnEnable reads them and OnDisable writes
    /// them.
    /// </summary>
    const string MUSIC_KEY = "MUSIC";
    const string SOUND_KEY = "SOUND";

    /// <summary>
    /// Working copy of the settings. A tap on a toggle changes it at once, but PlayerPrefs is
    /// written only when the panel is disabled.
    /// </summary>
    public bool MusicEnable { get; set; }
    public bool SoundEnable { get; set; }

    /// <summary>
    /// OnTouchRules zeroes this group. While interactable is false, OnTouchResume does nothing.
    /// </summary>
    public CanvasGroup canvasGroup;

    [Space]
    [Header("UI")]
    public ToggleButtonBehaviour musicToggle;
    public ToggleButtonBehaviour soundToggle;
    /// <summary>
    /// The arrow icon is shown while the panel is enabled. The normal icon comes back in OnDisable
    /// or OnTouchResume.
    /// </summary>
    public GameObject iconNormal;
    public GameObject iconArrow;

    [Space]
    [Header("Language")]
    public SelectLanguageBehaviour selectLanguageBehaviour;
    public Text txtLangName;

    [Space]
    [Header("GooglePlay")]
    public GameObject googlePlayGroup;
    public Sprite sprConnected;
    public Sprite sprDisConnected;
    public Image imgGooglePlayButton;
    public Text txtGooglePlayStatus;

    void Start()
    {
    }

    void OnEnable()
    {
        // A missing key reads as 1, so a fresh install starts with music and sound on. Any stored
        // value other than 1 counts as off.
        MusicEnable = PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1 ? true : false;
        SoundEnable = PlayerPrefs.GetInt(SOUND_KEY, 1) == 1 ? true : false;
        musicToggle.IsTurnOn = MusicEnable;
        soundToggle.IsTurnOn = SoundEnable;
        
        iconNormal.SetActive(false);
        iconArrow.SetActive(true);
        ResetLangNameText();
		UpdateGooglePlayStatus();
    }

    void OnDisable()
    {
        // The booleans are stored as 1 or 0, matching the check in OnEnable.
        if (MusicEnable)
        {
            PlayerPrefs.SetInt(MUSIC_KEY, 1);
        }
        else
        {
            PlayerPrefs.SetInt(MUSIC_KEY, 0);
        }

        if (SoundEnable)
        {
            PlayerPrefs.SetInt(SOUND_KEY, 1);
        }
        else
        {
            PlayerPrefs.SetInt(SOUND_KEY, 0);
        }

        // Flushes the prefs to storage straight away instead of waiting for a normal application
        // exit.
        PlayerPrefs.Save();

        iconNormal.SetActive(true);
        iconArrow.SetActive(false);
    }

    public void OnTouchMusicToggle()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundType.Slide);
        MusicEnable = !MusicEnable;
        musicToggle.IsTurnOn = MusicEnable;

        // Passes the new flag to SoundManager, then starts or stops the music to match it.
        Singleton<SoundManager>.Instance.MusicEnable = MusicEnable;
        if (MusicEnable)
        {
            Singleton<SoundManager>.Instance.TurnOnMusic();
        }
        else
        {
            Singleton<SoundManager>.Instance.TurnOffMusic();
        }
    }

    public void OnTouchSoundToggle()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundType.Slide);
        SoundEnable = !SoundEnable;
        soundToggle.IsTurnOn = SoundEnable;

        // Sound only updates the flag. Unlike music, there is no explicit on or off call.
        Singleton<SoundManager>.Instance.SoundEnable = SoundEnable;
    }

    public void OnTouchFacebook()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        ShareApp.OpenFanpageFacebook();
    }

    public void OnTouchTwiter()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        ShareApp.OpenTwitterFanpage();
    }

    public void OnTouchMail()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        MailHelper.SendMailFeedback();
    }

    public void OnTouchInfo()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        Singleton<GameController>.Instance.gameUIController.credit.Show();
    }

    public void OnTouchRestart()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        // Order: the saved board is cleared, the panel is hidden and the game is restarted. An
        // interstitial ad and the restart analytics event follow.
        Singleton<GameController>.Instance.currentGameManager.ClearSavedBoard();
        Singleton<GameController>.Instance.HideOptionPanel();
        Singleton<GameController>.Instance.RestartGame();
        Singleton<AdsManager>.Instance.ShowInterstitial();     
        Singleton<AnalyticManager>.Instance.SetEventRestart();
    }

    public void OnTouchRules()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        Singleton<SoundManager>.Instance.PlaySound(SoundType.Slide);
       // Once ShowGame finishes, the tutorial is shown, and the play UI returns when it closes.
       // This panel's group is then made invisible and stops taking taps, which also turns
       // OnTouchResume into a no-op.
       Singleton<GameUIMovementManager>.Instance.ShowGame(() =>
        {
            Singleton<GameController>.Instance.ShowTutorial(null, ()=> {
				Singleton<GameController>.Instance.gameUIController.ShowUIForPlayGame();
			}, true);
            canvasGroup.alpha = 0f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        });
       
    }

    public void OnTouchResume()
    {
        // Ignores resume while the group is non-interactive, for example after OnTouchRules has
        // hidden it.
        if (!canvasGroup.interactable) return;

        Singleton<GameController>.Instance.HideOptionPanel();

        iconNormal.SetActive(true);
        iconArrow.SetActive(false);
    }

    public void OnTouchChangeLanguage()
    {
        selectLanguageBehaviour.Show();
    }

	// Google Play button.
	public void OnTouchGooglePlayButton()
	{
		// When signed in, signs out and refreshes the status one second later through
		// SafeRunAction. Otherwise, signs in and refreshes the status from the sign-in callback.
		if (Social.localUser.authenticated)
		{
			PlayGamesPlatform.Instance.SignOut();
			Singleton<AppManager>.Instance.SafeRunAction(() =>
			{
				UpdateGooglePlayStatus();
			}, 1.0f);
		}
		else
		{
			Singleton<NativeLeaderboardController>.Instance.SignIn(() => 
			{
				UpdateGooglePlayStatus();
			});
		}
	}

    public void ResetLangNameText()
    {
        // Shows the native name of the culture SmartLocalization has currently loaded.
        txtLangName.text = LanguageManager.Instance.CurrentlyLoadedCulture.nativeName;
    }

    public void UpdateGooglePlayStatus() 
	{
		// The localized label and the button sprite both follow Social.localUser.authenticated.
		if (Social.localUser.authenticated)
		{
			txtGooglePlayStatus.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.CONNECTED);
			imgGooglePlayButton.sprite = sprConnected;
		}
		else
		{
			txtGooglePlayStatus.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.DISCONNECTED);
			imgGooglePlayButton.sprite = sprDisConnected;
		}
	}

}
