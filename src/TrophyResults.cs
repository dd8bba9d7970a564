/*
 * Shows challenge results sorted by shortest duration. OnEnable clears the list, shows loading and
 * a placeholder title, and calls ApiClient.GetResults with OnLoadResults as callback. A null
 * result leaves the title as "..." and shows the no-items state. Each row shows username, duration
 * as hh:mm:ss and an "x"-prefixed score that is hidden when zero, then rows are numbered from 1.
 */
using UnityEngine;
using System;

public class TrophyResults : PrefabList<TrophyResultsItem>
{
	public GameObject loadingContainer;
	public GameObject noItemsContainer;
	public TextMesh distanceText;

	void OnEnable()
	{
		Clear();
		loadingContainer.SetActive(true);
		noItemsContainer.SetActive(false);
		distanceText.text = "...";
		ApiClient.GetResults(OnLoadResults);
	}

	void OnLoadResults(ChallengeResult results)
	{
		Clear();
		loadingContainer.SetActive(false);
		if (results != null)
		{
			distanceText.text = Ghost.ToDistanceText(results.distance) + " Results";
			foreach (ChallengeResult.ChallengeResultItem resultItem in results.results)
			{
				TrophyResultsItem item = Add();
				item.duration = resultItem.duration;
				item.usernameText.text = resultItem.username;
				item.scoreText.text = "x" + resultItem.score.ToString("N0");
				item.durationText.text = TextTools.ToTime(TimeSpan.FromSeconds(resultItem.duration));
				item.scoreText.gameObject.SetActive(resultItem.score != 0);
			}
		}
		Sort((a, b) =>
		{
			// Returns -1 when a has the shorter duration, so the fastest come first.
			return a.duration == b.duration ? 0 : a.duration < b.duration ? -1 : 1;
		});

		int placement = 0;
		foreach (TrophyResultsItem item in All())
		{
			item.placementText.text = ++placement + ".";
		}


		noItemsContainer.gameObject.SetActive(Count == 0);
	}

}
