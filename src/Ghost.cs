/*
 * A recorded run, held as ordered points that each carry a time offset, coordinates and cumulative
 * distance. It is built from server JSON or filled by Add, and serialises back to JSON. It
 * interpolates time at a distance and distance at a time, and can trim itself to a target
 * distance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Ghost {
    /// <summary>
    /// A random GUID as 32 hex characters without dashes, replaced when the ghost is loaded from
    /// JSON.
    /// </summary>
    public string _id = System.Guid.NewGuid().ToString().Replace("-", string.Empty);
    public string username;
    public DateTime start;
    public int distanceTarget;

    public List<LocationPoint> points = new List<LocationPoint>();


    /// <summary>
    /// Starts true. ApiClient.SaveAsync only uploads while this is false.
    /// </summary>
    public bool isSaved = true;

    public Ghost() {
        this.start = DateTime.UtcNow;
    }

    public Ghost(JsonData data) {
        _id = data.GetString("_id");
        username = data.GetString("username");
        start = Time(data.GetLong("start"));
        distanceTarget = data.GetInt("distance");

        foreach(var point in data.GetList("points")) {
            points.Add(new LocationPoint() {
                offset = point.GetFloat("o"),
                latitude = point.GetFloat("lat"),
                longitude = point.GetFloat("lon"),
                distance = point.GetFloat("dis")
            });
        }
    }

    /// <summary>
    /// Finds the first point after the first that reaches targetDistance, pulls it back onto the
    /// target by interpolating its offset, and drops every later point. Example: 90 m at 30 s and
    /// 110 m at 40 s with target 100 give percent 0.5, so the point becomes 100 m at 35 s. If no
    /// point reaches the target, nothing changes.
    /// </summary>
    public void Concat(float targetDistance) {
        for(int i = 1; i < points.Count; i ++) {
            var previousPoint = points[i-1];
            var nextPoint = points[i];

            if(nextPoint.distance >= targetDistance) {
                float percent = 1 - ((nextPoint.distance - targetDistance) / (nextPoint.distance - previousPoint.distance));

                nextPoint.distance = targetDistance;
                nextPoint.offset = Mathf.Lerp(previousPoint.offset, nextPoint.offset, percent);

                points.RemoveRange(i + 1, points.Count - (i + 1));

                Debug.Log("Concat change " + nextPoint.distance + " -> " + this.RealDistance);
                return;
            }
        }   
    }

    public string ToJson () {
        var points = new List<Dictionary<string, object>>();

        foreach(var point in this.points) {
            points.Add (new Dictionary<string, object> {
                {"o", point.offset},
                {"lat", point.latitude},
                {"lon", point.longitude},
                {"dis", point.distance}
            });
        }

       return JsonData.Serialize(new Dictionary<string, object> {
            {"_id", _id},
            {"username", username},
            {"start", Ghost.TimeStamp(start)},
            {"distance", distanceTarget},
            {"points", points},
        });
    }

    /// <summary>
    /// The last point's offset, or 0 when there are no points.
    /// </summary>
    public float RealDuration {
        get { return points.Count >= 1 ? points[points.Count-1].offset : 0; }
    }

    public float RealDistance {
        get { return points.Count >= 1 ? points[points.Count-1].distance : 0; }
    }

    public void Add (float latitude, float longitude, float offset, float distance) {
        points.Add(new LocationPoint {
            offset = offset,
            latitude = latitude,
            longitude = longitude,
            distance = distance,
        });
    }

    /// <summary>
    /// Linear interpolation between the two points around distance. Example: 90 m at 30 s and 110 m
    /// at 40 s with distance 95 give 32.5 s. Returns 0 past the last point or with fewer than two
    /// points.
    /// </summary>
    public float TimeAtDistance(float distance) {
        for(int i = 1; i < points.Count; i ++) {
            var previousPoint = points[i-1];
            var nextPoint = points[i];

            if(nextPoint.distance >= distance) {
                float percent = (nextPoint.distance - distance) / (nextPoint.distance - previousPoint.distance);
                return Mathf.Lerp(previousPoint.offset, nextPoint.offset, 1 - percent);
            }
        }

        return 0;
    }

    /// <summary>
    /// The same interpolation over time. A time of zero or less gives 0, and a time past the last
    /// point gives RealDistance.
    /// </summary>
    public float DistanceAtTime (float seconds) {
        if(seconds <= 0) {
            return 0;
        }

        for(int i = 1; i < points.Count; i ++) {
            var previousPoint = points[i-1];
            var nextPoint = points[i];

            if(nextPoint.offset >= seconds) {
                float percent = (nextPoint.offset - seconds) / (nextPoint.offset - previousPoint.offset);
                return Mathf.Lerp(previousPoint.distance, nextPoint.distance, 1 - percent);
            }
        }

        return RealDistance;
    }

    /// <summary>
    /// Milliseconds since the Unix epoch, and Time reverses the conversion.
    /// </summary>
    public static long TimeStamp(DateTime target) {
        return (long)(target - (new DateTime(1970, 1, 1))).TotalMilliseconds;
    }

    public static DateTime Time(long target) {
        return new DateTime(1970, 1, 1).AddMilliseconds(target);
    }

    static float DistanceBetween(LocationPoint a, LocationPoint b) {
        return (float)LocationUtils.Distance(a.latitude, a.longitude, b.latitude, b.longitude);
    }


    /// <summary>
    /// Example: 800 gives "800m", 1500 gives "1.5km" and 5000 gives "5km".
    /// </summary>
    public static string ToDistanceText (int distance) {
        if(distance < 1000) {
            return distance + "m";
        } else {
            return (distance / 1000f) + "km";
        }
    }
}
