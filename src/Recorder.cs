/*
 * Records one run into Current between Start and Stop. Start creates a fresh Ghost, zeroes the
 * running totals, starts the background run provider and subscribes to location callbacks. Each
 * callback then appends a point to Current. Stop unsubscribes and stops the provider but keeps
 * Current until Reset clears it.
 */
using System;
using UnityEngine;

public static class Recorder
{
	static Recorder()
	{
        IsRecording = false;
    }

    public static Ghost Current { get; private set; }

    public static bool IsRecording { get; private set; }

    static float RunDistance { get; set; }
    static float RunOffset { get; set; }

    public static void Start(string username, int target)
    {
        Debug.Log("Start Recorder TIMESTAMP:" + Ghost.TimeStamp(DateTime.UtcNow));
        IsRecording = true;
        Current = new Ghost() { username = username, start = DateTime.UtcNow, distanceTarget = target };
        // Zeroes both totals so values from an earlier run do not carry over.
        RunDistance = RunOffset = 0;

        BackgroundRunProvider.SetSpeechInterval(SettingsWindow.SpeachInterval);
        BackgroundRunProvider.Start(target);
        // Each Start adds one subscription and only Stop removes it, so Stop must run before the
        // next Start.
        LocationManager.OnRunCallback += LocationManager_OnRunCallback;
    }

    static void LocationManager_OnRunCallback(float lat, float lon, float distanceRan, float offset)
    {
        // Keeps the latest totals reported by the callback for the log line below.
        RunDistance = distanceRan; 
        RunOffset = offset;

        Current.Add(lat, lon, offset, distanceRan);

        Debug.Log("Recorder RunDistance:" + RunDistance + "/" + Current.RealDistance + " RunOffset:" + RunOffset + "/" + Current.RealDuration);
    }

    public static void Stop()
    {
        Debug.Log("Stop Recorder");
        IsRecording = false;
        
        BackgroundRunProvider.Stop();
        LocationManager.OnRunCallback -= LocationManager_OnRunCallback;
    }

    public static void Reset()
    {
        Current = null;
    }
}
