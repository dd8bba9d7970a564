/*
 * Logs a message each time the loading window is enabled.
 */
using UnityEngine;

public class LoadingWindow : MonoBehaviour {
    void OnEnable() {
        Debug.Log("Loading..");
    }
}
