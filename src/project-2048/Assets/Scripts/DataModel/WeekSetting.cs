using System;
using System.Collections.Generic;

[Serializable]
public class WeekSetting
{
    public string id;
    public List<string> listMapId = new List<string>();

    /// <summary>The map of today: listMapId holds one map id a day, Monday first.</summary>
    public string GetTodayChallengeId()
    {
        int today = ((int)DateTime.Now.DayOfWeek + 6) % 7;
        return today < listMapId.Count ? listMapId[today] : string.Empty;
    }
}
