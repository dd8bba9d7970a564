/*
 * Holds the name and distance labels that RunLine writes to.
 */
using UnityEngine;

public class RunnerIcon : MonoBehaviour
{
    public TextMesh nameText;
    public TextMesh distanceText;
}
