/*
 * Stand-in for the game's web API, not the real server: creategroup, joingroup, getgroup, save and
 * getresults answered from memory, on 127.0.0.1. The client reaches it through http_proxy, so it
 * answers by the request's path whatever the host.
 * Start: dotnet run --project stubs/ApiServer -- PORT [CHALLENGE_METRES=1000] [OPEN_MINUTES=1440]
 * Each challenge stays open OPEN_MINUTES; the next starts an hour after it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class ApiServer {
    static void Main(string[] args) {
        Start(args).WaitForShutdown();
    }

    public static WebApplication Start(string[] args) {
        int distance = args.Length > 1 ? int.Parse(args[1]) : 1000;
        var open = TimeSpan.FromMinutes(args.Length > 2 ? double.Parse(args[2]) : 1440);
        var first = DateTime.UtcNow;
        // group code -> member -> best run (null while the member has none)
        var groups = new Dictionary<string, Dictionary<string, JsonObject>>();
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.MapPost("/{call}", async (string call, HttpRequest request) => {
            var body = await JsonNode.ParseAsync(request.Body) as JsonObject;
            var cycle = open + TimeSpan.FromHours(1);
            int challenge = (int)((DateTime.UtcNow - first) / cycle);
            var end = first + challenge * cycle + open;
            lock (groups) {
                return Results.Text(Answer(call, body ?? new JsonObject(), groups, challenge, distance, end).ToJsonString(), "application/json");
            }
        });
        app.Urls.Add("http://127.0.0.1:" + int.Parse(args[0]));
        app.Start();
        return app;
    }

    static JsonObject Answer(string call, JsonObject body, Dictionary<string, Dictionary<string, JsonObject>> groups, int challenge, int distance, DateTime end) {
        string username = (string)body["username"], code = (string)body["group"];
        if (username == null || code == null && call != "creategroup") {
            return new JsonObject { ["code"] = 400 };
        }
        if (call == "creategroup") {
            do {
                code = new string(Enumerable.Range(0, 6).Select(i => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[Random.Shared.Next(32)]).ToArray());
            } while (groups.ContainsKey(code));
            groups[code] = new Dictionary<string, JsonObject> { [username] = null };
            return new JsonObject { ["code"] = 200, ["group"] = code };
        }
        Dictionary<string, JsonObject> members;
        if (!groups.TryGetValue(code, out members)) {
            return new JsonObject { ["code"] = 404 };
        }
        var runs = members.Values.Where(r => r != null && (int)r["challenge"] == challenge).ToList();
        Func<JsonObject, int> score = run => run == null || (int)run["challenge"] != challenge ? 0 : runs.Count(r => (double)r["duration"] > (double)run["duration"]);
        switch (call) {
            case "joingroup":
                members.TryAdd(username, null);
                return new JsonObject { ["code"] = 200, ["group"] = code };
            case "getgroup":
                var scores = new JsonObject();
                foreach (var member in members) {
                    scores[member.Key] = score(member.Value);
                }
                return new JsonObject {
                    ["code"] = 200,
                    ["group"] = new JsonObject { ["_id"] = code, ["challenge"] = distance, ["members"] = scores },
                    ["runners"] = new JsonArray(runs.Select(r => r.DeepClone()).ToArray()),
                    ["end"] = Milliseconds(end),
                    ["next"] = Milliseconds(end.AddHours(1))
                };
            case "save":
                if (body["distance"] == null || body["start"] == null || body["points"] == null || body["duration"] == null) {
                    return new JsonObject { ["code"] = 400 };
                }
                JsonObject best;
                members.TryGetValue(username, out best);
                if (best == null || (int)best["challenge"] != challenge || (double)best["duration"] > (double)body["duration"]) {
                    members[username] = new JsonObject {
                        ["_id"] = Guid.NewGuid().ToString("N"),
                        ["username"] = username,
                        ["distance"] = body["distance"].DeepClone(),
                        ["start"] = body["start"].DeepClone(),
                        ["points"] = body["points"].DeepClone(),
                        ["duration"] = body["duration"].DeepClone(),
                        ["challenge"] = challenge
                    };
                }
                return new JsonObject { ["code"] = 200 };
            case "getresults":
                return new JsonObject {
                    ["code"] = 200,
                    ["result"] = new JsonObject {
                        ["distance"] = distance,
                        ["results"] = new JsonArray(runs.Select(r => (JsonNode)new JsonObject {
                            ["username"] = r["username"].DeepClone(), ["duration"] = r["duration"].DeepClone(), ["score"] = score(r)
                        }).ToArray())
                    }
                };
        }
        return new JsonObject { ["code"] = 404 };
    }

    static long Milliseconds(DateTime time) {
        return (long)(time - DateTime.UnixEpoch).TotalMilliseconds;
    }
}
