/*
 * The start, standing in for the Unity player that loads the game's scene: it builds the scene in
 * code, runs about 30 frames a second and takes one command a line from standard input, or from
 * the file named on its command line:
 *   tap PATH     press and release at the centre of the object (names joined by /, [N]: the N-th of equal names)
 *   type TEXT    makes TEXT the open on-screen keyboard's text; enter closes it
 *   gps FILE     plays lines "seconds,latitude,longitude,accuracy" in real time
 *   wait SECONDS, pause, resume, show, quit
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using com.renrorel.running;
using UnityEngine;

public static class Player {
    public static List<GameObject> roots = new List<GameObject>();

    // Containers that hold an element of the same script in the scene; an array has one element in each of its containers.
    static readonly Dictionary<string, string> Containers = new Dictionary<string, string> {
        { "waitingMessage", "waitingContainer" }, { "codeInput", "inputContainer" }, { "joinButton", "inputContainer" },
        { "createButton", "inputContainer" }, { "codeText", "inGroup" }, { "leaveGroupButton", "inGroup" }, { "joinGroupButton", "noGroup" },
        { "previousRunText", "previousRunContainer" }, { "groupCodes", "createdContainer,joinedContainer" },
        { "continueButtons", "createdContainer,joinedContainer" }
    };

    // Builds the scene inactive, wires it, then activates it.
    public static WindowManager Build() {
        roots.Clear();
        var camera = Root("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        var input = camera.AddComponent<InputCamera>();
        input.layerMasks = new[] { "Default" };
        input.mode = InputCamera.Mode.TwoD;
        Root("ApiClient").AddComponent<ApiClient>();
        Root("LocationManager").AddComponent<LocationManager>();
        Root("Speech").AddComponent<Speech>();
        var manager = Root("WindowManager").AddComponent<WindowManager>();
        Fill(manager, false);
        var buttons = new[] { manager.singleButton, manager.multiButton, manager.trophyButton };
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].transform.parent = manager.menu.transform;
            buttons[i].transform.localPosition = new Vector3(1.8f * i - 1.8f, 0, 0);
        }
        manager.menu.transform.localPosition = new Vector3(0, -5.7f, -1);
        typeof(TextInputElement).GetField("defaultText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager.usernameWindow.username, "Username");
        foreach (var root in roots) {
            root.SetActive(true);
        }
        return manager;
    }

    static GameObject Root(string name) {
        var go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    // A child for each public field that holds an object of the scene, named after the field.
    static void Fill(Component owner, bool inRow) {
        int place = 0;
        foreach (var field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
            var type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            if (type != typeof(Sprite) && type != typeof(GameObject) && type != typeof(TextMesh) && type != typeof(SpriteRenderer) && !(type.Assembly == typeof(WindowManager).Assembly && typeof(Component).IsAssignableFrom(type))) {
                continue;
            }
            string containers;
            var array = Array.CreateInstance(type, Containers.TryGetValue(field.Name, out containers) ? containers.Split(',').Length : 1);
            for (int i = 0; i < array.Length; i++) {
                if (type == typeof(Sprite)) {
                    array.SetValue(new Sprite(), i);
                    continue;
                }
                var go = new GameObject(field.Name);
                go.transform.parent = owner.transform;
                bool isList = field.Name == "itemPrefab" || field.Name == "prefab";
                array.SetValue(type == typeof(GameObject) ? go : Add(go, type, isList), i);
                if (go.GetComponent<InputElement>() != null || go.GetComponent<TextMesh>() != null) {
                    go.transform.localPosition = inRow ? new Vector3(0.9f * place - 2, 0, -0.5f) : new Vector3(0.8f * (place % 7) - 2.4f, 4.5f - 0.5f * (place / 7), 0);
                    place++;
                }
                if (field.Name == "itemPrefab") {
                    go.transform.localPosition = new Vector3(0, 3, 0);
                }
                if (field.Name.EndsWith("verlay")) {
                    go.transform.localPosition = new Vector3(0, 0, field.Name == "overlay" ? -3 : -2);
                }
                go.SetActive(!isList && (field.Name == "usernameWindow" || !field.Name.EndsWith("Window") && !field.Name.EndsWith("verlay")));
            }
            field.SetValue(owner, field.FieldType.IsArray ? array : array.GetValue(0));
        }
        foreach (var pair in Containers) {
            foreach (var name in pair.Value.Split(',')) {
                var child = Children(owner.transform).FirstOrDefault(t => t.gameObject.name == pair.Key);
                var container = Children(owner.transform).FirstOrDefault(t => t.gameObject.name == name);
                if (child != null && container != null) {
                    child.parent = container;
                }
            }
        }
    }

    static Component Add(GameObject go, Type type, bool inRow) {
        var component = go.AddComponent(type);
        if (type == typeof(TextInputElement)) {
            go.AddComponent<TextMesh>();
            go.AddComponent<TextMeshInputRenderer>();
        }
        var input = type.GetProperty("input");
        if (input != null && input.PropertyType == typeof(InputElement) && go.GetComponent<InputElement>() == null) {
            go.AddComponent<InputElement>();
        }
        if (go.GetComponent<InputElement>() != null) {
            go.AddComponent<BoxCollider2D>().size = inRow ? new Vector2(5.4f, 0.6f) : new Vector2(0.7f, 0.4f);
        }
        var background = type.GetField("background");
        if (component is MonoBehaviour) {
            Fill(component, inRow);
        }
        if (background != null) {
            ((SpriteRenderer)background.GetValue(component)).color = new Color(1, 1, 1, 0);
        }
        return component;
    }

    // "a/b[2]/c": from a root, or from WindowManager down; [N] is the N-th active one of equal names.
    public static GameObject Find(string path) {
        var manager = roots.First(r => r.name == "WindowManager").transform;
        IEnumerable<Transform> candidates = roots.Select(r => r.transform).Concat(Children(manager));
        Transform found = null;
        foreach (var part in path.Split('/')) {
            var name = part;
            int n = 1;
            if (part.EndsWith("]")) {
                name = part.Substring(0, part.LastIndexOf('['));
                n = int.Parse(part.Substring(name.Length + 1).TrimEnd(']'));
            }
            found = candidates.Where(t => t.gameObject.name == name && t.gameObject.activeSelf).Skip(n - 1).FirstOrDefault();
            if (found == null) {
                return null;
            }
            candidates = Children(found);
        }
        return found.gameObject;
    }

    static IEnumerable<Transform> Children(Transform parent) {
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild);
    }

    // Presses and releases at the centre of the object, like a finger.
    public static void Tap(GameObject target, Action frame) {
        var collider = target.GetComponent<BoxCollider2D>();
        var centre = target.transform.position + (collider != null ? (Vector3)collider.offset : Vector3.zero);
        Input.mousePosition = Camera.main.WorldToScreenPoint(centre);
        Input.mouseButton = true;
        frame();
        Input.mouseButton = false;
        frame();
    }

    public static void Show(TextWriter output) {
        foreach (var root in roots.Where(r => r.activeSelf)) {
            Print(root.transform, root.name == "WindowManager" ? null : root.name, output);
        }
        output.WriteLine();
    }

    // A text with its path; a button (not the camera) without text, or a bare object with no active child, by path alone.
    static void Print(Transform t, string path, TextWriter output) {
        var text = t.GetComponent<TextMesh>();
        var children = Children(t).Where(c => c.gameObject.activeSelf).ToList();
        if (text != null && !string.IsNullOrEmpty(text.text)) {
            output.WriteLine(path + ": " + text.text);
        } else if (t.GetComponent<InputElement>() != null && t.GetComponent<InputCamera>() == null || t.gameObject.GetComponents<Component>().Length == 1 && children.Count == 0) {
            output.WriteLine(path);
        }
        var sprite = t.GetComponent<SpriteRenderer>();
        if (t.gameObject.name == "background" && sprite.color.a > 0.2f) {
            output.WriteLine(path + " [selected]");
        }
        foreach (var child in children) {
            var name = child.gameObject.name;
            var same = children.Where(c => c.gameObject.name == name).ToList();
            if (same.Count > 1) {
                name += "[" + (same.IndexOf(child) + 1) + "]";
            }
            Print(child, path == null ? name : path + "/" + name, output);
        }
    }

    static Stopwatch clock = Stopwatch.StartNew();
    static double lastFrame;

    static void Frame() {
        Thread.Sleep(33);
        Gps.Pump();
        double now = clock.Elapsed.TotalSeconds;
        Engine.Frame((float)(now - lastFrame));
        lastFrame = now;
    }

    static void Main(string[] args) {
        Build();
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        var lines = new BlockingCollection<string>();
        new Thread(() => {
            string line;
            while ((line = input.ReadLine()) != null) {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        double waitUntil = 0;
        while (true) {
            Frame();
            string line;
            if (clock.Elapsed.TotalSeconds < waitUntil || !lines.TryTake(out line)) {
                if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil) {
                    return;
                }
                continue;
            }
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var argument = words.Length > 1 ? words[1] : string.Empty;
            switch (words[0]) {
                case "tap":
                    var target = Find(argument);
                    if (target == null) {
                        Console.Error.WriteLine("no object " + argument);
                    } else {
                        Tap(target, Frame);
                    }
                    break;
                case "type":
                case "enter":
                    if (TouchScreenKeyboard.current == null) {
                        Console.Error.WriteLine("no keyboard open");
                    } else if (words[0] == "type") {
                        TouchScreenKeyboard.current.text = argument;
                    } else {
                        TouchScreenKeyboard.current.done = true;
                    }
                    break;
                case "gps":
                    if (File.Exists(argument)) {
                        Gps.Play(argument);
                    } else {
                        Console.Error.WriteLine("no file " + argument);
                    }
                    break;
                case "wait":
                    waitUntil = clock.Elapsed.TotalSeconds + double.Parse(argument, CultureInfo.InvariantCulture);
                    break;
                case "pause":
                case "resume":
                    Engine.Pause(words[0] == "pause");
                    break;
                case "show":
                    Show(Console.Out);
                    break;
                case "quit":
                    return;
                default:
                    if (words[0].Length > 0) {
                        Console.Error.WriteLine("unknown command " + words[0]);
                    }
                    break;
            }
        }
    }
}
