/*
 * Stand-in for the phone's Java side, not the app's Java code: UnityPlayer's message bridge, the
 * location tracker service, the run tracker and speech, reached by the game through
 * AndroidJavaClass under the same full class names, and a GPS that the host feeds with fixes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace com.unity3d.player {
    public static class UnityPlayer {
        public static AndroidJavaObject currentActivity = new AndroidJavaObject();

        // Delivered on the frame loop, as Unity delivers a message from Java.
        public static void UnitySendMessage(string objectName, string methodName, string message) {
            Engine.Post(() => {
                var target = GameObject.Find(objectName);
                if (target != null) {
                    target.SendMessage(methodName, message);
                }
            });
        }
    }
}

namespace com.renrorel.running {
    using com.unity3d.player;

    // The phone's GPS: fixes are (seconds, latitude, longitude, accuracy in metres).
    public static class Gps {
        static List<double[]> playing = new List<double[]>();
        static Stopwatch clock = new Stopwatch();

        public static void Fix(double seconds, double latitude, double longitude, double accuracy) {
            LocationTrackerService.OnFix(seconds, latitude, longitude, accuracy);
        }

        // Plays lines "seconds,latitude,longitude,accuracy", each once its seconds have passed.
        public static void Play(string file) {
            playing = File.ReadAllLines(file).Where(l => l.Trim().Length > 0)
                .Select(l => l.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
            clock.Restart();
        }

        // The host calls it every frame, in the background too.
        public static void Pump() {
            while (playing.Count > 0 && playing[0][0] <= clock.Elapsed.TotalSeconds) {
                var fix = playing[0];
                playing.RemoveAt(0);
                Fix(fix[0], fix[1], fix[2], fix[3]);
            }
        }
    }

    public static class LocationTrackerService {
        static bool running;

        public static void Start(AndroidJavaObject activity) {
            running = true;
        }

        public static void Stop(AndroidJavaObject activity) {
            running = false;
        }

        public static bool IsRunning() {
            return running;
        }

        internal static void OnFix(double seconds, double latitude, double longitude, double accuracy) {
            if (!running) {
                return;
            }
            UnityPlayer.UnitySendMessage("LocationManager", "ServiceLocationCallback", JsonSerializer.Serialize(new { acc = accuracy }));
            Run.OnFix(seconds, latitude, longitude);
        }
    }

    public static class Run {
        static bool running, reached, hasFix;
        static int target, interval, spoken;
        static double distance, firstSeconds, lastLatitude, lastLongitude;
        static Dictionary<string, List<double[]>> ghosts = new Dictionary<string, List<double[]>>();

        public static void Start(int distanceTarget) {
            running = true;
            reached = hasFix = false;
            target = distanceTarget;
            distance = spoken = 0;
        }

        public static void Stop() {
            running = false;
            ghosts.Clear();
        }

        public static void AddGhost(string name, int offset, float lat, float lon) {
            if (!ghosts.ContainsKey(name)) {
                ghosts[name] = new List<double[]>();
            }
            ghosts[name].Add(new double[] { offset / 1000.0, lat, lon });
        }

        public static void SetSpeechInterval(int milliseconds) {
            interval = milliseconds;
        }

        internal static void OnFix(double seconds, double latitude, double longitude) {
            if (!running) {
                return;
            }
            if (hasFix) {
                distance += Distance(lastLatitude, lastLongitude, latitude, longitude);
            } else {
                hasFix = true;
                firstSeconds = seconds;
            }
            lastLatitude = latitude;
            lastLongitude = longitude;
            double offset = seconds - firstSeconds;
            UnityPlayer.UnitySendMessage("LocationManager", "RunStatsCallback", JsonSerializer.Serialize(new { lat = latitude, lon = longitude, distanceRan = distance, offset }));

            if (interval > 0 && (int)(offset * 1000 / interval) > spoken) {
                spoken = (int)(offset * 1000 / interval);
                var text = Math.Round(distance) + " metres.";
                foreach (var ghost in ghosts) {
                    double lead = Math.Round(GhostDistance(ghost.Value, offset) - distance);
                    text += " " + ghost.Key + " " + Math.Abs(lead) + (lead > 0 ? " metres ahead." : " metres behind.");
                }
                Speech.Speek(text);
            }
            if (!reached && distance >= target) {
                reached = true;
                Speech.Speek("Target of " + target + " metres reached.");
            }
        }

        // The length of the ghost's path up to the offset.
        static double GhostDistance(List<double[]> points, double offset) {
            double length = 0;
            for (int i = 1; i < points.Count; i++) {
                var a = points[i - 1];
                var b = points[i];
                double step = Distance(a[1], a[2], b[1], b[2]);
                if (b[0] >= offset) {
                    return length + (b[0] > a[0] ? step * Math.Max(0, offset - a[0]) / (b[0] - a[0]) : 0);
                }
                length += step;
            }
            return length;
        }

        // Great-circle distance in metres (haversine).
        static double Distance(double lat1, double lon1, double lat2, double lon2) {
            double rad = Math.PI / 180;
            double h = Math.Pow(Math.Sin((lat2 - lat1) * rad / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin((lon2 - lon1) * rad / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }
    }

    public static class Speech {
        public static void Init(AndroidJavaObject activity) {
        }

        // The phone speaks it.
        public static void Speek(string text) {
            Console.WriteLine("speech: " + text);
        }
    }
}
