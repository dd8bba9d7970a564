/*
 * Menu entry whose background fades toward a highlight colour while selected. With autoScale, it
 * also spans a fraction of the screen width.
 */
using UnityEngine;



public class DistanceMenuItem : MonoBehaviour {
    public SpriteRenderer background;
    public bool isSelected;
    public bool autoScale;

    public float size = 0.5f;

    public InputElement input { get { return GetComponent<InputElement>(); } }

    public BoxCollider2D boxCollider { get { return GetComponent<BoxCollider2D>(); } }

    public void SetSelected(bool isSelected) {
        this.isSelected = isSelected;
    }

    void OnEnable () {
        Rescale();
    }

    /// <summary>
    /// Width is size times the main camera's visible world width, so 10 world units at size 0.5
    /// gives 5. The collider offset follows the background's position relative to this object.
    /// OnDrawGizmos also calls this, so the editor shows the result.
    /// </summary>
    void Rescale () {
        if(autoScale) {
            var leftedge = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
            var rightedge = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, 0));
            var width = (rightedge.x - leftedge.x) * size;
            boxCollider.size = background.size = new Vector2(width, background.size.y);
            var offset = background.transform.position - transform.position;
            boxCollider.offset = new Vector2(offset.x, offset.y);
        }
    }

    void OnDrawGizmos () {
        Rescale();
    }

    void Update () {
        background.color = Color.Lerp(background.color, isSelected ? ColorSettings.WhiteHighlight : ColorSettings.Clear, Time.deltaTime * 5);
    }
}
