/*
 * Contract for starting and stopping a run, adding ghosts and setting speech interval.
 */
using UnityEngine;
public interface IRunProvider 
{
	void Start(int distanceTarget);

	void Stop();

	void AddGhost(string name, int offset, float lat, float lon);

	void SetSpeechInterval(int interval);

}
