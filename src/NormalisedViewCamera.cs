/*
 * Makes this camera render only the screen region between two corner points given relative to the
 * parent camera. Each LateUpdate takes the corners from the anchors when they are set and projects
 * them into the parent's viewport to form this camera's rect. It then scales the orthographic size
 * so world units appear the same size as in the parent. With lockPosition, the camera is centred
 * on the region at the parent's depth.
 */
using UnityEngine;

/// <summary>Normalised view camera.</summary>
[ExecuteInEditMode]
[RequireComponent (typeof (Camera))]
public class NormalisedViewCamera : MonoBehaviour {

		public Camera parentCamera;	//the parent camera
		
		public Vector3 topLeft;		//the upper left bounding point for this camera view
		public Vector3 bottomRight; //the bottom right bounding point for this camera view

		public Transform topLeftAnchor;
		public Transform bottomRightAnchor;

		public bool lockPosition = true;

		private Rect bounds = new Rect (0, 0, 1, 1);

        /// <summary>
        /// Turns the stored offsets into world points using the parent's rotation. tr and bl
        /// combine the x and y of the two stored corners.
        /// </summary>
        public Vector3 tl {
            get {
                return parentCamera.transform.position + parentCamera.transform.TransformDirection(topLeft);
            }
        }

        public Vector3 tr {
            get {
                return parentCamera.transform.position + parentCamera.transform.TransformDirection(new Vector3(bottomRight.x, topLeft.y, topLeft.z));
            }
        }

        public Vector3 br {
            get {
                return parentCamera.transform.position + parentCamera.transform.TransformDirection(bottomRight);
            }
        }

        public Vector3 bl {
            get {
                return parentCamera.transform.position + parentCamera.transform.TransformDirection(new Vector3(topLeft.x, bottomRight.y, bottomRight.z));
            }
        }


		private void LateUpdate () {
            if (topLeftAnchor != null) {
                topLeft = topLeftAnchor.position - parentCamera.transform.position;
            }

            if (bottomRightAnchor != null) {
                bottomRight = bottomRightAnchor.position - parentCamera.transform.position;
            }

            if (lockPosition) {
                transform.localPosition = Vector3.zero;
            }

			// The rect runs from the projected bottom-left corner to the projected top-right
			// corner.
			bounds.x = parentCamera.WorldToViewportPoint (bl).x;
			bounds.y = parentCamera.WorldToViewportPoint (bl).y;
			bounds.width =  parentCamera.WorldToViewportPoint (tr).x - bounds.x;
			bounds.height = parentCamera.WorldToViewportPoint (tr).y - bounds.y;
			
			GetComponent<Camera>().rect = bounds;

            // Example: parent size 5 and rect height 0.5 give 2.5, which keeps the world scale
            // equal to the parent's.
            GetComponent<Camera>().orthographicSize = parentCamera.orthographicSize * GetComponent<Camera>().rect.height;

			if (lockPosition) {
				// Subtracting the difference sets the position to the midpoint of tl and br.
				transform.position -= transform.position - (tl + (br - tl) * 0.5f);
			    transform.position = new Vector3(transform.position.x, transform.position.y, parentCamera.transform.position.z);
			}
		}

        private void OnDrawGizmosSelected () {
            // Forces both corners to z 1 before the outline is drawn.
            topLeft = new Vector3(topLeft.x, topLeft.y, 1);
            bottomRight = new Vector3(bottomRight.x, bottomRight.y, 1);
            Gizmos.DrawWireSphere(tl, 0.1f);
            Gizmos.DrawWireSphere(br, 0.1f);

            Gizmos.DrawLine(tl, tr);
            Gizmos.DrawLine(tr, br);
            Gizmos.DrawLine(br, bl);
            Gizmos.DrawLine(bl, tl);
        }
	}
