/*
 * Group record from the "group" object of a getgroup reply: its id, its challenge number and a
 * string-keyed integer map read from "members".
 */
using System.Collections.Generic;


public class Group {
    public string _id;

    public int challenge;

    public Dictionary<string, int> members = new Dictionary<string, int>();

    public Group (JsonData data) {
        _id = data.GetString("_id");
        challenge = data.GetInt("challenge");
        members = data.GetIntDictionary("members");
    }
}
