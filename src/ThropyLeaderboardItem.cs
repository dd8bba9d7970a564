/*
 * One leaderboard row: numeric score kept for sorting plus three text labels.
 */
using UnityEngine;
public class ThropyLeaderboardItem : MonoBehaviour
{
	public int score;
	public TextMesh placementText;
	public TextMesh usernameText;
	public TextMesh scoreText;
}
