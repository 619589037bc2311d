/*
 * Shows the player's coin count, read at Start and again on each UpdateCoin call.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinBarBehaviour : MonoBehaviour
{
    public Text txtCoin;

    private void Start()
    {
        UpdateCoin();
    }

    public void UpdateCoin()
    {
        txtCoin.text = Singleton<PlayerDataManagement>.Instance.currentData.Coin.ToString();
    }
}
