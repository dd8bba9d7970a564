/*
 * Sizes the attached BoxCollider2D to the combined renderer bounds of this object, and of its
 * children when includeChildren is set, padded by the four offsets. It runs on demand through
 * Align, and in every LateUpdate only when updateAtRuntime is set. Otherwise Awake disables it in
 * play mode.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent(typeof(BoxCollider2D))]
public class ColliderFitter : MonoBehaviour {
    [Header("Adjustment")]
    public float offsetMinX;
    public float offsetMaxX;
    public float offsetMinY;
    public float offsetMaxY;

    public bool updateAtRuntime;

    [Header("Settings")]
    public bool includeChildren = true;

    private float width;
    private float height;

    BoxCollider2D collider { get { return GetComponent<BoxCollider2D>(); } }

    void Awake () {
        if (Application.isPlaying && !updateAtRuntime) {
            enabled = false;
        }
    }

    void LateUpdate () {
        if (!updateAtRuntime) {
            return;
        }
        Align();
    }

    public void Align() {
        Bounds bounds = GetBounds(transform, includeChildren, false);

        width = bounds.size.x;
        height = bounds.size.y;

        Rect rect = new Rect(bounds.min.x, bounds.min.y, width, height);

        // Min offsets push the lower-left corner outwards, and all four offsets widen the box.
        // Example: min x -1, width 2, offsetMinX 0.1 and offsetMaxX 0.2 give x -1.1 and width 2.3.
        rect = new Rect(rect.x - offsetMinX, rect.y - offsetMinY, rect.width + offsetMaxX + offsetMinX, rect.height + offsetMaxY + offsetMinY);
        // Divides by local scale because collider size and offset are in local units, while the
        // bounds are in world units.
        rect = new Rect(rect.x / transform.localScale.x, rect.y / transform.localScale.y, rect.width / transform.localScale.x, rect.height / transform.localScale.y);
        
        Adjust( new Vector2(rect.width, rect.height), new Vector2((rect.x + (rect.width / 2)), (rect.y + (rect.height / 2))));
    }

    protected void Adjust (Vector2 size, Vector2 offset) {
        collider.size = size;
        collider.offset = offset;
    }

    public static Bounds GetBounds (Transform target, bool includeChildren, bool includeInactive) {
        var renderers = new List<Renderer>();

        Renderer renderer = target.GetComponent<Renderer>();

        if (renderer != null) {
            renderers.Add(renderer);
        }

        if (includeChildren) {
            target.GetComponentsInChildren(includeInactive, renderers);
        }

        // Seeding with the first renderer keeps the origin out of the union. With no renderers, a
        // zero-size box is used.
        Bounds totalBounds = renderers.Count > 0 ? renderers[0].bounds : new Bounds();

        foreach (Renderer rend in renderers) {
            totalBounds.Encapsulate(rend.bounds);
        }

        // Makes the center relative to the target's position, which is the form a collider offset
        // takes.
        totalBounds.center -= target.transform.position;

        return totalBounds;
    }
}
