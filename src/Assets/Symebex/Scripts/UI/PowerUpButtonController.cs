/*
 * Drives one power-up button. It shows the stock from player data, or "+" when there is none. A
 * tap either opens the mini shop, hiding the out-of-moves panel if it is active, or hands the
 * power-up to GameController.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PowerUpButtonController : MonoBehaviour
{
    public GameObject badge;
    public Text txtNumber;
    public PowerUpType type;
    public MiniShopController miniShop;



    void Start()
    {
        badge.SetActive(true);
        UpdateTextNumber();
    }

    /// <summary>
    /// Any type other than the three listed returns 0, which makes the button act as "buy more".
    /// </summary>
    public int GetPowerUpQuantity(PowerUpType type)
    {
        switch (type)
        {
            case PowerUpType.Remover:
                return Singleton<PlayerDataManagement>.Instance.currentData.remover;
            case PowerUpType.Undo:
                return Singleton<PlayerDataManagement>.Instance.currentData.undo;
            case PowerUpType.Doubler:
                return Singleton<PlayerDataManagement>.Instance.currentData.doubler;
        }
        return 0;

    }

    public void UpdateTextNumber()
    {
        int quantity = GetPowerUpQuantity(type);
        txtNumber.text = quantity.ToString();
        // A zero or negative count replaces the number with "+".
        if (quantity <= 0)
        {
            txtNumber.text = "+";
        }
    }

    public void OnTouchPowerUp()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        int quantity = GetPowerUpQuantity(type);

        if (quantity <= 0)
        {
            // Hides the out-of-moves panel if its object is active, then opens the mini shop with
            // a null argument.
            if (Singleton<GameController>.Instance.outOfMovePanel.gameObject.activeSelf)
            {
                Singleton<GameController>.Instance.outOfMovePanel.Hide();
            }
            miniShop.Show(null);
        }
        else
        {
            // The count is not decremented here. The label changes only when UpdateTextNumber is
            // called.
            switch (type)
            {
                case PowerUpType.Remover:
                    Singleton<GameController>.Instance.SetupRemoverPowerUp();
                    break;
                case PowerUpType.Doubler:
                    Singleton<GameController>.Instance.SetUpDoublerPowerUp();
                    break;
                case PowerUpType.Undo:
                    Singleton<GameController>.Instance.OnClickUndoButton();
                    break;
            }
        }

    }

}
