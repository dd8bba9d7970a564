/*
 * Tab container switching between the group leaderboard and the challenge results. The two buttons
 * call ViewLeaderboard or ViewChallenge, which set both buttons' selection and activate exactly
 * one of the two views.
 */
using UnityEngine;

public class TrophyWindow : MonoBehaviour
{
	public DistanceMenuItem challegeButton;
	public DistanceMenuItem leaderboardButton;
	public ThropyLeaderboard leaderboardWindow;
	public TrophyResults resultsWindow;

	void OnEnable()
	{
		challegeButton.input.OnClick += Challenge_OnClick;
		leaderboardButton.input.OnClick += Leaderboard_OnClick;

		// Defaults to the leaderboard only when neither view is active, so a tab already shown,
		// e.g. after ViewChallenge, is kept on re-enable.
		if (!leaderboardWindow.gameObject.activeSelf && !resultsWindow.gameObject.activeSelf)
		{
			ViewLeaderboard();
		}

	}
	void OnDisable()
	{
		challegeButton.input.OnClick -= Challenge_OnClick;
		leaderboardButton.input.OnClick -= Leaderboard_OnClick;
	}

	void Leaderboard_OnClick(InputElement arg1, InputItem arg2)
	{
		ViewLeaderboard();
	}

	void Challenge_OnClick(InputElement arg1, InputItem arg2)
	{
		ViewChallenge();
	}

	public void ViewLeaderboard()
	{
		challegeButton.SetSelected(false);
		leaderboardButton.SetSelected(true);
		leaderboardWindow.gameObject.SetActive(true);
		resultsWindow.gameObject.SetActive(false);
	}

	public void ViewChallenge()
	{
		challegeButton.SetSelected(true);
		leaderboardButton.SetSelected(false);
		leaderboardWindow.gameObject.SetActive(false);
		resultsWindow.gameObject.SetActive(true);
	}
}
