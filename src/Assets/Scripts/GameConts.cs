/// <summary>
/// Keys, prefixes and limits shared by the game. DEFAULT_LANGUAGE_KEY stores the chosen language in
/// PlayerPrefs, and DEFAULT_PACKAGE_NAME completes UpdateManagers' store link. IsTapMoreGame alone
/// is mutable, static state.
/// </summary>
public static class GameConts
{
    public const string DEFAULT_CROWN = "CROWN_";
    public const string DEFAULT_CHALLENGE_TIME_END = "CHALLENGE_TIME_END";
    public const string DEFAULT_NEXT_TIME_LUCKY_WHEEL = "NEXT_TIME_LUCKY_WHEEL";
    public const string DEFAULT_LANGUAGE_KEY = "LANGUAGE";
    public const string DEFAULT_PACKAGE_NAME = "com.tornelin.daily2048";
    public const int LIMIT_DAILY_LEADERBOARD = 20;
    public const int MAX_NUMBER = 131072;
    public const int MAX_POWER_UP_CAN_USE = 5;
    public const float TIME_WAIT_END_GAME = 5f;

    public static bool IsTapMoreGame;
}
