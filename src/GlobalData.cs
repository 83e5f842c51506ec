/// <summary>
/// What lasts between scenes for one run of the app: the mode and level being played and the
/// counters that decide when a video, rate prompt or interstitial is offered.
/// </summary>
public static class GlobalData
{
	public enum GameMode
	{
		CLASSIC_MODE,
		ENDLESS_MODE,
		BONUS_MODE,
		NORMAL_MODE,
		DURATION_MODE
	}

	public static GameMode gameMode = GameMode.CLASSIC_MODE;
	public static int currentLevel = 1;
	public static int VideoCount;
	public static int LoseCount;
	public static int RateCount;

	public static int GetCurrentLevel()
	{
		return currentLevel;
	}
}
