/*
 * Stand-in for Unity's platform services, not Unity itself: input state that the host sets each
 * frame, the on-screen keyboard the host types into, time, PlayerPrefs kept in a file, the log,
 * analytics written to the log, web requests through HttpClient, and the bridge to the phone's
 * Java classes, which reaches the C# stand-ins of the same full names (stubs/Android).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {
    public enum TouchPhase {
        Began, Moved, Stationary, Ended, Canceled
    }

    public struct Touch {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode {
        None, Tab
    }

    public static class Input {
        public static Vector3 mousePosition;
        public static bool mouseButton;
        internal static bool heldLastFrame;
        public static Touch[] touches = new Touch[0];
        public static bool simulateMouseWithTouches;
        public static string inputString = string.Empty;
        public static KeyCode keyUp;

        public static int touchCount {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index) {
            return touches[index];
        }

        /// <summary>
        /// Only button 0 can read as held. Unity also reports buttons 1 and 2, which here always
        /// give false.
        /// </summary>
        public static bool GetMouseButton(int button) {
            return button == 0 && mouseButton;
        }

        public static bool GetMouseButtonDown(int button) {
            return GetMouseButton(button) && !heldLastFrame;
        }

        public static bool GetKeyUp(KeyCode key) {
            return key == keyUp;
        }
    }

    public enum TouchScreenKeyboardType {
        Default, NumberPad, EmailAddress
    }

    public class TouchScreenKeyboard {
        // The keyboard last opened: the host types into it.
        public static TouchScreenKeyboard current;
        public string text;
        public bool done;

        /// <summary>
        /// Ignores the keyboard type and the three flags, and shows nothing. Unlike Unity's system
        /// keyboard, text and done change only when the host sets them on current.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure) {
            return current = new TouchScreenKeyboard { text = text };
        }
    }

    public static class Time {
        public static float deltaTime;
        public static float time;
    }

    public static class Application {
        // The setting: where PlayerPrefs and the cache folder live.
        public static string dataFolder = Environment.GetEnvironmentVariable("UNITY_DATA") ?? "unity-data";
        public static bool isPlaying = true;

        public static string temporaryCachePath {
            get { return Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName; }
        }
    }

    public static class PlayerPrefs {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath {
            get { return Path.Combine(Application.dataFolder, "prefs.json"); }
        }

        static Dictionary<string, string> Values {
            get {
                if (loadedFrom != FilePath) {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue) {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Writes the whole dictionary to prefs.json on every set, where Unity keeps changes in
        /// memory until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value) {
            Values[key] = value;
            Directory.CreateDirectory(Application.dataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        /// <summary>
        /// Ints share the string store, so GetInt parses whatever string a key holds and throws on
        /// a non-number. Unity keeps the types apart and returns the default on a mismatch.
        /// </summary>
        public static int GetInt(string key, int defaultValue) {
            return int.Parse(GetString(key, defaultValue.ToString()));
        }

        public static void SetInt(string key, int value) {
            SetString(key, value.ToString());
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message) {
            Console.Error.WriteLine("warning: " + message);
        }

        public static void LogException(Exception exception) {
            Console.Error.WriteLine("exception: " + exception);
        }

        /// <summary>
        /// Draws nothing, where Unity shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) {
        }
    }

    public class AndroidJavaObject {
    }

    public class AndroidJavaClass : AndroidJavaObject {
        Type type;

        public AndroidJavaClass(string className) {
            type = typeof(AndroidJavaClass).Assembly.GetType(className, true);
        }

        public void CallStatic(string methodName, params object[] args) {
            type.GetMethod(methodName).Invoke(null, args);
        }

        public T CallStatic<T>(string methodName, params object[] args) {
            return (T)type.GetMethod(methodName).Invoke(null, args);
        }

        public T GetStatic<T>(string fieldName) {
            return (T)type.GetField(fieldName).GetValue(null);
        }
    }
}

namespace UnityEngine.Analytics {
    public static class Analytics {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) {
            Debug.Log("analytics: " + customEventName + (eventData == null ? string.Empty : " " + JsonSerializer.Serialize(eventData)));
        }
    }
}

namespace UnityEngine.Networking {
    public class UploadHandlerRaw {
        public byte[] data;
        public string contentType;

        public UploadHandlerRaw(byte[] data) {
            this.data = data;
        }
    }

    public class DownloadHandlerBuffer {
        public string text;
    }

    // Sends for real through HttpClient (which honours http_proxy) without blocking the frames.
    public class UnityWebRequest : IDisposable {
        static HttpClient client = new HttpClient();
        HttpRequestMessage message;
        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler;
        public bool isError;

        public UnityWebRequest(string url, string method) {
            message = new HttpRequestMessage(new HttpMethod(method), url);
        }

        public void SetRequestHeader(string name, string value) {
            message.Headers.TryAddWithoutValidation(name, value);
        }

        public AsyncOperation Send() {
            var operation = new AsyncOperation();
            if (uploadHandler != null) {
                message.Content = new ByteArrayContent(uploadHandler.data);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            Task.Run(async () => {
                try {
                    var response = await client.SendAsync(message);
                    var text = await response.Content.ReadAsStringAsync();
                    if (downloadHandler != null) {
                        downloadHandler.text = text;
                    }
                } catch (Exception e) {
                    Debug.Log("request failed: " + e.Message);
                    isError = true;
                }
                operation.isDone = true;
            });
            return operation;
        }

        public void Dispose() {
            message.Dispose();
        }
    }
}
