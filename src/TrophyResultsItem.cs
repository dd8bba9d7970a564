/*
 * One results row: duration in seconds kept for sorting, plus four text labels.
 */
using UnityEngine;
public class TrophyResultsItem : MonoBehaviour
{
	public float duration;
	public TextMesh placementText;
	public TextMesh usernameText;
	public TextMesh scoreText;
	public TextMesh durationText;

}
