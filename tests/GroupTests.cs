/*
 * Drives the group challenge screens against the API server started by TestScene.Server. Helpers
 * build state through ApiClient by creating a group as one user, saving a run, leaving and joining
 * as another, each followed by scene.Until because replies come on later frames. Tests then tap
 * menu and window buttons and check the text from Show, the active windows and
 * ApiClient.GroupOverview. Users are switched by assigning ApiClient.Username, and the one test
 * that stops the server restarts it in a finally block.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GroupTests {
    // Alice on the group screen's side of the menu, with the API stand-in running.
    static TestScene Menu() {
        TestScene.Server();
        return TestScene.SoloScreen();
    }

    /// <summary>
    /// Waits on Group rather than the callback and returns the code the reply set.
    /// </summary>
    static string CreateGroup(TestScene scene, string username) {
        ApiClient.Username = username;
        ApiClient.CreateGroup(ok => { });
        scene.Until(() => ApiClient.Group != null);
        return ApiClient.Group;
    }

    /// <summary>
    /// Saves a 1000 run of the given seconds for the current user and waits until the reply marks
    /// it saved.
    /// </summary>
    static Ghost Save(TestScene scene, float seconds) {
        var ghost = TestScene.Ghost(ApiClient.Username, 1000, seconds);
        ghost.isSaved = false;
        float previous;
        ApiClient.Save(ghost, out previous);
        scene.Until(() => ghost.isSaved);
        scene.Settle();
        return ghost;
    }

    // Bob's group with his run of 200 s; alice joined.
    static TestScene GroupWithBobsRun() {
        var scene = Menu();
        var code = CreateGroup(scene, "bob");
        Save(scene, 200);
        ApiClient.LeaveGroup();
        ApiClient.Username = "alice";
        ApiClient.JoinGroup(code, ok => { });
        scene.Until(() => ApiClient.Group != null);
        return scene;
    }

    [Fact]
    public void CreatingAGroupShowsItsCode() {
        var scene = Menu();
        scene.Tap("menu/multiButton");
        scene.Tap("joinCreateGroupWindow/inputContainer/createButton");
        scene.Until(() => ApiClient.Group != null);
        scene.Frames();
        Assert.Contains("joinCreateGroupWindow/createdContainer/groupCodes: " + ApiClient.Group, scene.Show());
        Assert.True(scene.manager.joinCreateGroupWindow.createdContainer.activeSelf);
        // After leaving and switching screens, the join/create window no longer shows a code.
        ApiClient.LeaveGroup();
        scene.Tap("menu/singleButton");
        scene.Tap("menu/multiButton");
        Assert.DoesNotContain("groupCodes", scene.Show());
    }

    [Fact]
    public void WithoutTheServerNoGroupIsCreated() {
        var scene = Menu();
        // The server is stopped after the scene is built, and finally restarts it even when an
        // assertion fails.
        TestScene.Server(false);
        try {
            scene.Tap("menu/multiButton");
            scene.Tap("joinCreateGroupWindow/inputContainer/createButton");
            scene.Until(() => scene.manager.overlay.gameObject.activeSelf);
            Assert.Contains("overlay/messageText: Failed to connect\ncannot create group.", scene.Show());
            Assert.Null(ApiClient.Group);
            scene.Tap("overlay/acceptButton");
            Assert.False(scene.manager.overlay.gameObject.activeSelf);
        } finally {
            TestScene.Server();
        }
    }

    [Fact]
    public void JoiningAGroupByItsCode() {
        var scene = Menu();
        var code = CreateGroup(scene, "bob");
        ApiClient.LeaveGroup();
        ApiClient.Username = "alice";
        scene.Tap("menu/multiButton");
        scene.Type("joinCreateGroupWindow/inputContainer/codeInput", "AB");
        scene.Tap("joinCreateGroupWindow/inputContainer/joinButton");
        scene.Frames(10);
        // A two-character code is shown in red and no overlay opens.
        Assert.Contains("codeInput: <color=\"#FF0000\">AB</color>", scene.Show());
        Assert.False(scene.manager.overlay.gameObject.activeSelf);
        // A six-character code that no group has comes back as "Group not found."
        scene.Type("joinCreateGroupWindow/inputContainer/codeInput", "ZZZZZZ");
        scene.Tap("joinCreateGroupWindow/inputContainer/joinButton");
        scene.Until(() => scene.manager.overlay.gameObject.activeSelf);
        Assert.Contains("overlay/messageText: Group not found.", scene.Show());
        scene.Tap("overlay/acceptButton");
        scene.Type("joinCreateGroupWindow/inputContainer/codeInput", code);
        scene.Tap("joinCreateGroupWindow/inputContainer/joinButton");
        scene.Until(() => ApiClient.Group == code);
        scene.Frames();
        Assert.True(scene.manager.joinCreateGroupWindow.joinedContainer.activeSelf);
        Assert.Contains("joinCreateGroupWindow/joinedContainer/groupCodes: " + code, scene.Show());
        scene.Tap("joinCreateGroupWindow/joinedContainer/continueButtons");
        Assert.True(scene.manager.multiWindow.gameObject.activeSelf);
    }

    [Fact]
    public void GroupScreenShowsTheChallengeAndTheMembersRuns() {
        var scene = GroupWithBobsRun();
        scene.Tap("menu/multiButton");
        scene.Until(() => ApiClient.GroupOverview != null);
        scene.Settle();
        var screen = scene.Show();
        // The challenge is 1km with remaining time starting 23:59, and bob's 200 s run shows as
        // 00:03:20, selected, at rank 1.
        Assert.Contains("multiWindow/distanceText: 1km\nmultiWindow/timeRemainingText: 23:59:", screen);
        Assert.Contains("multiWindow/itemPrefab(Clone)/background [selected]\nmultiWindow/itemPrefab(Clone)/timeText: 00:03:20\nmultiWindow/itemPrefab(Clone)/usernameText: bob\nmultiWindow/itemPrefab(Clone)/rankText: 1", screen);
        // Marking the ghost unsaved makes its row show a spinner on the next frame.
        ApiClient.GroupOverview.ghosts[0].isSaved = false;
        scene.Frames();
        Assert.Contains("multiWindow/itemPrefab(Clone)/spinner\n", scene.Show());
        int reloads = 0;
        ApiClient.OnGroupReload += () => reloads++;
        // One 16-second frame causes at least one group reload.
        scene.Frames(1, 16);
        Assert.True(reloads > 0);
        scene.Tap("multiWindow/itemPrefab(Clone)");
        scene.Tap("multiWindow/startButton");
        // Starting opens a multiplayer run with target 1000, and loadedRecordings is empty
        // although a row was tapped.
        Assert.True(scene.manager.runWindow.isMultiplayer);
        Assert.Empty(scene.manager.runWindow.loadedRecordings);
        Assert.Equal(1000, scene.manager.runWindow.distanceTarget);
    }

    [Fact]
    public void AGroupTheServerNoLongerKnowsIsLeft() {
        var scene = Menu();
        // A code the server does not know is cleared once the group screen loads, and the
        // join/create window opens.
        ApiClient.Group = "GONE99";
        scene.Tap("menu/multiButton");
        scene.Until(() => ApiClient.Group == null);
        scene.Frames(2);
        Assert.True(scene.manager.joinCreateGroupWindow.gameObject.activeSelf);
    }

    static void ChallengeRun(TestScene scene, double seconds) {
        scene.Tap("menu/multiButton");
        scene.Until(() => ApiClient.GroupOverview != null);
        scene.StartRun("multiWindow/startButton");
        // The run's length in seconds is divided by ten for the Run call, so 150 passes 15.
        scene.Run(11, 101, seconds / 10);
    }

    [Fact]
    public void AFasterChallengeRunIsSentAndShownAtOnce() {
        var scene = GroupWithBobsRun();
        // alice's 150 s beats bob's 200 s, so she is listed first as YOU and bob second; her ghost
        // is in GroupOverview before its save completes.
        ChallengeRun(scene, 150);
        var mine = ApiClient.GroupOverview.ghosts.Single(g => g.username == "alice");
        Assert.Contains("runResultOverlay/messageText: Well done!\nrunResultOverlay/runTimeText: 00:02:", scene.Show());
        var screen = scene.Show();
        Assert.Contains("multiResultsWindow/itemPrefab(Clone)[1]/username: YOU", screen);
        Assert.Contains("multiResultsWindow/itemPrefab(Clone)[2]/placement: 2nd\nmultiResultsWindow/itemPrefab(Clone)[2]/username: bob", screen);
        scene.Until(() => mine.isSaved);
        scene.Tap("runResultOverlay/closeButton");
        scene.Tap("multiResultsWindow/closeButton");
        scene.Frames(10);
        Assert.Contains("multiWindow/itemPrefab(Clone)[1]/usernameText: alice", scene.Show());

        // A slower 180 s run is not submitted, the earlier 2:30 time is shown, and alice's ghost
        // stays the same object.
        ChallengeRun(scene, 180);
        Assert.Contains("runResultOverlay/messageText: Your time will not be submitted,", scene.Show());
        Assert.Contains("runResultOverlay/previousRunContainer/previousRunText: 00:02:", scene.Show());
        Assert.Same(mine, ApiClient.GroupOverview.ghosts.Single(g => g.username == "alice"));
    }

    [Fact]
    public void TrophiesRankTheMembersAndTheChallengeResults() {
        var scene = GroupWithBobsRun();
        // alice saves 150 s, beating bob's 200 s.
        Save(scene, 150);
        scene.Tap("menu/trophyButton");
        scene.Until(() => scene.manager.trophyWindow.leaderboardWindow.Count == 2);
        scene.Frames(10);
        var screen = scene.Show();
        Assert.Contains("trophyWindow/leaderboardButton/background [selected]", screen);
        // The leaderboard gives alice score 1 and bob 0; the challenge results then show alice x1
        // at 00:02:30 and bob at 00:03:20.
        Assert.Matches("placementText: 1.\n.*usernameText: alice\n.*scoreText: 1\n", screen);
        Assert.Matches("placementText: 2.\n.*usernameText: bob\n.*scoreText: 0\n", screen);
        scene.Tap("trophyWindow/challegeButton");
        scene.Until(() => scene.manager.trophyWindow.resultsWindow.Count == 2);
        screen = scene.Show();
        Assert.Contains("trophyWindow/resultsWindow/distanceText: 1km Results", screen);
        Assert.Matches("placementText: 1.\n.*usernameText: alice\n.*scoreText: x1\n.*durationText: 00:02:30\n", screen);
        Assert.Matches("placementText: 2.\n.*usernameText: bob\n.*durationText: 00:03:20\n", screen);
        // Switching to the challenge results hides the leaderboard window.
        Assert.False(scene.manager.trophyWindow.leaderboardWindow.gameObject.activeSelf);
    }
}
