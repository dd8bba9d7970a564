/*
 * Forwards run-tracking commands to a static Java class through Unity's JNI bridge, boxing each
 * method's arguments in the order the Java side receives them.
 */
using UnityEngine;

public class AndroidBackgroundProvider : IRunProvider {
    /// <summary>
    /// Static, so all instances share one handle, and each new constructor call replaces it.
    /// </summary>
    static AndroidJavaClass jc;

    public AndroidBackgroundProvider() {
        jc = new AndroidJavaClass("com.renrorel.running.Run");
    }

    public void AddGhost(string name, int offset, float lat, float lon) {
        jc.CallStatic("AddGhost", new object[4] { name, offset, lat, lon });
    }

    public void Start(int distanceTarget) {
        jc.CallStatic("Start", new object[1] { distanceTarget });
    }

    public void SetSpeechInterval(int interval) {
        jc.CallStatic("SetSpeechInterval", new object[1] { interval });
    }

    public void Stop() {
        jc.CallStatic("Stop");
    }
}
