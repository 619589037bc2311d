/*
 * Turns on the chat box with the score at once, then rewrites the text to add the rank when
 * GetRankingByHighScore calls back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatboxEndgameBehaviour : MonoBehaviour
{
    public GameObject chatBox;
    public Text txtMessage;

    public void CheckScore(int score)
    {
        chatBox.SetActive(true);
        txtMessage.text = string.Format("New high score: {0}!", score);
        Singleton<FirebaseManager>.Instance.GetRankingByHighScore(score, rank =>
        {
            txtMessage.text = string.Format("New high score: {0}! You are #{1} today.", score, rank);
        });
    }
}
