/*
 * Lists stored ghosts recorded for one of three distances (1000, 3000 or 5000) so the user can
 * pick which to run against. A distance button calls Select, which marks that tab and rebuilds the
 * list from GhostCache, keeping only ghosts for that distance, fastest at that distance first,
 * with the first one preselected. Ghost items toggle selection on click, and the start button
 * sends the selected ghosts and distanceTarget to WindowManager.ShowRunWindow. A delete mode shows
 * an overlay and per-item delete buttons; a deletion reloads the list. Button handlers are
 * attached in OnEnable and detached in OnDisable, and item handlers are detached before each
 * rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SoloRunWindow : PrefabList<GhostListItem>
{
	public DistanceMenuItem buttonA;
	public DistanceMenuItem buttonB;
	public DistanceMenuItem buttonC;
	public InputElement settingsButton;
	public InputElement deleteButton;
	public InputElement closeDeleteButton;
	public GameObject deleteOverlay;
	public InputElement startButton;
	/// <summary>
	/// All cached ghosts, refilled by ReloadList before filtering by distance.
	/// </summary>
	private List<Ghost> allGhosts;
	public GameObject noItemsContainer;
	public const int Distance1 = 1000;
	public const int Distance2 = 3000;
	public const int Distance3 = 5000;
	/// <summary>
	/// Starts at 100, but Awake's Select(buttonA) sets it to Distance1 before any list is built.
	/// </summary>
	private int distanceTarget = 100;

	void Awake()
	{
		// Builds the list once here; OnEnable rebuilds it again.
		Select(buttonA);


	}
	void OnEnable()
	{
		// Each enable starts out of delete mode.
		HideDelete();
		buttonA.input.OnClick += Input_OnClick;
		buttonB.input.OnClick += Input_OnClick;
		buttonC.input.OnClick += Input_OnClick;
		startButton.OnClick += StartButton_OnClick;
		settingsButton.OnClick += SettingsButton_OnClick;
		deleteButton.OnClick += DeleteButton_OnClick;
		closeDeleteButton.OnClick += CloseDeleteButton_OnClick;
		ReloadList();
	}
	void OnDisable()
	{
		HideDelete();
		buttonA.input.OnClick -= Input_OnClick;
		buttonB.input.OnClick -= Input_OnClick;
		buttonC.input.OnClick -= Input_OnClick;
		startButton.OnClick -= StartButton_OnClick;
		settingsButton.OnClick -= SettingsButton_OnClick;
		deleteButton.OnClick -= DeleteButton_OnClick;
		closeDeleteButton.OnClick -= CloseDeleteButton_OnClick;
	}

	void SettingsButton_OnClick(InputElement arg1, InputItem arg2)
	{
		WindowManager.OpenSettingsOverlay();
	}

	void ShowDelete()
	{
		//activate overlay
		deleteOverlay.SetActive(true);
		//swap ticket icons
		deleteButton.gameObject.SetActive(false);
		closeDeleteButton.gameObject.SetActive(true);
		//activate delete icons
		foreach (GhostListItem item in All())
		{
			item.deleteButton.gameObject.SetActive(IsDeleteVisible(item.transform));
		}
	}

	void HideDelete()
	{
		//deactivate overlay
		deleteOverlay.SetActive(false);
		//swap tickets
		deleteButton.gameObject.SetActive(true);
		closeDeleteButton.gameObject.SetActive(false);
		//deactivate delete icons
		foreach (GhostListItem item in All())
		{
			item.deleteButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The list is rebuilt after the deletion, and delete mode stays on because ReloadList
	/// re-applies the overlay state to the new delete buttons.
	/// </summary>
	void OnClickGhostDelete(InputElement element, InputItem arg2)
	{
		//delete ghost
		GhostCache.Delete(element.GetComponentInParent<GhostListItem>().recording._id);
		//refresh list
		ReloadList();
	}

	void CloseDeleteButton_OnClick(InputElement arg1, InputItem arg2)
	{
		HideDelete();
	}

	void DeleteButton_OnClick(InputElement arg1, InputItem arg2)
	{
		ShowDelete();
	}

	void StartButton_OnClick(InputElement arg1, InputItem arg2)
	{
		// Only toggled-on items are passed, so the list is empty if the user deselected every
		// ghost.
		List<Ghost> loadedRecordings = new List<Ghost>();
		foreach (GhostListItem item in All())
		{
			if (item.isSelected)
			{
				loadedRecordings.Add(item.recording);
			}
		}

		WindowManager.ShowRunWindow(loadedRecordings, distanceTarget, false);
	}

	void Input_OnClick(InputElement element, InputItem input)
	{
		Select(element.GetComponent<DistanceMenuItem>());
	}

	void Select(DistanceMenuItem item)
	{
		buttonA.SetSelected(item == buttonA);
		buttonB.SetSelected(item == buttonB);
		buttonC.SetSelected(item == buttonC);
		// Anything that is neither buttonA nor buttonB falls to Distance3; e.g. buttonB gives
		// 3000.
		distanceTarget = item == buttonA ? Distance1 : item == buttonB ? Distance2 : Distance3;
		ReloadList();
	}

	/// <summary>
	/// Delete buttons show only for items whose world y is strictly between -2.35 and 3.55; e.g. an
	/// item at y 4 keeps its button hidden.
	/// </summary>
	bool IsDeleteVisible(Transform target)
	{
		return target.position.y < 3.55f && target.position.y > -2.35f;
	}

	void ReloadList()
	{
		allGhosts = GhostCache.GetAll();
		allGhosts.Sort((Ghost a, Ghost b) =>
		{
			return a.RealDuration.CompareTo(b.RealDuration);
		});
		//First remove events
		foreach (GhostListItem item in All())
		{
			item.input.OnClick -= OnClickGhostItem;
			item.deleteButton.OnClick -= OnClickGhostDelete;
		}
		Clear();
		List<Ghost> loadedRecordings = new List<Ghost>();
		foreach (Ghost ghost in allGhosts)
		{
			// Only ghosts recorded for the selected distance are kept.
			if (ghost.distanceTarget == distanceTarget)
			{
				loadedRecordings.Add(ghost);
			}
		}
		// Orders by time taken to reach the target distance, fastest first.
		loadedRecordings.Sort((Ghost a, Ghost b) =>
		{
			return a.TimeAtDistance(distanceTarget).CompareTo(b.TimeAtDistance(distanceTarget));
		});

		foreach (Ghost recording in loadedRecordings)
		{
			GhostListItem item = Add();
			item.recording = recording;
			item.input.OnClick += OnClickGhostItem;
			item.deleteButton.OnClick += OnClickGhostDelete;
			// In delete mode, new items get their delete button right away, subject to the same y
			// range check.
			item.deleteButton.gameObject.SetActive(deleteOverlay.activeSelf && IsDeleteVisible(item.transform));
			// Count has just grown by the Add above, so only the first (fastest) item starts
			// selected.
			item.SetSelected(Count == 1);
			// Shows the whole recording's duration as hh:mm:ss, not the time at the target
			// distance used for ordering.
			item.timeText.text = TextTools.ToTime(TimeSpan.FromSeconds(recording.RealDuration));
			item.dateText.text = recording.start.ToString("dd MMMM yyyy");
		}
		noItemsContainer.SetActive(Count == 0);
	}

	private void OnClickGhostItem(InputElement element, InputItem input)
	{
		GhostListItem item = element.GetComponent<GhostListItem>();
		// Each click flips one item, so several ghosts can be selected at once.
		item.SetSelected(!item.isSelected);
	}
}
