/*
 * Every LateUpdate, including in the editor, pins this object's x and/or y to a chosen viewport
 * position of the main camera. It keeps its place on screen as the camera moves or the aspect
 * changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraAligner : MonoBehaviour {
	public float horizontal;
	public float vertical;

	public bool useHorizontal;
	public bool useVertical;

	public float horizontalOffset;
	public float verticalOffset;

	Camera target;

	public bool showGizmo = true;
	public Color gizmoColor = Color.white;

	void OnDrawGizmos() {
		if (!showGizmo) {
			return;
		}

		Gizmos.color = gizmoColor;
		Gizmos.DrawWireSphere(this.transform.position, 0.1f);
		Gizmos.color = Color.white;
	}

	public void UpdatePosition() {
		if (target == null) {
			target = Camera.main;
		}

		// Viewport coordinates run from 0 to 1, so horizontal 0.5 puts world.x at the view's
		// centre. z is left at zero, so the point is taken at zero distance from the camera.
		var inViewPoint = new Vector3 (
			                     horizontal,
			                     vertical);

		Vector3 world = target.ViewportToWorldPoint (inViewPoint);

		if (useVertical) {
			this.transform.position = new Vector3 (
				this.transform.position.x,
				world.y + verticalOffset,
				this.transform.position.z);
		}

		if (useHorizontal) {
			this.transform.position = new Vector3 (
				world.x + horizontalOffset,
				this.transform.position.y,
				this.transform.position.z);
		}
	}

	void LateUpdate() {
		UpdatePosition ();
	}
}
