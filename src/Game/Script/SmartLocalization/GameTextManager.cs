/*
 * Sets the startup language and keeps UI fonts in step with it. Start uses the saved language,
 * else the device culture if supported, else English. CheckFontForVN swaps between the two
 * assigned fonts depending on whether Vietnamese is loaded.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class GameTextManager : Singleton<GameTextManager>
{
	public Font fontForVn;

	public Font fontNeedToReplace;

	protected override void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
		string savedLanguage = PlayerPrefs.GetString(GameConts.DEFAULT_LANGUAGE_KEY, string.Empty);
		if (string.IsNullOrEmpty(savedLanguage))
		{
			SmartCultureInfo deviceCultureIfSupported = LanguageManager.Instance.GetDeviceCultureIfSupported();
			if (deviceCultureIfSupported != null)
			{
				LanguageManager.Instance.ChangeLanguage(deviceCultureIfSupported.languageCode);
			}
			else
			{
				LanguageManager.Instance.ChangeLanguage("en");
			}
		}
		else
		{
			LanguageManager.Instance.ChangeLanguage(savedLanguage);
		}
	}

	public string LoadTextFromId(TEXT_ID textId)
	{
		// The lookup key is the enum member's name, so names must match the localization keys.
		return LanguageManager.Instance.GetTextValue(textId.ToString());
	}

	/// <summary>
	/// Text using any font other than these two is left unchanged.
	/// </summary>
	public void CheckFontForVN(Text text)
	{
		if (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "vi")
		{
			if (text.font == fontNeedToReplace)
			{
				text.font = fontForVn;
			}
		}
		else if (text.font == fontForVn)
		{
			text.font = fontNeedToReplace;
		}
	}
}
