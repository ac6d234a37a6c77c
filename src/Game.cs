/*
 * The game's shared state: the round's car life, score and seconds, whether the clock runs, the
 * light and music settings and the control type, and the one leaderboard that the score goes to.
 */
using UnityEngine;

public class Game {
	public enum gameControlTypes { KEYBOARD, TYPE1, TYPE2 };

	public static int carlife = 100;
	public static int score = 0;
	public static int time = 90;

	public static bool isTimeOn = false;
	public static bool useSun = true;
	public static bool useMusic = true;

	public static gameControlTypes control_type = gameControlTypes.KEYBOARD;

	const string leaderboardID = "parking_score";

	public static void submitNewScore()
	{
		Social.ReportScore(score, leaderboardID, delegate(bool success) {
			Debug.Log("Score " + score + (success ? " sent to " : " not sent to ") + leaderboardID);
		});
	}

	public static void openRankingWindow()
	{
		Social.ShowLeaderboardUI();
	}
}
