/*
 * Group challenge lobby: lists the group's ghosts, lets the player pick which ones to race, and
 * shows the state of the challenge. Data comes from ApiClient.GroupOverview. LoadGroup draws
 * whatever overview is already held and then requests a fresh one, and the OnGroupReload event
 * redraws the list whenever ApiClient raises it. Update polls every frame, refreshes on a 15
 * second countdown and switches between the loading, active-challenge and waiting views. Selection
 * survives reloads by matching ghost _id, and Start hands the selected ghosts and the challenge
 * distance to the run window in multiplayer mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class MultiRunWindow : PrefabList<GroupGhostListItem> {
    [Header("UI")]
    public InputElement startButton;
    public InputElement settingsButton;
    public InputElement inviteButton;
    public GameObject challengeActiveContainer;
    public GameObject challengeInactiveContainer;
    public GameObject noItemsContainer;
    public GameObject loadingContainer;
    public TextMesh distanceText;
    public TextMesh timeRemainingText;
    public TextMesh timeNextText;
    public InputElement resultsButton;

    /// <summary>
    /// Seconds until the next automatic group refresh; LoadGroup resets it to 15.
    /// </summary>
    float reload = 15f;

    void OnEnable() {
        startButton.OnClick += StartButton_OnClick;
        settingsButton.OnClick += SettingsButton_OnClick;
        inviteButton.OnClick += InviteButton_OnClick;
        resultsButton.OnClick += ResultsButton_OnClick;
        ApiClient.OnGroupReload += ApiClient_OnGroupReload;
        LoadGroup();
        isFirstLoad = true;
    }

    void OnDisable() {
        startButton.OnClick -= StartButton_OnClick;
        settingsButton.OnClick -= SettingsButton_OnClick;
        inviteButton.OnClick -= InviteButton_OnClick;
        resultsButton.OnClick -= ResultsButton_OnClick;
        ApiClient.OnGroupReload -= ApiClient_OnGroupReload;
    }

    /// <summary>
    /// The invite and settings buttons both open the same settings overlay.
    /// </summary>
    void InviteButton_OnClick(InputElement arg1, InputItem arg2) {
        WindowManager.OpenSettingsOverlay();
    }

    void SettingsButton_OnClick(InputElement arg1, InputItem arg2) {
        WindowManager.OpenSettingsOverlay();
    }

    void ResultsButton_OnClick(InputElement arg1, InputItem arg2) {
        WindowManager.ShowTrophyWindow().ViewChallenge();
    }

    void LoadGroup() {
        Debug.Log("MultiRun - LoadGroup");
        reload = 15f;
        // Draws the held overview first, so the list appears without waiting for the GetGroup
        // request below.
        ApiClient_OnGroupReload();
        ApiClient.GetGroup();
    }

    void ApiClient_OnGroupReload() {
        Debug.Log("MultiRun - OnGroupReload");
        if (ApiClient.GroupOverview != null) {
            Load(ApiClient.GroupOverview.ghosts);
        }
    }

    void Update() {
        loadingContainer.SetActive(ApiClient.GroupOverview == null);
        // With a null or empty group code, this calls WindowManager.ShowMultiRunWindow and skips
        // the rest of the frame.
        if (string.IsNullOrEmpty(ApiClient.Group)) {
            WindowManager.ShowMultiRunWindow();
            return;
        }

        // At 60 fps the 15 second countdown lasts about 900 frames before LoadGroup refreshes.
        reload -= Time.deltaTime;
        if (reload <= 0f) {
            LoadGroup();
        }

        var challengeActive = ApiClient.GroupOverview != null 
            && ApiClient.GroupOverview.challengeEnd > DateTime.UtcNow;

        // While loading, both challenge views are hidden so that only the loading container shows.
        if (loadingContainer.activeSelf) {
            challengeActiveContainer.SetActive(false);
            challengeInactiveContainer.SetActive(false);
        } else {
            challengeActiveContainer.SetActive(challengeActive);
            challengeInactiveContainer.SetActive(!challengeActive);
        }

        // There are three cases by time. If there is no overview, or the next challenge is already
        // due, placeholders are shown and the group is reloaded. If the challenge has ended but
        // the next one has not started, the view counts down to challengeNext. Otherwise it shows
        // the active challenge's distance and the time left.
        if (ApiClient.GroupOverview == null 
            || ApiClient.GroupOverview.challengeNext <= DateTime.UtcNow) {
            distanceText.text = "...";
            timeRemainingText.text = "00:00:00";
            LoadGroup();
        } else if (ApiClient.GroupOverview.challengeEnd <= DateTime.UtcNow) {
            timeNextText.text = TextTools.ToTime(ApiClient.GroupOverview.challengeNext - DateTime.UtcNow);
        } else {
            distanceText.text = Ghost.ToDistanceText(ApiClient.GroupOverview.group.challenge);
            timeRemainingText.text = TextTools.ToTime(ApiClient.GroupOverview.challengeEnd - DateTime.UtcNow);
        }

        // Spinners follow each ghost's isSaved flag every frame, not only when the list is built.
        foreach (var item in All()) {
            item.spinner.SetActive(!item.recording.isSaved);
        }
    }

    void ClearList() {
        // Unhooks every item's click handler before Clear, pairing with the subscription that Load
        // adds to each new item.
        foreach (var item in All()) {
            item.input.OnClick -= OnClickGhostItem;
        }
        Clear();
    }

    void OnClickGhostItem(InputElement element, InputItem input) {
        var item = element.GetComponent<GroupGhostListItem>();
        // Any manual click ends first-load mode, so later reloads keep only the ghosts the player
        // actually selected.
        isFirstLoad = false;
        item.SetSelected(!item.isSelected);
    }

    /// <summary>
    /// While true, Load marks every ghost selected; the first item click clears it.
    /// </summary>
    bool isFirstLoad = true;
    void Load(List<Ghost> ghosts) {
        // Selection is captured before the list is cleared and restored by _id, because the rows
        // are rebuilt.
        var oldSelected = GetSelected();
        ClearList();
        // Sorts the passed list in place, so the overview's own ghost list also ends up fastest
        // first.
        ghosts.Sort((Ghost a, Ghost b) => { return a.RealDuration.CompareTo(b.RealDuration); });
        foreach (Ghost ghost in ghosts) {
            var item = Add();
            item.recording = ghost;
            item.input.OnClick += OnClickGhostItem;
            item.SetSelected(isFirstLoad || oldSelected.Find((Ghost o) => { return o._id == ghost._id; }) != null);
            item.gameObject.SetActive(true);
            item.timeText.text = TextTools.ToTime(TimeSpan.FromSeconds(ghost.RealDuration));
            item.usernameText.text = ghost.username;
            // Rank is Count read just after Add, so it follows the sorted order.
            item.rankText.text = Count.ToString();
            item.spinner.SetActive(!ghost.isSaved);
        }
        noItemsContainer.SetActive(Count == 0);
    }

    List<Ghost> GetSelected() {
        var l = new List<Ghost>();
        foreach (var item in All()) {
            if (item.isSelected) {
                l.Add(item.recording);
            }
        }
        return l;
    }

    void StartButton_OnClick(InputElement arg1, InputItem arg2) {
        // Nothing starts until an overview exists, because the challenge distance comes from it.
        if (ApiClient.GroupOverview == null) {
            return;
        }
        var ghosts = GetSelected();
        WindowManager.ShowRunWindow(ghosts, ApiClient.GroupOverview.group.challenge, true);
    }
}
