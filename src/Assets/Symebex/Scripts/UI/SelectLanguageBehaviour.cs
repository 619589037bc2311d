/*
 * Runs the language picker. Awake creates one button per supported language under holder, giving
 * each its language code and a reference back to this picker. Show and Hide fade over 0.2 s, and
 * input is enabled or disabled around the fade.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using DG.Tweening;

public class SelectLanguageBehaviour : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public GameObject buttonLanguagePrefab;
    public Transform holder;

    void Awake()
    {
        List<SmartCultureInfo> listLang = LanguageManager.Instance.GetSupportedLanguages();
        // The list is built once, in Awake.
        for (int i = 0; i < listLang.Count; i++)
        {
            GameObject button = Instantiate(buttonLanguagePrefab, holder);
            ButtonLanguageBehaviour btnBehaviour = button.GetComponent<ButtonLanguageBehaviour>();
            btnBehaviour.Setup(listLang[i].languageCode);
            btnBehaviour.selectLanguageBehaviour = this;
        } 
    }


   public void Show()
   {
       gameObject.SetActive(true);
       canvasGroup.blocksRaycasts = true;
       // Raycasts are blocked at once, but interaction starts only after the fade-in, so taps
       // during the fade do nothing.
       canvasGroup.DOFade(1, 0.2f).OnComplete(()=> canvasGroup.interactable = true );
   }

    public void Hide()
    {
        canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
        {
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
            gameObject.SetActive(false);
        });

    }

}
