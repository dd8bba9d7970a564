/*
 * Exercises Ghost with simulated data: a coroutine moves latitude north by 0.0001 at random 0.5 to
 * 2 second intervals, adding elapsed time and cumulative distance, while Update queries
 * DistanceAtTime and TimeAtDistance from Inspector-set values.
 */
using UnityEngine;
using System;
using System.Collections;
public class TestBed : MonoBehaviour
{
	Ghost recording;
	public float distanceAtTime;
	public float _result;
	public float timeAtDistance;
	float lat;
	float lon;
	void Start()
	{
		recording = new Ghost();
		StartCoroutine(Run());
	}


	IEnumerator Run()
	{
			float distance = 0f;
			DateTime startTime = DateTime.UtcNow;
			// Seeds the recording with a zero-time, zero-distance point at the starting
			// coordinates.
			recording.Add(lat, lon, 0, distance);
		while (enabled)
		{
			yield return new WaitForSeconds (UnityEngine.Random.Range (0.5f, 2.0f));
			float nextLat = lat + 0.0001f;		
			distance += (float)LocationUtils.Distance (lat, lon, nextLat, lon);		
			lat = nextLat;
			recording.Add (lat, lon, (float)(DateTime.UtcNow - startTime).TotalSeconds, distance);
		}
	}

	[ContextMenu("DistanceText")]
	void DistanceText()
	{
		// Logs 51 values, every 100 from 0 to 5000.
		for (int i = 0; i <= 5000; i+=100)
		{
			Debug.Log(i +":"+ Ghost.ToDistanceText(i));
		}
	}

	void Update()
	{
		_result = recording.DistanceAtTime(distanceAtTime);
		timeAtDistance = recording.TimeAtDistance(_result);
		Debug.Log("TotalTime:" + recording.RealDuration + " TotalDistance:" + recording.RealDistance);
	}
}
