/*
 * Holds the score for the current map and keeps per-map records in PlayerPrefs under "HighScore"
 * or "MaxTileNumber" plus the map id. Setting Score updates the label and raises the stored high
 * score, setting hasNewHighScore. In a daily challenge, records are saved only on the day the
 * challenge started. MaxTileNumber only ever increases. The string-id helpers read, reset or
 * overwrite the records for any map.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class ScoreTracker : Singleton<ScoreTracker>
{
    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            CultureInfo provider = CultureInfo.CreateSpecificCulture("sv-SE");
            provider.NumberFormat.NumberDecimalDigits = 0;
            // The label is updated before the challenge check, so it shows the value even when no
            // record is saved.
            scoreText.text = score.ToString("N", provider);
            if (Singleton<GameController>.Instance.currentMap.isDailyChallenge)
            {
                // Only the day of the month is compared with the challenge's start day.
                int currentDay = System.DateTime.Now.Day;
                if (currentDay != Singleton<FirebaseManager>.Instance.dayStartChallenge)
                {
                    return;
                }
            }
            // A missing key reads as 0. For example, with 1200 stored, a score of 1500 writes 1500
            // and sets the flag.
            if (PlayerPrefs.GetInt("HighScore" + (Singleton<GameController>.Instance.currentMap.mapID)) < score)
            {
                PlayerPrefs.SetInt("HighScore" + (Singleton<GameController>.Instance.currentMap.mapID), score);
                hasNewHighScore = true;
            }
        }
    }

    public int HighScore
    {
        get
        {
            return PlayerPrefs.GetInt("HighScore" + (Singleton<GameController>.Instance.currentMap.mapID), 0);
        }
    }

    public int MaxTileNumber
    {
        get
        {
            return PlayerPrefs.GetInt("MaxTileNumber" + (Singleton<GameController>.Instance.currentMap.mapID), 0);
        }
        set
        {
            // Only raises the value: with 256 stored, setting 128 leaves it unchanged.
            if (PlayerPrefs.GetInt("MaxTileNumber" + (Singleton<GameController>.Instance.currentMap.mapID), 0) < value)
            {
                PlayerPrefs.SetInt("MaxTileNumber" + (Singleton<GameController>.Instance.currentMap.mapID), value);
            }
        }
    }

    private int score;
    private int maxTile;

    public Text scoreText, bestScoreText;
    public bool hasNewHighScore;

    public void Reset()
    {
        // Goes through the Score setter, so the score label is also refreshed.
        Score = 0;
        CultureInfo provider = CultureInfo.CreateSpecificCulture("sv-SE");
        provider.NumberFormat.NumberDecimalDigits = 0;
        bestScoreText.text = PlayerPrefs.GetInt("HighScore" + (Singleton<GameController>.Instance.currentMap.mapID)).ToString("N", provider);
    }

    public void DeleteHighScore(string id)
    {
        PlayerPrefs.SetInt("HighScore" + (id), 0);
        // A reset sets the max tile to 2, not 0.
        PlayerPrefs.SetInt("MaxTileNumber" + id, 2);
        PlayerPrefs.Save();
    }

    public int GetHighScore(string id)
    {
        return PlayerPrefs.GetInt("HighScore" + id, 0);
    }

    public void SetHighScore(string id, int value)
    {
        // Writes without comparing, so this can lower a stored high score.
        PlayerPrefs.SetInt("HighScore" + (id), value);
        PlayerPrefs.Save();
    }
}
