/*
 * Drives whole screens through a TestScene: each test builds a scene, taps objects by path,
 * advances frames and reads the screen back as text from Show, with lines such as "path: text" or
 * "path [selected]". Assertions then check that text, PlayerPrefs, static state on ApiClient,
 * Recorder and LocationTrackerService, and which windows of scene.manager are active. The API test
 * starts the server with TestScene.Server and waits on each asynchronous reply with scene.Until
 * before asserting, so the order of calls matters. Static fields such as ApiClient.Group and
 * Username are assigned directly to steer the scene.
 */
using System.Linq;
using com.renrorel.running;
using UnityEngine;
using Xunit;

public class AppTests {
    [Fact]
    public void SettingsShowTheGroupLeaveOnlyOnAcceptAndKeepTheVoiceInterval() {
        var scene = TestScene.SoloScreen();
        scene.Tap("soloWindow/settingsButton");
        scene.Tap("settingsOverlay/voiceBSetting");
        // Ten frames pass before Show, so the selection marks read below are the ones after those
        // frames have run.
        scene.Frames(10);
        var screen = scene.Show();
        Assert.Contains("settingsOverlay/voiceBSetting/background [selected]", screen);
        Assert.DoesNotContain("voiceASetting/background [selected]", screen);
        // With no group set, the overlay has no codeText line; it appears below once
        // ApiClient.Group has a value and a frame runs.
        Assert.DoesNotContain("codeText", screen);
        // Choosing voice B stores 60000 under "SpeachInterval"; the default 0 makes the check fail
        // if nothing was stored.
        Assert.Equal(60000, PlayerPrefs.GetInt("SpeachInterval", 0));
        scene.Tap("settingsOverlay/voiceCSetting");
        // Voice C sets the static interval to 0.
        Assert.Equal(0, SettingsWindow.SpeachInterval);

        // Assigning the group directly and running one frame is enough for the overlay's inGroup
        // part to show the code.
        ApiClient.Group = "ABC123";
        scene.Frames();
        Assert.Contains("settingsOverlay/inGroup/codeText: ABC123", scene.Show());
        scene.Tap("settingsOverlay/inGroup/leaveGroupButton");
        Assert.Contains("overlay/messageText: Leave your group?", scene.Show());
        // Declining the confirmation leaves the group unchanged; only the accept path below clears
        // it and closes the overlay.
        scene.Tap("overlay/declineButton");
        Assert.Equal("ABC123", ApiClient.Group);
        scene.Tap("settingsOverlay/inGroup/leaveGroupButton");
        scene.Tap("overlay/acceptButton");
        Assert.Null(ApiClient.Group);
        Assert.False(scene.manager.overlay.gameObject.activeSelf);

        // After leaving, the noGroup part shows, and its join button closes settings and opens the
        // join/create window.
        scene.Tap("settingsOverlay/noGroup/joinGroupButton");
        Assert.False(scene.manager.settingsOverlay.gameObject.activeSelf);
        Assert.True(scene.manager.joinCreateGroupWindow.gameObject.activeSelf);
    }

    [Fact]
    public void TheMenuSwitchesScreensOnlyWhileOpen() {
        var scene = TestScene.SoloScreen();
        // The menu starts at y -4.6, within 0.01.
        Assert.Equal(-4.6f, scene.manager.menu.transform.position.y, 0.01);
        scene.Tap("menu/trophyButton");
        Assert.True(scene.manager.trophyWindow.gameObject.activeSelf);
        scene.Frames(10);
        Assert.Contains("menu/trophyButton/background [selected]", scene.Show());
        Assert.DoesNotContain("menu/singleButton/background [selected]", scene.Show());
        scene.Tap("menu/singleButton");
        Assert.True(scene.manager.soloWindow.gameObject.activeSelf);
        scene.Tap("soloWindow/startButton");
        scene.Frames(30);
        // Thirty frames after a run starts the menu has moved down to -5.7.
        Assert.Equal(-5.7f, scene.manager.menu.transform.position.y, 0.01);
        // The menu is moved back to its starting position by hand while the run is still going;
        // the tap below then leaves the run window active.
        scene.manager.menu.transform.position = new Vector3(0, -4.6f, -1);
        scene.Tap("menu/trophyButton");
        Assert.True(scene.manager.runWindow.gameObject.activeSelf);
    }

    [Fact]
    public void TheGpsServiceStopsInTheBackgroundUnlessARunIsRecording() {
        var scene = new TestScene();
        Assert.True(LocationTrackerService.IsRunning());
        // Pausing stops the location service at once, and frames run while paused do not restart
        // it.
        Engine.Pause(true);
        Assert.False(LocationTrackerService.IsRunning());
        scene.Frames();
        Assert.False(LocationTrackerService.IsRunning());
        Engine.Pause(false);
        scene.Frames();
        Assert.True(LocationTrackerService.IsRunning());
        // Once Recorder.Start has begun a recording, pausing no longer stops the service.
        Recorder.Start("alice", 1000);
        Engine.Pause(true);
        Assert.True(LocationTrackerService.IsRunning());
    }

    [Fact]
    public void ApiClientCallsReachTheServer() {
        // The server must be running before the scene is built for "bob".
        TestScene.Server();
        var scene = new TestScene(true, "bob");
        bool? joined = null;
        // Replies arrive on later frames, so each nullable flag starts as null and scene.Until
        // pumps frames until the callback sets it.
        ApiClient.CreateGroup(ok => joined = ok);
        scene.Until(() => joined != null);
        var code = ApiClient.Group;
        // A created group code is six characters long.
        Assert.Equal(6, code.Length);
        ApiClient.Username = "alice";
        joined = null;
        // A wrong code reports false and leaves Group null.
        ApiClient.JoinGroup("WRONG1", ok => joined = ok);
        scene.Until(() => joined != null);
        Assert.False(joined);
        Assert.Null(ApiClient.Group);
        ApiClient.JoinGroup(code, ok => joined = ok);
        // The wait checks the group code itself, because joined still holds false from the failed
        // attempt and is already non-null.
        scene.Until(() => ApiClient.Group == code);

        ApiClient.GetGroup();
        scene.Until(() => ApiClient.GroupOverview != null);
        // Creator and joiner are both listed; keys are sorted so their order does not matter.
        Assert.Equal(new[] { "alice", "bob" }, ApiClient.GroupOverview.group.members.Keys.OrderBy(k => k));
        // The group's challenge is 1000 and it ends more than 23 hours from now.
        Assert.Equal(1000, ApiClient.GroupOverview.group.challenge);
        Assert.True(ApiClient.GroupOverview.challengeEnd > System.DateTime.UtcNow.AddHours(23));

        float previous;
        // Save returns true when the run is accepted and gives the previous best duration, 0 when
        // there was none; the ghost is in GroupOverview at once, before the reply marks it saved.
        var slow = TestScene.Ghost("alice", 1000, 300);
        // isSaved is reset so the Until below waits for the server's reply.
        slow.isSaved = false;
        Assert.True(ApiClient.Save(slow, out previous));
        Assert.Equal(0, previous);
        Assert.Contains(slow, ApiClient.GroupOverview.ghosts);
        scene.Until(() => slow.isSaved);
        // A faster 250 s run replaces alice's ghost and reports 300 as previous; a slower 280 s
        // run after it is refused with previous 250.
        var fast = TestScene.Ghost("alice", 1000, 250);
        fast.isSaved = false;
        Assert.True(ApiClient.Save(fast, out previous));
        Assert.Equal(300, previous);
        Assert.Same(fast, ApiClient.GroupOverview.ghosts.Single(g => g.username == "alice"));
        scene.Until(() => fast.isSaved);
        Assert.False(ApiClient.Save(TestScene.Ghost("alice", 1000, 280), out previous));
        Assert.Equal(250, previous);

        ApiClient.Username = "bob";
        // With bob at 200 s and alice at 250 s, results list bob first, scoring 1 for first place
        // and 0 for second.
        Save(scene, TestScene.Ghost("bob", 1000, 200));
        ChallengeResult results = null;
        ApiClient.GetResults(r => results = r);
        scene.Until(() => results != null);
        Assert.Equal(new[] { "bob", "alice" }, results.results.Select(r => r.username));
        Assert.Equal(new[] { 200f, 250 }, results.results.Select(r => r.duration));
        Assert.Equal(new[] { 1, 0 }, results.results.Select(r => r.score));
    }

    /// <summary>
    /// Saves a ghost and pumps frames until it is marked saved; Save's return value and previous
    /// are ignored.
    /// </summary>
    static void Save(TestScene scene, Ghost ghost) {
        ghost.isSaved = false;
        float previous;
        ApiClient.Save(ghost, out previous);
        scene.Until(() => ghost.isSaved);
    }
}
