/*
 * Turns the mouse, or the first touch, into one InputItem per press and routes it each frame to
 * the InputElements under the pointer. Update compares the button with the previous frame to
 * detect press, hold and release. Cast rays from the viewport position, collects 2D and/or 3D hits
 * on the named layers, sorts them nearest first, and delivers Out followed by Down, Drag or Up.
 * The camera lists itself at distance 0 so it normally sees events first. After an element
 * consumes the item or the global hook refuses it, later elements receive Cancel.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

[RequireComponent (typeof(Camera))]
public class InputCamera : InputElement {
    bool isMouseDown;

    [Header("Physics Layers")]
    public string[] layerMasks;

    [Header("Physics Mode")]
    public Mode mode;

    /// <summary>
    /// Asked before delivery to each element other than the camera. Returning false turns the item
    /// into Cancel for that element and every element after it.
    /// </summary>
    public static AcceptHook globalHook;

    InputItem mouseInput;
    public delegate bool AcceptHook(InputElement element, InputItem item);

    float t;

    public enum Mode
    {
        ThreeD,
        TwoD,
        All
    }

    public new Camera camera {
        get {
            return GetComponent<Camera>();
        }
    }

    void Awake() {
        // The camera is in every hit list, so it must not consume the press it routes.
        ConsumeInput = false;
        // Makes the first touch also drive mouse button 0, which Update polls.
        Input.simulateMouseWithTouches = true;
    }

    void Update() {
        bool isDown = Input.GetMouseButton (0) || Input.GetMouseButtonDown (0);
        Vector3 mousePos = Input.mousePosition;

        t += Time.deltaTime;
        if (t > 1) {
            t = 0;
        }

        if (Input.touchCount > 0) {
            mousePos = Input.GetTouch (0).position;
        }

        // Updated before the cast, so Drag and Up rays use this frame's pointer position.
        if (mouseInput != null) {
            mouseInput.currentPosition = camera.ScreenToViewportPoint (mousePos);
        }

		if (isDown && !isMouseDown) {
            mouseInput = new InputItem(this, camera.ScreenToViewportPoint(mousePos));
            Cast(mouseInput, InputItem.State.Down);
		} else if (!isDown && isMouseDown) {
            Cast(mouseInput, InputItem.State.Up);
            mouseInput = null;
        } else if (isMouseDown && isDown) {
            Cast(mouseInput, InputItem.State.Drag);
        }

        isMouseDown = isDown;

        if (mouseInput != null) {
            // Copied after the cast, so GetMovement inside handlers gives the change since the
            // previous frame.
            mouseInput.lastPosition = mouseInput.currentPosition;
        }
    }

	public void HandleInput(InputItem input) {

	}

    List<InputElement> GetAll(Ray ray) {
	    int mask = 0;
	    foreach (string layerMask in layerMasks) {
		    mask |= (1 << LayerMask.NameToLayer (layerMask));
	    }

        var elements = new List<InputElement>();
        // Zero sorts the camera ahead of any hit with a positive distance.
        this.distance = 0;

        elements.Add(this);

		Color debugColor = new Color(0, 1, 0, 0.1f);

        if (mode != Mode.ThreeD) {
		    Collider2D[] all = Physics2D.OverlapPointAll (new Vector2(ray.origin.x, ray.origin.y), mask);
            foreach (var a in all) {
                var el = a.gameObject.GetComponent<InputElement>();
                if (el == null) {
                    continue;
                }

                elements.Add(el);
				// 2D hits are picked at the pointer's world x/y, so their distance is the depth
				// difference from the camera.
				el.distance = a.transform.position.z - this.transform.position.z;
				Debug.DrawLine (ray.origin, ray.origin + ray.direction.normalized * (float)el.distance, debugColor);
            }
        }

        if (mode != Mode.TwoD) {
            RaycastHit[] all = Physics.RaycastAll (ray, float.PositiveInfinity, mask);
            foreach (var a in all) {
                var el = a.collider.gameObject.GetComponent<InputElement>();
                if (el == null) {
                    continue;
                }

                elements.Add(el);
				el.distance = a.distance;
				Debug.DrawLine (ray.origin, a.point, debugColor);
            }
        }

        Sort(elements);

        return elements;
    }

    void Cast(InputItem input, InputItem.State state) {
        Ray ray = camera.ViewportPointToRay(input.currentPosition);
        var hitElements = GetAll(ray);

        // Decrementing after RemoveAt keeps the next element from being skipped.
        for (int i = 0; i < hitElements.Count; i++) {
            if (!hitElements[i].CanHit(input)) {
                hitElements.RemoveAt(i);
                i--;
            }
        }

        // simulate out
        input.state = InputItem.State.Out;
        // Elements hit on the last cast but not on this one get an Out before the new hits replace
        // the tracked list.
        input.tracked.ForEach((element) => {
            if (!hitElements.Contains(element)) {
                element.Accept(input);
            }
        });
        input.tracked.Clear();
        input.tracked.AddRange(hitElements);

        // simulate down / drag / up
        input.state = state;
        input.isConsumed = false;
        for (int i = 0; i < hitElements.Count; i++) {
            var el = hitElements[i];
            if (el != this && input.state != InputItem.State.Cancel && globalHook != null && !globalHook(el, input)) {
                input.state = InputItem.State.Cancel;
            }

            el.Accept(input);
            // Example with camera, then button A with ConsumeInput, then panel B, on Down: the
            // camera and A receive Down, A marks the item consumed, and B receives Cancel.
            if (input.isConsumed) {
                input.state = InputItem.State.Cancel;
            }
        }
    }

    /// <summary>
    /// Ascending by distance. Swapping only when strictly greater keeps equal distances in their
    /// original order.
    /// </summary>
    void Sort(List<InputElement> hits) {
        //utilizing bubble sort algorithm
        for (int i = 0; i < hits.Count; i++) {
            for (int j = 0; j < hits.Count - 1 - i; j++) {

                if (hits[j].distance > hits[j + 1].distance) {
                    InputElement temp = hits[j + 1];
                    hits[j + 1] = hits[j];
                    hits[j] = temp;
                }
            }
        }
    }
}
