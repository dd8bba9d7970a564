/*
 * Stores and restores Ghost recordings as JSON strings in the temporary cache, keyed by each
 * ghost's _id. GetAll reads every key listed in the cache directory and returns only the ghosts
 * that load.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GhostCache
{
    public static Ghost Get(string _id)
    {
        try
        {
            var json = Cache.LoadTempString(_id);
            Debug.Log("Loaded " + json);
            // A null string means there is no entry for this id, so null is returned without
            // parsing.
            return json == null ? null : new Ghost(new JsonData(json));
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex);
            // Any exception while loading or parsing deletes that cache entry and returns null
            // instead of throwing.
            Cache.Delete(_id);
            return null;
        }
    }

    public static List<Ghost> GetAll()
    {
        Debug.Log("Loading all from " + Cache.TemporaryFileLocation);
        var _result = new List<Ghost>();

        foreach (var key in Cache.ReadDir())
        {            
            var _ghost = GhostCache.Get(key);
            if (_ghost != null)
            { 
                _result.Add(_ghost);
            }
        }

        return _result;
    }

    public static void Save(Ghost recording)
    {
        string json = new JsonData(recording.ToJson()).ToString();
        Cache.SaveTempString(recording._id, json);
    }

    public static void Delete(string id)
    {
        Cache.Delete(id);
    }
}
