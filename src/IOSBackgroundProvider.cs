/*
 * Implements IRunProvider with empty bodies, so every call through it returns without doing
 * anything.
 */
using UnityEngine;

public class IOSBackgroundProvider : IRunProvider {

	public IOSBackgroundProvider() {

	}

	public void AddGhost(string name, int offset, float lat, float lon) {

	}

	public void Start(int distanceTarget) {

	}

	public void SetSpeechInterval(int interval) {

	}

	public void Stop() {

	}
}
