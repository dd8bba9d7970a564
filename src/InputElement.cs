/*
 * Base receiver for pointer events routed by InputCamera. An optional Graphic limits hits to its
 * raycast area. Accept raises OnClick for clicks, then OnInteraction, and consumes Down and Up
 * when ConsumeInput is set.
 */
using UnityEngine.UI;
using System;

using UnityEngine;

public class InputElement : MonoBehaviour {
    [Header("Graphic Mask")]
    public Graphic graphic;

    [NonSerialized]
	public double distance = Double.MaxValue;

	public bool ConsumeInput = true;

	public event Action<InputElement, InputItem> OnClick = delegate {};
    public event Action<InputElement, InputItem> OnInteraction = delegate {};

    public bool CanHit(InputItem item) {        
        if (graphic != null) {
            if(!graphic.Raycast(item.inputCamera.camera.ViewportToScreenPoint(item.currentPosition), item.inputCamera.camera)) {
                return false;
            }
        }

        return true;
    }

    public virtual void Accept(InputItem item) {

    	// Unity's overloaded equality makes a destroyed component compare equal to null, so stale
    	// references still held in a tracked list are ignored.
    	if (this == null) {
    		return;
    	}

		if (!enabled) {
			return;
		}

		if (item.IsConsideredClick ()) {
			OnClick(this, item);
		}

		OnInteraction (this, item);

		if (item.state == InputItem.State.Up || item.state == InputItem.State.Down) {
			if (ConsumeInput) {
				item.isConsumed = true;
			}
		}
	}
}
