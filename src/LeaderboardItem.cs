/*
 * Holds the placement, name and time labels of one leaderboard row.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardItem : MonoBehaviour {
    public TextMesh placement;
    public TextMesh username;
    public TextMesh time;
}
