/*
 * Tracks a two-finger pinch and broadcasts it on a static event. It sends Start when exactly two
 * touches appear, Adjust each frame while both stay, and End when either lifts or the count
 * changes. Distances are screen pixels between the first two touches. delta is the change since
 * the last frame, and absolute is the change since Start.
 */
using System;

using UnityEngine;

public class PinchGesture : MonoBehaviour {
	private float distance;
	private bool IsDown = false;
	private float absolute;

	public static event Action<PinchEvent> Pinch = delegate {

	};

	public enum State {
		Start,
		Adjust,
		End
	}

	public struct PinchEvent {
		public float distance;
		public float delta;
		public float absolute;
		public State state;

		public override string ToString ()
		{
			return string.Format ("[PinchEvent absolute:{0} delta:{1} distance:{2} state:{3}]", absolute, delta, distance, state);
		}
	}

	float CurrentDistance {
		get {
			if (Input.touches.Length < 2) {
				return 0;
			}

			return Vector3.Distance (Input.touches [0].position, Input.touches [1].position);
		}
	}

	bool IsEnded(Touch touch) {
		return (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended);
	}

	void Update () {
		if (Input.touchCount == 2 && IsDown) {

			// Example: Start at 200, then frames at 230 and 220 give delta 30 then -10, and
			// absolute 30 then 20.
			float cur = CurrentDistance;
			if (IsEnded(Input.touches[0]) || IsEnded(Input.touches[1])) {
				this.IsDown = false;
				Pinch(new PinchEvent() {
					absolute = cur - this.absolute,
					distance = cur,
					delta = cur - this.distance,
					state = State.End
				});
			} else {
				Pinch (new PinchEvent () {
					absolute = cur - this.absolute,
					distance = cur,
					delta = cur - this.distance,
					state = State.Adjust
				});
			}

			this.distance = cur;

		} else if (Input.touchCount == 2) {
			this.distance = CurrentDistance;
			this.absolute = CurrentDistance;
			this.IsDown = true;

			Pinch (new PinchEvent () {
				absolute = this.distance - this.absolute,
				distance = this.distance,
				delta = 0,
				state = State.Start
			});
		} else if (IsDown) {
			// The touch count left two without an ended phase being seen, so End reuses the last
			// stored distance with zero delta.
			this.IsDown = false;

			Pinch (new PinchEvent () {
				absolute = this.distance - this.absolute,
				distance = this.distance,
				delta = 0,
				state = State.End
			});
		}
	}
}
