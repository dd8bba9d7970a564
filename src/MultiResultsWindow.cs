/*
 * Shows a finished multiplayer run ranked against the group ghosts it raced. Set rebuilds the
 * leaderboard from the current run plus the loaded recordings, fastest first. Closing returns to
 * the multi-run window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiResultsWindow : PrefabList<LeaderboardItem> {
    public TextMesh distanceText;
    public InputElement closeButton;

    void OnEnable() {
        closeButton.OnClick += CloseButton_OnClick;
    }

    void OnDisable() {
        closeButton.OnClick -= CloseButton_OnClick;
    }

    void CloseButton_OnClick(InputElement element, InputItem input) {
        WindowManager.ShowMultiRunWindow();
    }

    public void Set(Ghost current, List<Ghost> loadedRecordings) {
        distanceText.text = Ghost.ToDistanceText(current.distanceTarget);

        Clear();
        var all = new List<Ghost>();
        all.Add(current);
        all.AddRange(loadedRecordings);
        // Sorts by ascending RealDuration, so a 300 s run is listed above a 320 s one.
        all.Sort((Ghost a, Ghost b) => { return a.RealDuration.CompareTo(b.RealDuration); });
        for (var i = 0; i < all.Count; i++) {
            var entry = all[i];
            var item = Add();
            item.gameObject.SetActive(true);
            item.time.text = TextTools.ToTime(TimeSpan.FromSeconds(entry.RealDuration));
            // Any entry whose _id matches the current run is labelled YOU instead of its username.
            item.username.text = entry._id == current._id ? "YOU" : entry.username;
            // ToPlace receives the zero-based index, so the fastest entry is passed 0.
            item.placement.text = TextTools.ToPlace(i);
        }
    }
}
