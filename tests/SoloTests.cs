/*
 * Covers the single-player flow: entering a username, listing saved runs by distance, deleting
 * one, recording a run against a ghost, cancelling a run, and spoken updates. Runs are made with
 * TestScene.Ghost from a user, a distance and seconds, and passed to SoloScreen, whose solo window
 * lists them. scene.Run feeds movement to LocationManager and the Recorder, and results are
 * checked in GhostCache, the run window's fields and the text from Show.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoloTests {
    [Fact]
    public void PlayerNameIsCheckedKeptAndOpensTheSoloScreen() {
        var scene = new TestScene();
        // An empty name shows the placeholder in red; "al" is refused and the window stays;
        // "alice" is stored under "Username" and opens the solo window.
        scene.Tap("usernameWindow/startButton");
        Assert.Contains("usernameWindow/username: <color=\"#FF0000\">Username</color>", scene.Show());
        scene.Type("usernameWindow/username", "al");
        scene.Tap("usernameWindow/startButton");
        Assert.True(scene.manager.usernameWindow.gameObject.activeSelf);
        scene.Type("usernameWindow/username", "alice");
        scene.Frames();
        Assert.Contains("username: <color=\"#FFFFFF\">alice</color>", scene.Show());
        scene.Tap("usernameWindow/startButton");
        Assert.Equal("alice", PlayerPrefs.GetString("Username", null));
        Assert.True(scene.manager.soloWindow.gameObject.activeSelf);
        Assert.False(scene.manager.usernameWindow.gameObject.activeSelf);
    }

    [Fact]
    public void SoloScreenListsTheRunsOfADistanceFastestFirst() {
        var slow = TestScene.Ghost("alice", 3000, 1200);
        var fast = TestScene.Ghost("alice", 3000, 900);
        var scene = TestScene.SoloScreen(slow, fast, TestScene.Ghost("alice", 1000, 300));
        // The list starts with the 1000 m run at 00:05:00; buttonB switches to the 3000 m runs,
        // fastest (900 s, 00:15:00) first and selected.
        Assert.Contains("soloWindow/itemPrefab(Clone)/timeText: 00:05:00", scene.Show());
        scene.Tap("soloWindow/buttonB");
        scene.Frames(10);
        var screen = scene.Show();
        Assert.Contains("soloWindow/buttonB/background [selected]", screen);
        Assert.Contains("itemPrefab(Clone)[1]/background [selected]\nsoloWindow/itemPrefab(Clone)[1]/timeText: 00:15:00", screen);
        Assert.Contains("itemPrefab(Clone)[2]/timeText: 00:20:00\nsoloWindow/itemPrefab(Clone)[2]/dateText: " + slow.start.ToString("dd MMMM yyyy"), screen);
        Assert.DoesNotContain("itemPrefab(Clone)[2]/background [selected]", screen);
        // After tapping row 2 and then row 1, only the slow run is loaded, with distance target
        // 3000.
        scene.Tap("soloWindow/itemPrefab(Clone)[2]");
        scene.Tap("soloWindow/itemPrefab(Clone)[1]");
        scene.Tap("soloWindow/startButton");
        Assert.True(scene.manager.runWindow.gameObject.activeSelf);
        Assert.Equal(3000, scene.manager.runWindow.distanceTarget);
        Assert.Equal(slow._id, scene.manager.runWindow.loadedRecordings.Single()._id);
    }

    [Fact]
    public void DeleteRemovesTheRunFile() {
        var ghost = TestScene.Ghost("alice", 1000, 300);
        var scene = TestScene.SoloScreen(ghost, TestScene.Ghost("alice", 1000, 400));
        // Delete buttons show only after deleteButton is tapped; rows carry an index while two
        // remain and none when one is left.
        Assert.Null(Player.Find("soloWindow/itemPrefab(Clone)[1]/deleteButton"));
        scene.Tap("soloWindow/deleteButton");
        Assert.Contains("soloWindow/itemPrefab(Clone)[2]/deleteButton\n", scene.Show());
        scene.Tap("soloWindow/itemPrefab(Clone)[1]/deleteButton");
        // Deleting removes the run from Cache and leaves one row and one stored ghost.
        Assert.False(Cache.Exists(ghost._id));
        Assert.Equal(1, scene.manager.soloWindow.Count);
        Assert.NotNull(Player.Find("soloWindow/itemPrefab(Clone)/deleteButton"));
        scene.Tap("soloWindow/closeDeleteButton");
        Assert.Null(Player.Find("soloWindow/itemPrefab(Clone)/deleteButton"));
        Assert.Single(GhostCache.GetAll());
    }

    [Fact]
    public void ARunAgainstAGhostIsRecordedCutSavedAndRanked() {
        var ghost = TestScene.Ghost("bob", 1000, 200);
        var scene = TestScene.SoloScreen(ghost);
        scene.Tap("soloWindow/startButton");
        Assert.Contains("waitingMessage: Weak GPS Signal..", scene.Show());
        // The first Run call leaves the location active but inaccurate; the second makes it ready
        // and removes the waiting message.
        scene.Run(1, 0, 1, 25);
        Assert.True(LocationManager.IsActiveButInaccurate());
        scene.Run(1, 0, 1, 5, 1);
        Assert.True(LocationManager.IsRunningAndReady);
        Assert.DoesNotContain("waitingMessage", scene.Show());
        scene.Tap("runWindow/startButton");
        Assert.True(Recorder.IsRecording);
        scene.Run(3, 10);
        // Three points one second apart give offsets 0, 1 and 2, and two 10 m steps give 20 m.
        Assert.Equal(new[] { 0f, 1, 2 }, Recorder.Current.points.Select(p => p.offset));
        Assert.Equal(20, Recorder.Current.RealDistance, 0.1);
        var screen = scene.Show();
        Assert.Contains("runWindow/distanceText: 20m", screen);
        Assert.Contains("runWindow/runLine/prefab(Clone)/nameText: bob", screen);
        Assert.Contains("runWindow/runLine/positionText: 1st Place", screen);
        // The ghost's distance shows as negative metres while the runner is in first place.
        Assert.Matches("prefab\\(Clone\\)/distanceText: -\\d+m", screen);
        // The run goes past 1000, yet the saved ghost, stored next to bob's, is cut to exactly
        // 1000 m and 150 s.
        scene.Run(11, 100, 15, 5, 1);
        Assert.Equal(2, GhostCache.GetAll().Count);
        var saved = GhostCache.GetAll().Single(g => g._id != ghost._id);
        Assert.Equal(1000, saved.RealDistance);
        Assert.Equal(150, saved.RealDuration, 0.01);
        Assert.True(scene.manager.soloResultsWindow.gameObject.activeSelf);
        Assert.False(Recorder.IsRecording);
        screen = scene.Show();
        Assert.Contains("soloResultsWindow/itemPrefab(Clone)[1]/placement: 1st\nsoloResultsWindow/itemPrefab(Clone)[1]/username: YOU\nsoloResultsWindow/itemPrefab(Clone)[1]/time: 00:02:30", screen);
        Assert.Contains("soloResultsWindow/itemPrefab(Clone)[2]/placement: 2nd\nsoloResultsWindow/itemPrefab(Clone)[2]/username: bob", screen);
        scene.Tap("soloResultsWindow/closeButton");
        Assert.True(scene.manager.soloWindow.gameObject.activeSelf);
    }

    [Fact]
    public void CancelKeepsNoUnfinishedRun() {
        var scene = TestScene.SoloScreen();
        scene.StartRun("soloWindow/startButton");
        scene.Run(5, 50);
        scene.Tap("runWindow/cancelButton");
        // Cancelling mid-run stops recording and stores nothing.
        Assert.False(Recorder.IsRecording);
        Assert.Empty(GhostCache.GetAll());
        Assert.True(scene.manager.soloWindow.gameObject.activeSelf);
    }

    [Fact]
    public void VoiceUpdatesNameTheGhostsAtTheSetInterval() {
        var scene = TestScene.SoloScreen(TestScene.Ghost("bob", 1000, 200));
        scene.Tap("soloWindow/settingsButton");
        scene.Tap("settingsOverlay/voiceBSetting");
        scene.Tap("settingsOverlay/closeButton");
        scene.StartRun("soloWindow/startButton");
        scene.Run(3, 300, 30);
        // Voice B sets a 60000 interval; after 600 m with bob 300 m behind, exactly one update is
        // spoken.
        Assert.Equal("speech: 600 metres. bob 300 metres behind.\n", scene.output.ToString());
    }
}
