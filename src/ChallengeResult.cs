/*
 * Challenge outcome parsed from the getresults reply: a distance plus a username, duration and
 * score for each entry. The parameterless constructor gives an empty result at distance 1000.
 */
using System.Collections.Generic;

public class ChallengeResult {
    public int distance;
    public List<ChallengeResultItem> results;

    public ChallengeResult () {
        distance = 1000;
        results = new List<ChallengeResultItem>();
    }

    public ChallengeResult(JsonData data) {
        distance = data.GetInt("distance");
        results = data.GetList("results", o => new ChallengeResultItem(o));
    }

    public class ChallengeResultItem {
        public string username;
        public float duration;
        public int score;

        public ChallengeResultItem(JsonData data) {
            username = data.GetString("username");
            duration = data.GetFloat("duration");
            score = data.GetInt("score");
        }
    }
}
