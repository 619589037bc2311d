/*
 * Static helpers for chance rolls, local-time seconds, time text, angles and list randomizing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameUtils
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1);
    private static readonly string[] Names = { "Alex", "Sam", "Kim", "Robin", "Jamie", "Taylor", "Morgan", "Casey", "Riley", "Quinn" };

    /// <summary>
    /// Range(0, 100) yields 0–99, so percent 30 is true for 30 of 100 values. A percent of 0 or
    /// less is never true; 100 or more is always true.
    /// </summary>
    public static bool randomPercent(int percent)
    {
        return UnityEngine.Random.Range(0, 100) < percent;
    }

    /// <summary>
    /// Counts seconds from 1970 on the local clock, not UTC, matching getTomorrowTimeSecond, so
    /// their difference is the time left until midnight.
    /// </summary>
    public static int getCurrentTimeSecondLocalTime()
    {
        return (int)(DateTime.Now - Epoch).TotalSeconds;
    }

    public static int getTomorrowTimeSecond()
    {
        return (int)(DateTime.Today.AddDays(1) - Epoch).TotalSeconds;
    }

    /// <summary>
    /// Hours do not wrap at 24, and a negative count shows as zero. For example, 3725 s gives 1, 2,
    /// 5, or 01, 02, 05 with twoDigits.
    /// </summary>
    public static void formatTimeHHMM(int seconds, ref string hour, ref string minute, ref string second, bool twoDigits)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        string format = twoDigits ? "00" : "0";
        hour = (seconds / 3600).ToString(format);
        minute = (seconds / 60 % 60).ToString(format);
        second = (seconds % 60).ToString(format);
    }

    public static DateTime GetStartOfWeek(DayOfWeek startOfWeek)
    {
        // Counts the days back to the last startOfWeek, today included. Sunday with a Monday start
        // gives (7 − 1) % 7 = 6.
        int diff = (7 + (DateTime.Today.DayOfWeek - startOfWeek)) % 7;
        return DateTime.Today.AddDays(-diff);
    }

    public static float GetAngleBetweenVector(Vector3 from, Vector3 to)
    {
        return (float)(Math.Atan2(to.y - from.y, to.x - from.x) * 180 / Math.PI);
    }

    public static int GetNumberOfLetter(int number)
    {
        return number.ToString().Length;
    }

    public static string GetRandomName()
    {
        return Names[UnityEngine.Random.Range(0, Names.Length)] + UnityEngine.Random.Range(100, 1000);
    }

    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    public static T RandomInList<T>(this List<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
