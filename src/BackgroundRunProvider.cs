/*
 * Static entry point for run tracking. It resets the shared LocationManager run state, then
 * forwards each call to one platform provider chosen in the static constructor. Every forward is
 * skipped when no provider is set.
 */
using UnityEngine;
using System;

public static class BackgroundRunProvider {

	static IRunProvider current;

	static BackgroundRunProvider() {
		current = new AndroidBackgroundProvider();
	}

	public static void Start (int distanceTarget) {
		// The state is reset even when no provider exists, so elapsed time and distance start over
		// on every Start.
		LocationManager.startTime = DateTime.UtcNow;
		LocationManager.distanceRan = 0;
		LocationManager.isRunning = true;

		if (current == null) {
			return;
		}

		current.Start(distanceTarget);
	}

	public static void AddGhost(string name, int offset, float lat, float lon) {
		if (current == null) {
			return;
		}

		current.AddGhost(name, offset, lat, lon);
	}

	public static void SetSpeechInterval(int interval) {
		if (current == null) {
			return;
		}

		current.SetSpeechInterval(interval);
	}

	public static void Stop () {
		LocationManager.isRunning = false;

		if (current == null) {
			return;
		}

		current.Stop();
	}
}
