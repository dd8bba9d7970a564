/*
 * Checks the cache and ghost storage against a fresh temporary data folder, then the pure ghost
 * maths and text formatting. The interpolation tests share a four-point track whose spacing is
 * uneven, so picking the wrong segment would give a wrong answer.
 */
using System;
using System.IO;
using Xunit;

public class StorageAndMathsTests {
    [Fact]
    public void CacheKeepsFilesByBareNameAndDropsUnreadableRuns() {
        // No player is built, so only the resets and a new empty data folder apply, and ReadDir
        // sees just the file saved here.
        new TestScene(false);
        Assert.Equal(Path.Combine(Cache.TemporaryFileLocation, "logsrunjson"), Cache.GetURI("logs/run\\json"));
        Assert.Null(Cache.LoadTempString("missing"));
        Cache.SaveTempString("a/b", "text");
        Assert.Equal("text", Cache.LoadTempString("ab"));
        Assert.Equal(new[] { "ab" }, Cache.ReadDir());
        Cache.Delete("ab");
        Assert.False(Cache.Exists("ab"));
        Cache.SaveTempString("broken", "{not json");
        Assert.Null(GhostCache.Get("broken"));
        Assert.False(Cache.Exists("broken"));
        var ghost = TestScene.Ghost("alice", 1000, 300);
        GhostCache.Save(ghost);
        var read = GhostCache.Get(ghost._id);
        Assert.Equal(new object[] { "alice", 1000, 11, 300f, ghost.start.ToString("s") }, new object[] { read.username, read.distanceTarget, read.points.Count, read.RealDuration, read.start.ToString("s") });
    }

    /// <summary>
    /// Times 0, 10, 20 and 30 s at 0, 100, 300 and 400 m.
    /// </summary>
    static Ghost Path3() {
        var ghost = new Ghost();
        ghost.Add(0, 0, 0, 0);
        ghost.Add(0, 0, 10, 100);
        ghost.Add(0, 0, 20, 300);
        ghost.Add(0, 0, 30, 400);
        return ghost;
    }

    [Fact]
    public void GhostsInterpolateTimeAndDistanceAndAreCutToTheTarget() {
        var ghost = Path3();
        // 200 m is halfway from 100 m at 10 s to 300 m at 20 s, so 15 s.
        Assert.Equal(15, ghost.TimeAtDistance(200));
        Assert.Equal(0, ghost.TimeAtDistance(500));
        Assert.Equal(50, ghost.DistanceAtTime(5));
        Assert.Equal(0, ghost.DistanceAtTime(-1));
        Assert.Equal(400, ghost.DistanceAtTime(40));
        // Three points remain, the last at 250 m and 10 + 150/200 × 10 = 17.5 s.
        ghost.Concat(250);
        Assert.Equal(3, ghost.points.Count);
        Assert.Equal(250, ghost.RealDistance);
        Assert.Equal(17.5f, ghost.RealDuration);
        Assert.Equal(0, new Ghost().RealDuration);
    }

    [Fact]
    public void TextsAndDistances() {
        Assert.Equal(new[] { "999m", "1km", "3km" }, new[] { Ghost.ToDistanceText(999), Ghost.ToDistanceText(1000), Ghost.ToDistanceText(3000) });
        // Places are zero-based: 10 gives 11th.
        Assert.Equal(new[] { "1st", "2nd", "3rd", "4th", "11th" }, Array.ConvertAll(new[] { 0, 1, 2, 3, 10 }, TextTools.ToPlace));
        Assert.Equal("01:02:03", TextTools.ToTime(new TimeSpan(1, 2, 3)));
        // One arcminute of latitude, about 1853.2 m.
        Assert.Equal(1853.2, LocationUtils.Distance(51.5, -0.12, 51.5 + 1 / 60.0, -0.12), 1);
        Assert.Equal(0, LocationUtils.Distance(0.08, 0, 0.08, 0));
        Assert.Equal(new DateTime(2026, 12, 18, 10, 0, 0), Ghost.Time(Ghost.TimeStamp(new DateTime(2026, 12, 18, 10, 0, 0))));
    }
}
