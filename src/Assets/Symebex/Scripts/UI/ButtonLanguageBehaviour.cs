/*
 * One language-picker button. Setup labels it with a supported language's native name. A click
 * switches SmartLocalization to that code, saves it in PlayerPrefs, refreshes the option text and
 * any running mode's name, then hides the picker.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class ButtonLanguageBehaviour : MonoBehaviour
{
    public Text txtName;
    public SelectLanguageBehaviour selectLanguageBehaviour;

    private string languageCode;

    public void Setup(string languageCode)
    {
        this.languageCode = languageCode;
        // A code missing from the supported list makes Find return null and this line throw.
        txtName.text = LanguageManager.Instance.GetSupportedLanguages().Find(c => c.languageCode == languageCode).nativeName;
    }

    public void OnClick()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        LanguageManager.Instance.ChangeLanguage(languageCode);
        PlayerPrefs.SetString(GameConts.DEFAULT_LANGUAGE_KEY, languageCode);
        PlayerPrefs.Save();
        Singleton<GameController>.Instance.optionController.ResetLangNameText();
        if (Singleton<GameController>.Instance.currentGameManager != null)
        {
            Singleton<GameController>.Instance.currentGameManager.UpdateNameModeLanguage();
        }
        selectLanguageBehaviour.Hide();
    }
}
