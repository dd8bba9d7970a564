/*
 * Stores and reads byte and UTF-8 string files by bare name inside Unity's temporary cache
 * directory. Every path goes through GetURI, which strips separators so a name cannot point into
 * another folder. A missing file reads as null rather than throwing.
 */
using System.Text;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public static class Cache {

    public static string TemporaryFileLocation {
        get {
            return UnityEngine.Application.temporaryCachePath;
        }
    }

    public static void SaveTemp(string filename, byte[] data) {
        File.WriteAllBytes(GetURI(filename), data);
    }

    public static byte[] LoadTemp(string filename) {
        string uri = GetURI(filename);
        return File.Exists(uri) ? File.ReadAllBytes(uri) : null;
    }

    public static void Delete(string filename) {
        // Any exception is logged and swallowed, so callers get no signal that the file may still
        // exist.
        try {
            string uri = GetURI(filename);
            if (File.Exists(uri)) {
                File.Delete(uri);
            }
        } catch (System.Exception e) {
            Debug.LogException(e);
        }
    }

    public static bool Exists(string filename) {
        return File.Exists(GetURI(filename));
    }

    public static string GetURI(string filename) {
        // Slashes are removed, not replaced: "logs/run.json" becomes "logsrun.json". A null
        // filename throws here.
        filename = filename.Replace("\\", string.Empty).Replace("/", string.Empty); // prevent breaking file write

        return TemporaryFileLocation + Path.DirectorySeparatorChar + filename;
    }

    public static void SaveTempString(string filename, string content) {
        SaveTemp(filename, System.Text.Encoding.UTF8.GetBytes(content));
    }

    public static string LoadTempString(string filename) {
        byte[] data = LoadTemp(filename);
        return data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }

    public static List<string> ReadDir() {
        var list = new List<string>();

        string[] filePaths = Directory.GetFiles (TemporaryFileLocation);
        foreach (var path in filePaths) {
            // Keeps only the text after the last separator, so the names match those passed to the
            // other methods.
            int dirLen = path.LastIndexOf (Path.DirectorySeparatorChar);
            string name = path.Substring (dirLen + 1);

            Debug.Log (path + " " + name);
            list.Add (name);
        }

        return list;
    }
}
