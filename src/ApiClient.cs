/*
 * Static client for the game's HTTP API. Each request posts a JSON dictionary through LoadWait as
 * a coroutine on the single awake instance, and the parsed reply goes to a callback. Username and
 * Group persist in PlayerPrefs, while the last group overview and challenge results are cached in
 * static properties. GetGroup refreshes the overview at most every ten seconds and raises
 * OnGroupReload after every outcome. Save keeps a faster local ghost pending, merges it into the
 * cached overview and retries the upload until the server accepts it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class ApiClient : MonoBehaviour {

    /// <summary>
    /// A missing or empty stored value reads back as null, so callers only need to test for null.
    /// </summary>
    public static string Username {
        get {
            string username = PlayerPrefs.GetString("Username", null);
            return string.IsNullOrEmpty(username) ? null : username;
        } set {
            PlayerPrefs.SetString("Username", value);
        }
    }

    public static string Group {
        get {
            string group = PlayerPrefs.GetString("Group", null);
            return string.IsNullOrEmpty(group) ? null : group;
        } set {
            PlayerPrefs.SetString("Group", value);
        }
    }

    public static GroupOverview GroupOverview { get; private set; }
    public static ChallengeResult ChallengeResults { get; private set; }

    /// <summary>
    /// Raised after every GetGroup outcome, including throttled or skipped loads, and after Save
    /// accepts a new best.
    /// </summary>
    public static event Action OnGroupReload;

    /// <summary>
    /// Set in Awake. Every request starts its coroutine on this instance, so an ApiClient must be
    /// awake before any static call.
    /// </summary>
    static ApiClient instance;

    const string ApiEndpoint = "http://api.rungame.example/";

	void Awake () {
        instance = this;
    }

    public static void LeaveGroup() {
        Debug.Log("LeaveGroup");
        Group = null;
        GroupOverview = null;
        ChallengeResults = null;
        bestPendingSave = null;
        // Backdating the last load clears the ten-second throttle, so the next GetGroup request
        // goes out at once.
        lastGroupLoad = DateTime.UtcNow.AddDays(-1);
        UnityEngine.Analytics.Analytics.CustomEvent("groupLeave");
    }

    public static void CreateGroup (Action<bool> OnComplete) {
        instance.StartCoroutine(LoadWait(ApiEndpoint + "creategroup", new Dictionary<string, object> {
            {"username", Username}
        }, result => {
            Group = result != null && result.Contains("group") ? result.GetString("group") : null;

            if(Group != null) {
                UnityEngine.Analytics.Analytics.CustomEvent("groupCreate");
            }

            OnComplete(Group != null);
        }));
    }

    public static void JoinGroup (string groupCode, Action<bool> OnComplete) {
        instance.StartCoroutine(LoadWait(ApiEndpoint + "joingroup", new Dictionary<string, object> {
            {"group", groupCode},
            {"username", Username}
        }, result => {            
            Group = result != null && result.Contains("group") ? result.GetString("group") : null;

            if(Group != null) {
                UnityEngine.Analytics.Analytics.CustomEvent("groupJoin");
            }
            OnComplete(Group != null);
        }));
    }

    public static void GetResults(Action<ChallengeResult> OnComplete) {
        if(Group == null) {
            OnComplete(null);return;
        }

        instance.StartCoroutine(LoadWait(ApiEndpoint + "getresults", new Dictionary<string, object> {
            {"group", Group},
            {"username", Username}
        }, result => {
            // No reply, or any code other than 200, clears the cached results. A 200 reply without
            // "result" yields an empty ChallengeResult with its default distance.
            if(result == null || result.GetInt("code") != 200) {
                ChallengeResults = null;
            } else {
                ChallengeResults = result.Contains("result") ?
                    new ChallengeResult(result.GetDictionary("result")) :
                    new ChallengeResult();
            }
            
            OnComplete(ChallengeResults);
        }));
    }

    static DateTime lastGroupLoad = DateTime.UtcNow.AddDays(-1); 

    public static void GetGroup () {

        if(Group == null) {
            DispatchGroupUpdate();
            return;
        }

        // If an overview is cached and a load started under ten seconds ago, listeners are just
        // notified again with the cached data.
        if(GroupOverview != null && lastGroupLoad > DateTime.UtcNow.AddSeconds(-10)) {
            DispatchGroupUpdate();
            return;
        }

        // Stamped before the request, so the throttle counts from when the load started.
        lastGroupLoad = DateTime.UtcNow;
        instance.StartCoroutine(LoadWait(ApiEndpoint + "getgroup", new Dictionary<string, object> {
            {"group", Group},
            {"username", Username}
        }, result => {
            // No reply keeps the previous overview, 404 means the group is gone and leaves it, and
            // any other non-200 code clears the overview. A 200 reply rebuilds the overview and
            // reapplies the pending local best so an unconfirmed faster run stays visible.
            if (result == null) {
            } else if(result != null && result.GetInt("code") == 404) {
                LeaveGroup();
            } else {
                if (result.GetInt("code") != 200) {
                    GroupOverview = null;
                } else {
                    GroupOverview = new GroupOverview(result);
                    OverrideGroupWithBestLocal();
                }
            }
            DispatchGroupUpdate();
        }));
    }

    static void DispatchGroupUpdate () {
        if (OnGroupReload != null) {
            OnGroupReload();
        }
    }

    static Ghost bestPendingSave;

    /// <summary>
    /// Compares against the player's own ghost in the cached overview, and lastDuration reports
    /// that previous best or 0. With no overview loaded there is no best, so any ghost counts as
    /// new. Returns true only when the ghost is faster and an upload has started.
    /// </summary>
    public static bool Save(Ghost ghost, out float lastDuration) {
        var best = GetBestSelfGhost();

        lastDuration = best != null ? best.RealDuration : 0;

        if(best == null || ghost.RealDuration < best.RealDuration) {
            Debug.Log("New best pending save.");
            bestPendingSave = ghost;
            OverrideGroupWithBestLocal();
            instance.StartCoroutine(SaveAsync(bestPendingSave));
            DispatchGroupUpdate();
            return true;
        } else {
            Debug.Log("Ghost not faster, wont try to save.");
        }

        return false;
    }

    static Ghost GetBestSelfGhost () {
        if(GroupOverview == null) return null;

        return GroupOverview.ghosts.Find(o => o.username == Username);
    }

    /// <summary>
    /// Puts the pending ghost into the cached list when the server has none for this user or only a
    /// slower one. Example: server 300 s and pending 280 s are swapped, but server 270 s stays.
    /// </summary>
    static void OverrideGroupWithBestLocal () {
        if(GroupOverview == null) return;

        if(bestPendingSave == null) return;
        var selfBestServer = GroupOverview.ghosts.Find(o => o.username == Username);

        if(selfBestServer == null) {
            Debug.LogWarning("Add ghost to cache from local ghost");
            GroupOverview.ghosts.Add(bestPendingSave);
        } else if(selfBestServer.RealDuration > bestPendingSave.RealDuration) {
            Debug.LogWarning("Replacing ghost from cache with new local ghost");
            GroupOverview.ghosts.Remove(selfBestServer);
            GroupOverview.ghosts.Add(bestPendingSave);
        }
    }

    /// <summary>
    /// Save request body: the same point keys as Ghost.ToJson, plus group and duration, without
    /// _id.
    /// </summary>
    static Dictionary<string, object> ToSave (Ghost ghost) {
        var points = new List<object> ();

        foreach(var point in ghost.points) {
            points.Add (new Dictionary<string, object> {
                {"o", point.offset},
                {"lat", point.latitude},
                {"lon", point.longitude},
                {"dis", point.distance}
            });
        }

        return new Dictionary<string, object> {
            {"group", Group},
            {"username", Username},
            {"distance", ghost.distanceTarget},
            {"start", Ghost.TimeStamp(ghost.start)},
            {"points", points},
            { "duration", ghost.RealDuration }
        };
    }

    /// <summary>
    /// Retries until data.isSaved is true or the instance is disabled. The delay after each attempt
    /// grows by one second up to ten: 1, 2, 3 ... 10, 10. A successful save also refreshes the
    /// group.
    /// </summary>
    public static IEnumerator SaveAsync (Ghost data) {
        float falloff = 1;
        
        while(instance.enabled && !data.isSaved) {
            yield return instance.StartCoroutine(LoadWait(
                ApiEndpoint + "save", ToSave(data), result => {
                    if(result != null && result.GetInt("code") >= 200 && result.GetInt("code") <= 299) {
                        Debug.Log("Saved.");
                        data.isSaved = true;

                        if(data == bestPendingSave) {
                            bestPendingSave = null;
                        }
                        GetGroup();
                    } else {
                        Debug.Log("Failed to Save.");
                    }
                }));

            yield return new WaitForSeconds(falloff);
            falloff = Mathf.Clamp(falloff + 1, 1, 10);
        }
    }

    /// <summary>
    /// Posts data to url. json stays null unless JsonWebRequest's callback supplies a reply, so
    /// OnComplete then receives null.
    /// </summary>
    public static IEnumerator LoadWait(string url, Dictionary<string, object> data, Action<JsonData> OnComplete) {

        var request = new UnityWebRequest(url, "POST");
        JsonData json = null;

        yield return request.JsonWebRequest(data, o => json = o);

        OnComplete(json);
    }
}
