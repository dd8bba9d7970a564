/*
 * Eases the menu toward its open or closed position each frame, covering 7 × deltaTime of the
 * remaining gap.
 */
using UnityEngine;



public class Menu : MonoBehaviour {


    public bool isOpen;

    static readonly Vector3 ClosedPosition = new Vector3(0, -5.7f, 0);
    static readonly Vector3 OpenPosition = new Vector3(0, -4.6f, 0);

    void Update () {
        transform.position = Vector3.Lerp(transform.position, isOpen ? OpenPosition : ClosedPosition, Time.deltaTime * 7);
    }
}
