using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using com.renrorel.running;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh scene of the start's own builder for each test, with its own data folder.
public class TestScene {
    public WindowManager manager;
    public StringWriter output = new StringWriter();
    static WebApplication server;
    static int port;

    public TestScene(bool build = true, string username = null) {
        Engine.Reset();
        if (Recorder.IsRecording) {
            Recorder.Stop();
        }
        Recorder.Reset();
        LocationTrackerService.Stop(null);
        InputCamera.globalHook = null;
        Input.touches = new Touch[0];
        Input.mouseButton = false;
        Application.dataFolder = Directory.CreateTempSubdirectory().FullName;
        ApiClient.LeaveGroup();
        ApiClient.Username = username;
        Console.SetOut(output);
        if (build) {
            manager = Player.Build();
            Frames(2);
        }
    }

    // Alice on the solo screen, with her saved runs, the menu open.
    public static TestScene SoloScreen(params Ghost[] ghosts) {
        var scene = new TestScene(true, "alice");
        foreach (var ghost in ghosts) {
            GhostCache.Save(ghost);
        }
        scene.Tap("usernameWindow/startButton");
        scene.Frames(30);
        return scene;
    }

    // The API stand-in on a free port, reached through the proxy setting.
    public static void Server(bool running = true) {
        if (port == 0) {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        }
        if (!running && server != null) {
            server.StopAsync().Wait();
            server = null;
        } else if (running && server == null) {
            server = ApiServer.Start(new[] { port.ToString() });
        }
    }

    public void Frames(int count = 1, float deltaTime = 1 / 30f) {
        for (int i = 0; i < count; i++) {
            Engine.Frame(deltaTime);
        }
    }

    // Frames until the condition holds, for answers from the server.
    public void Until(Func<bool> condition) {
        var clock = Stopwatch.StartNew();
        while (!condition()) {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
            Thread.Sleep(5);
            Frames(1, 0.1f);
        }
    }

    // Lets late answers from the server arrive.
    public void Settle() {
        for (int i = 0; i < 20; i++) {
            Thread.Sleep(10);
            Frames();
        }
    }

    public void Tap(string path) {
        var target = Player.Find(path);
        Assert.True(target != null, "no object " + path);
        Player.Tap(target, () => Frames());
        Frames();
    }

    public void Type(string path, string text) {
        Tap(path);
        TouchScreenKeyboard.current.text = text;
        Frames();
        TouchScreenKeyboard.current.done = true;
        Frames();
    }

    public string Show() {
        var screen = new StringWriter();
        Player.Show(screen);
        return screen.ToString();
    }

    // A fix every `seconds` seconds, `metres` further north.
    public void Run(int fixes, double metres, double seconds = 1, double accuracy = 5, int first = 0) {
        for (int i = first; i < first + fixes; i++) {
            Gps.Fix(i * seconds, 51.5 + i * metres / 111195, -0.12, accuracy);
            Frames();
        }
    }

    // From a start button to a recording run, once a good fix has come.
    public void StartRun(string startButton) {
        Tap(startButton);
        Run(1, 0);
        Tap("runWindow/startButton");
    }

    public static Ghost Ghost(string username, int distanceTarget, float seconds) {
        var ghost = new Ghost { username = username, distanceTarget = distanceTarget };
        for (int i = 0; i <= 10; i++) {
            ghost.Add(51.5f + i * distanceTarget / 1111950f, -0.12f, seconds * i / 10, distanceTarget * i / 10f);
        }
        return ghost;
    }
}
