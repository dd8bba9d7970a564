/*
 * Holds one press from down to up: its viewport positions at press, previous frame and now, the
 * press time, the current state and the elements it last hit. InputCamera updates the positions
 * and state, and handlers read movement from them to tell a click from a drag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputItem {
	public const double ClickDurationMilliseconds = 1000; // max duration for a click to be consider a click
	/// <summary>
	/// In viewport units, where 1 is the full screen width or height.
	/// </summary>
	public const double MinMovementDistance = 0.06f; // minimum movement required to not be consider a click

	public enum State {
		Down,
		Drag,
		Up,
		Out,
        Cancel
	}

    /// <summary>
    /// Used by InputCamera between casts to know which elements need an Out.
    /// </summary>
    internal List<InputElement> tracked = new List<InputElement>();

    public State state;
    public bool isConsumed;
    public readonly InputCamera inputCamera;

	public Vector3 downPosition; // initial down position
    public Vector3 lastPosition; // last position from this last flag
    public Vector3 currentPosition; // most recent position

    public readonly DateTime downAt; // time -- used only for click vs. drag

    public InputItem(InputCamera camera, Vector3 startPosition) {
        inputCamera = camera;

        downPosition = startPosition;
        lastPosition = startPosition;
        currentPosition = startPosition;

        downAt = DateTime.UtcNow;
    }

    public Vector3 GetMovement() {
        return this.currentPosition - this.lastPosition;
    }

    public Vector3 GetAbsoluteMovement() {
        return this.currentPosition - this.downPosition;
    }

    public Vector3 GetWorldMovement() {
        return inputCamera.camera.ViewportToWorldPoint (this.currentPosition)
			- inputCamera.camera.ViewportToWorldPoint (this.lastPosition);
	}

    /// <summary>
    /// A click needs all three: state Up, less than 0.06 from the down position, and under 1000 ms.
    /// For example, a release after 400 ms at 0.03 away counts.
    /// </summary>
    public bool IsConsideredClick() {
        if (state != State.Up) {
            return false;
        }

        if (HasInputMoved ()) {
            return false;
        }

        if ((DateTime.UtcNow - downAt).TotalMilliseconds >= ClickDurationMilliseconds) {
            return false;
        }

		return true;
	}

	public bool HasInputMoved() {
		// Measured from the down position, not along the path, so dragging away and back counts as
		// not moved.
		if (Vector3.Distance (currentPosition, downPosition) < MinMovementDistance) {
			return false;
		}

		return true;
	}

    public override string ToString()
    {
        return string.Format("[InputItem state:{0} currentPosition:{1}]", state, currentPosition);
    }
}
