/*
 * Vertical drag scrolling of the target transform inside the viewport given by the BoxCollider2D.
 * Each frame the content height is remeasured from the target's rendered bounds and the target's
 * local y is clamped. Drags reported by the InputElement move the target only when the content is
 * taller than the viewport.
 */
using UnityEngine;

namespace Com.GalriRex.UI {
    [RequireComponent(typeof(BoxCollider2D))]
    [RequireComponent(typeof(InputElement))]
    public class ScrollArea : MonoBehaviour {
        [Header("Content")]
        public Transform target;
        public Rect content;

        [Header("Debug")]
        public float scrollY;

        public InputElement input { get { return GetComponent<InputElement>(); } }
        public BoxCollider2D collider { get { return GetComponent<BoxCollider2D>(); } }
        
        /// <summary>
        /// The viewport in local units, taken from the collider's offset and size.
        /// </summary>
        public Rect bounds { get { return new Rect(collider.offset, collider.size); } }

        bool wasDown;

        public bool IsScrolling {
            get {
                return wasDown;
            }
        }

        public Rect Content {
            get {
                var localPosition = target.localPosition;
                return new Rect(content.x + localPosition.x, content.y + localPosition.y, content.width, content.height);
            }
        }

        public Vector3 localContentPosition {
            get {
                return new Vector3(Content.x, Content.y, 0);
            }
        }

        void OnEnable () {
            input.OnInteraction += OnInputInteraction;
        }

        void OnDisable () {
            input.OnInteraction -= OnInputInteraction;
        }

        void Update () {
            content.width = bounds.width;
            content.height = ColliderFitter.GetBounds(target, true, false).size.y;

            Restrict();
        }

        void OnInputInteraction (InputElement element, InputItem item) {
            // Down starts a drag, Drag continues it, and any other state ends it.
            if(item.state == InputItem.State.Down) {
                wasDown = true;
            } else if(item.state != InputItem.State.Drag) {
                wasDown = false;
            }

            if(!wasDown) return;

            target.position += new Vector3(0, content.height > bounds.height ? item.GetWorldMovement().y : 0, 0);
            Restrict();
        }
        
        public void Restrict () {
            // Keeps local y between 0 and content height minus viewport height, and pins x to 0
            // and z to 1. Example: content 12 and viewport 8 allow y from 0 to 4, while content
            // shorter than the viewport fixes y at 0.
            target.transform.localPosition = new Vector3(0, Mathf.Clamp(target.transform.localPosition.y, 0, Mathf.Max(0, content.size.y - bounds.size.y)), 1);
        }

        float RestrictY () {
            float maxOffset = Mathf.Max(0, content.height - bounds.height);
            return Mathf.Clamp(localContentPosition.y, bounds.yMin - maxOffset, bounds.yMax + content.height + maxOffset);
        }
    }
}
