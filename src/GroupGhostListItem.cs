/*
 * Group-list row for one Ghost, showing its time, username, rank and an upload spinner, with a
 * background that fades to show selection.
 */
using UnityEngine;

public class GroupGhostListItem : MonoBehaviour {
    public Ghost recording;
    public SpriteRenderer background;
    public TextMesh timeText;
    public TextMesh usernameText;
    public TextMesh rankText;
    public GameObject spinner;
    public bool isSelected;

    public InputElement input {
        get {
            return GetComponent<InputElement>();
        }
    }

    public void SetSelected(bool isSelected) {
        this.isSelected = isSelected;
    }

    void Update() {
        // Each frame moves the color by deltaTime*5 of the gap to the target, about 8% per frame
        // at 60 fps.
        background.color = Color.Lerp(background.color, isSelected ? ColorSettings.WhiteHighlight : ColorSettings.Clear, Time.deltaTime * 5f);
    }
}
