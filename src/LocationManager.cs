/*
 * Static wrapper around an Android location tracking service reached through AndroidJavaClass.
 * Update restarts the service whenever it is not running, and pausing or losing focus stops it
 * unless Recorder is recording. The service's JSON messages arrive through RunStatsCallback, which
 * forwards them to OnRunCallback, and through ServiceLocationCallback, which updates GPS accuracy.
 */
using UnityEngine;
using System;


public class LocationManager : MonoBehaviour {

	static AndroidJavaClass jc;
	static AndroidJavaObject ajo;

    public static DateTime startTime;

    public delegate void RunCallback (float lat, float lon, float distanceRan, float offset);
    public static event RunCallback OnRunCallback;

    public static float distanceRan;
    static bool isAccurate = false;
   
    public static bool isRunning;

    public static event Action<bool> OnGpsAccuracyChanged;

    public static void StartService() {
        if(IsServiceRunning()) {
            return;
        }
        isAccurate = false;
        Debug.Log("StartService");
        // The current Unity activity is passed to the service's Start and Stop calls.
        var ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity");

        jc = new AndroidJavaClass("com.renrorel.running.LocationTrackerService");
        jc.CallStatic("Start", ajo);
    }

    public static void StopService () {
        if(!IsServiceRunning()) {
            return;
        }
        isAccurate = false;
        jc.CallStatic("Stop", ajo);
    }

    /// <summary>
    /// False until StartService has loaded the service class.
    /// </summary>
    public static bool IsServiceRunning () {
        return jc != null && jc.CallStatic<bool>("IsRunning");
    }

    public void RunStatsCallback(string json) {
        Debug.Log("RunStatsCallback " + json);
        var data = new JsonData(json);
            
        float lat = data.GetFloat("lat");
        float lon = data.GetFloat("lon");
        float distanceRan = data.GetFloat("distanceRan");
        float offset = data.GetFloat("offset");
        
        if (OnRunCallback != null) {
            OnRunCallback(lat, lon, distanceRan, offset);
        }
    }

    public void ServiceLocationCallback(string json) {

        Debug.Log("ServiceLocationCallback " + json);
        var data = new JsonData(json);
            
        float acc = data.GetFloat("acc");
        
        // An accuracy of 10 or less counts as accurate. The flag also resets to false on every
        // start and stop.
        isAccurate = acc <= 10;
        
        if (OnGpsAccuracyChanged != null) {
            OnGpsAccuracyChanged(isAccurate);
        }
    }

    /// <summary>
    /// True only when the last fix was accurate and the service is running.
    /// </summary>
    public static bool IsRunningAndReady { 
        get {
            return isAccurate && IsServiceRunning();
        }
    }

	public static bool IsActiveButInaccurate () {
		return IsServiceRunning() && !IsAccurate();
	}

	public static bool IsAccurate () {
		return isAccurate;
	}

    void Update() {
        if(!IsServiceRunning()) {
            StartService();
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus is handled the same way as pausing.
        OnApplicationPause(!hasFocus);
    }

    void OnApplicationPause(bool pauseStatus)
    {   
        if(pauseStatus && !Recorder.IsRecording) {
            StopService();
        }
    }
}
