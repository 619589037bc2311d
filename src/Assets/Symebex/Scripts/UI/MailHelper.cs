/*
 * Opens the platform mail app with a prefilled feedback subject.
 */
using UnityEngine;

public static class MailHelper
{
    public static void SendMailFeedback()
    {
        Application.OpenURL("mailto:feedback@game-project.example?subject=2048%20Daily%20Challenges%20feedback");
    }
}
