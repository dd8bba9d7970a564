using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

public class JsonData {
    JsonNode node;

    public JsonData(string json) {
        node = JsonNode.Parse(json);
    }

    JsonData(JsonNode node) {
        this.node = node;
    }

    public bool Contains(string key) {
        return node[key] != null;
    }

    public string GetString(string key) {
        return (string)node[key];
    }

    public int GetInt(string key) {
        return (int)node[key];
    }

    public float GetFloat(string key) {
        return (float)node[key];
    }

    public long GetLong(string key) {
        return (long)node[key];
    }

    public JsonData GetDictionary(string key) {
        return new JsonData(node[key]);
    }

    public Dictionary<string, int> GetIntDictionary(string key) {
        var result = new Dictionary<string, int>();
        foreach (var pair in node[key].AsObject()) {
            result.Add(pair.Key, (int)pair.Value);
        }
        return result;
    }

    public List<JsonData> GetList(string key) {
        return GetList(key, o => o);
    }

    public List<T> GetList<T>(string key, Func<JsonData, T> converter) {
        var result = new List<T>();
        foreach (var item in node[key].AsArray()) {
            result.Add(converter(new JsonData(item)));
        }
        return result;
    }

    public override string ToString() {
        return node.ToJsonString();
    }

    public static string Serialize(Dictionary<string, object> data) {
        return MiniJSON.Serialize(data);
    }
}
