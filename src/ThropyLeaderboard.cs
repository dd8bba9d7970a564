/*
 * Shows group members ranked by score. OnEnable clears the list, shows the loading state,
 * subscribes to ApiClient.OnGroupReload and requests the group; the handler rebuilds one item per
 * member, sorts by descending score, numbers the rows from 1 and shows the empty state if there
 * are none.
 */
using System.Collections.Generic;
using UnityEngine;
public class ThropyLeaderboard : PrefabList<ThropyLeaderboardItem>
{
	public GameObject loadingContainer;
	public GameObject noItemsContainer;

	void OnEnable()
	{
		Clear();
		loadingContainer.SetActive(true);
		noItemsContainer.SetActive(false);
		ApiClient.OnGroupReload += ApiClient_OnGroupReload;
		ApiClient.GetGroup();
	}
	void OnDisable()
	{
		ApiClient.OnGroupReload -= ApiClient_OnGroupReload;
	}

	void ApiClient_OnGroupReload()
	{
		Clear();
		loadingContainer.SetActive(false);
		// A null overview leaves the list empty, so only the no-items state shows.
		if (ApiClient.GroupOverview != null)
		{
			foreach (KeyValuePair<string, int> member in ApiClient.GroupOverview.group.members)
			{
				ThropyLeaderboardItem item = Add();
				item.score = member.Value;
				item.usernameText.text = member.Key;
				item.scoreText.text = item.score.ToString("N0");
			}
		}
		Sort((a, b) =>
		{
			// Returns -1 when a has the higher score, so bigger scores come first.
			return a.score == b.score ? 0 :  a.score > b.score ? -1 : 1;
		});

		int placement = 0;
		foreach (ThropyLeaderboardItem item in All())
		{
			item.placementText.text = ++placement + ".";
		}

		noItemsContainer.gameObject.SetActive(Count == 0);
	}
}
