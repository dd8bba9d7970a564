/*
 * Drives one live run. It shows GPS readiness, elapsed time, distance and a race line against the
 * chosen ghosts, and ends the run automatically at the target distance. StartRun begins recording
 * through the static Recorder, renames duplicate ghost usernames and feeds every ghost point to
 * BackgroundRunProvider. Update polls Recorder.Current each frame; once the target is reached, it
 * stops the run, opens the solo or multi results window and resets the recorder. StopRun and
 * SaveRun keep only completed runs, caching them locally and, in multiplayer, also saving them
 * through ApiClient.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class RunWindow : MonoBehaviour {
    public TextMesh distanceText;
    public TextMesh durationText;
    public SpriteRenderer button;
    public Sprite activeSprite;
    public Sprite inactiveSprite;
    public InputElement cancelButton;
    public InputElement startButton;

    [Header("Containers")]
    public GameObject readyContainer;
    public GameObject waitingContainer;
    public TextMesh waitingMessage;

    public RunLine runLine;
    /// <summary>
    /// Chooses which results window, cancel destination and save path are used.
    /// </summary>
    public bool isMultiplayer;

    [Header("Settings")]
    public List<Ghost> loadedRecordings = new List<Ghost>();
    /// <summary>
    /// Finish distance compared against RealDistance, which Update displays in metres.
    /// </summary>
    public int distanceTarget = 100;

    void OnEnable() {
        cancelButton.OnClick += CancelButton_OnClick;
        startButton.OnClick += StartButton_OnClick;
        durationText.text = "00:00:00";
        distanceText.text = "0m";
        runLine.Clear();
    }

    void OnDisable() {
        cancelButton.OnClick -= CancelButton_OnClick;
        startButton.OnClick -= StartButton_OnClick;

        // Resets the recorder whenever the window is left, even if a run is still in progress.
        Recorder.Reset();
    }

    void CancelButton_OnClick(InputElement arg1, InputItem arg2) {
        // Stopping first lets SaveRun keep a completed run before the window switch disables this
        // one and OnDisable resets the recorder.
        StopRun();
        if (isMultiplayer) {
            WindowManager.ShowMultiRunWindow();
        } else {
            WindowManager.ShowSoloRunWindow();
        }
    }

    void StartButton_OnClick(InputElement arg1, InputItem arg2) {
        Debug.Log("ClickStart");
        if (Recorder.IsRecording) {
            StopRun();
        } else {
            StartRun();
        }
    }

    void Update() {
        var ready = LocationManager.IsRunningAndReady;
        readyContainer.SetActive(ready);
        waitingContainer.SetActive(!ready);
        waitingMessage.text = LocationManager.IsActiveButInaccurate() ? "Weak GPS Signal.." : "Waiting on GPS..";

        // There is nothing to show until a run has started.
        if (Recorder.Current == null) {
            return;
        }

        float runDistance = Recorder.Current.RealDistance;
        // Seconds since the start, used as the race line's time position.
        float runOffset = (float)(System.DateTime.UtcNow - Recorder.Current.start).TotalSeconds;

        // While recording, the clock runs to now; after stopping, it freezes at start plus
        // RealDuration.
        var finishTime = Recorder.IsRecording ? System.DateTime.UtcNow : Recorder.Current.start.AddSeconds(Recorder.Current.RealDuration);
        var start = Recorder.Current.start;
        var duration = finishTime - start;
        durationText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", duration.Hours, duration.Minutes, duration.Seconds);
        runLine.Set(runDistance, runOffset);

        // Below 1000 m the distance shows whole metres (734.6 becomes 735m); from 1000 up it shows
        // kilometres with two decimals (1234.5 becomes 1.23km).
        if (runDistance < 1000) {
            distanceText.text = runDistance.ToString("N0") + "m";
        } else {
            distanceText.text = (runDistance / 1000).ToString("#0.00") + "km";
        }

        // Reaching the target ends the run here, so the player does not have to press stop.
        if (Recorder.Current.RealDistance >= distanceTarget) {
            StopRun();
            Debug.Log("STOP RUN RunDistance:" + runDistance + "/" + Recorder.Current.RealDistance +
                              " RunOffset:" + runOffset + "/" + Recorder.Current.RealDuration);

            if (isMultiplayer) {
                WindowManager.ShowMultiResultsWindow(Recorder.Current, loadedRecordings);
            } else {
                WindowManager.ShowSoloResultsWindow(Recorder.Current, loadedRecordings);
            }

            // Reset comes only after the results window has received Recorder.Current.
            Recorder.Reset();
        }
    }

    public void StartRun() {
        // Ignored while already recording, or until GPS is ready.
        if (Recorder.IsRecording || !LocationManager.IsRunningAndReady) {
            return;
        }

        // Keeps the screen awake for the run; StopRun restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Recorder.Start(ApiClient.Username, distanceTarget);
        // Duplicate names get numbered suffixes so each ghost has a distinct label. Three ghosts
        // named Sam become Sam, Sam 1 and Sam 2, because the counter is read and then
        // post-incremented.
        var usernames = new Dictionary<string, int>();
        for (var i = 0; i < loadedRecordings.Count; i++) {
            var ghost = loadedRecordings[i];
            var cleanedUsername = ghost.username;
            if (usernames.ContainsKey(ghost.username)) {
                cleanedUsername = ghost.username + " " + usernames[ghost.username]++;
            } else {
                usernames.Add(ghost.username, 1);
            }
            // Each entry is replaced by a new Ghost that carries the cleaned name plus only the
            // listed fields.
            loadedRecordings[i] = new Ghost {
                _id = ghost._id,
                start = ghost.start,
                username = cleanedUsername,
                distanceTarget = ghost.distanceTarget,
                points = ghost.points,
                isSaved = ghost.isSaved,
            };
        }

        foreach (var item in loadedRecordings) {
            foreach (var step in item.points) {
                // Offsets are converted from seconds to whole milliseconds by truncation, so
                // 12.3456 s becomes 12345.
                BackgroundRunProvider.AddGhost(
                    item.username,
                    (int)(step.offset * 1000),
                    step.latitude,
                    step.longitude
                );
            }
        }

        runLine.Load(loadedRecordings);
        button.sprite = activeSprite;

        Analytics.CustomEvent("runStart", new Dictionary<string, object>()
        {
            { "distanceTarget", distanceTarget },
            { "multiPlayer", isMultiplayer }
        });
    }

    public void StopRun() {
        if (!Recorder.IsRecording) {
            return;
        }

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        Recorder.Stop();
        // Saving uses Recorder.Current after Stop, so it sees the final recorded distance and
        // duration.
        SaveRun(Recorder.Current);
        button.sprite = inactiveSprite;
    }

    public void SaveRun(Ghost ghost) {
        // A run short of its target is only reported as cancelled; it is never cached or sent to
        // the API.
        if (ghost.RealDistance < ghost.distanceTarget) {
            Debug.Log("Ghost did not complete run: " + ghost.RealDistance + "/" + ghost.distanceTarget);

            Analytics.CustomEvent("runCancelled", new Dictionary<string, object>()
            {
                { "distanceTarget", ghost.distanceTarget },
                { "multiPlayer", isMultiplayer },
                { "duration", ghost.RealDuration }
            });

            return;
        }

        Analytics.CustomEvent("runComplete", new Dictionary<string, object>()
        {
            { "distanceTarget", ghost.distanceTarget },
            { "multiPlayer", isMultiplayer },
            { "duration", ghost.RealDuration }
        });

        Debug.Log("Target:" + ghost.distanceTarget + " Distance:" + ghost.RealDistance + " time:" + ghost.RealDuration);
        // Concat is applied before caching; the logs on either side record distance and time
        // before and after it.
        ghost.Concat(ghost.distanceTarget);
        Debug.Log("Target:" + ghost.distanceTarget + " Distance:" + ghost.RealDistance + " time:" + ghost.RealDuration);
        GhostCache.Save(ghost);
        if (isMultiplayer) {
            // Marked unsaved before the API call; MultiRunWindow shows a spinner for ghosts whose
            // isSaved is false.
            ghost.isSaved = false;
            Debug.Log("Saving ghost via api");
            float previousBestTime;
            // The previousBestTime from Save feeds the overlay's comparison, where zero or less
            // means no previous run.
            ApiClient.Save(ghost, out previousBestTime);
            WindowManager.OpenRunResultOverlay(ghost.RealDuration, previousBestTime);
        }
    }
}
