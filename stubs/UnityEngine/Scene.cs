/*
 * Stand-in for Unity's camera, rendering and 2D physics, not Unity itself: an orthographic camera
 * with its real viewport maths, renderers that only hold what they show, and point queries against
 * BoxCollider2D. Nothing is drawn.
 */
using System;
using System.Linq;

namespace UnityEngine {
    public static class Screen {
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout;
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main {
            // Takes the first active GameObject holding an enabled Camera, in GameObject.all
            // order. Unity instead picks an enabled camera tagged MainCamera.
            get { return GameObject.all.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        public float aspect {
            get { return rect.width * Screen.width / (rect.height * Screen.height); }
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) {
            return new Vector3((p.x / Screen.width - rect.x) / rect.width, (p.y / Screen.height - rect.y) / rect.height, p.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v) {
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v) {
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w) {
            var p = transform.position;
            return new Vector3((w.x - p.x) / (2 * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2 * orthographicSize) + 0.5f, w.z - p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w) {
            return ViewportToScreenPoint(WorldToViewportPoint(w));
        }

        public Ray ViewportPointToRay(Vector3 v) {
            return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, 0)), new Vector3(0, 0, 1));
        }
    }

    public class Sprite : Object {
    }

    public class Renderer : Component {
        public virtual Bounds bounds {
            // Plain renderers report zero-size bounds at their position, where Unity gives the
            // extent of what they draw.
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer {
        public Color color = Color.white;
        public Sprite sprite;
        public Vector2 size = new Vector2(1, 1);

        public override Bounds bounds {
            get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public class TextMesh : Component {
        public string text;
        public Color color = Color.white;
        public int fontSize;
    }

    public class Collider : Component {
    }

    public class Collider2D : Behaviour {
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal bool Contains(Vector2 point) {
            var s = transform.lossyScale;
            var center = transform.position + Vector3.Scale(offset, s);
            return Math.Abs(point.x - center.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(point.y - center.y) <= Math.Abs(size.y * s.y) / 2;
        }
    }

    public struct RaycastHit {
        public Collider collider;
        public float distance;
        public Vector3 point;
    }

    public static class Physics2D {
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) {
            // Only BoxCollider2D is tested, using position, offset and scale but no rotation,
            // where Unity matches every 2D collider shape.
            return GameObject.all.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
                .SelectMany(g => g.components.OfType<BoxCollider2D>())
                .Where(c => c.enabled && c.Contains(point)).ToArray<Collider2D>();
        }
    }

    // The scripts hold no 3D collider, so a ray hits nothing.
    public static class Physics {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) {
            return new RaycastHit[0];
        }
    }

    public static class LayerMask {
        public static int NameToLayer(string layerName) {
            // Only "Default" is known. Unity also names its other built-in layers, such as "UI",
            // which give -1 here.
            return layerName == "Default" ? 0 : -1;
        }
    }

    // Nothing to draw on.
    public static class Gizmos {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) {
        }

        public static void DrawLine(Vector3 from, Vector3 to) {
        }
    }
}

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        public Vector2 size = new Vector2(1, 1);

        // Whether the screen point falls inside this graphic's box.
        public virtual bool Raycast(Vector2 screenPoint, Camera eventCamera) {
            var world = eventCamera.ViewportToWorldPoint(eventCamera.ScreenToViewportPoint(screenPoint));
            var p = transform.position;
            return Math.Abs(world.x - p.x) <= size.x / 2 && Math.Abs(world.y - p.y) <= size.y / 2;
        }
    }

    public class Text : Graphic {
        public string text;
    }
}
