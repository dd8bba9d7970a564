/*
 * Parsed getgroup reply: the group, one Ghost per entry in "runners", and the challenge end and
 * next times converted from millisecond timestamps by Ghost.Time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GroupOverview {
    public Group group;
    public List<Ghost> ghosts;
    public DateTime challengeEnd;
    public DateTime challengeNext;

    public GroupOverview(JsonData data) {
        group = new Group(data.GetDictionary("group"));
        ghosts = data.GetList<Ghost>("runners", o => new Ghost(o));
        challengeEnd = Ghost.Time(data.GetLong("end"));
        challengeNext = Ghost.Time(data.GetLong("next"));
    }
}
