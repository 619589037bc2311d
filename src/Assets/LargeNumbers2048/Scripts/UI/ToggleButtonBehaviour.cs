/*
 * Draws a two-state switch: setting IsTurnOn stores the state, swaps the sprite and slides the
 * knob to posXOn or posXOff over 0.2 s.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ToggleButtonBehaviour : MonoBehaviour
{
    public RectTransform rectTransform;
    public Image imageButton;
    public Sprite sprOn, sprOff;
    public int
        posXOn,
        posXOff;
    private bool isOn;

    public bool IsTurnOn
    {
        get => isOn;
        set
        {
            isOn = value;
            if (isOn)
            {
                TurnOn();
            }
            else
            {
                TurnOff();
            }
        }
    }
    /// <summary>
    /// TurnOn and TurnOff leave isOn unchanged, so calling them directly leaves IsTurnOn reporting
    /// the old state.
    /// </summary>
    public void TurnOn()
    {
        imageButton.sprite = sprOn;
        rectTransform.DOAnchorPosX(posXOn, 0.2f);
    }
    public void TurnOff()
    {
        imageButton.sprite = sprOff;
        rectTransform.DOAnchorPosX(posXOff, 0.2f);
    }

}
