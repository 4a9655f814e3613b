// Stand-in for UnityEngine's rendering types (Unity is not on this machine): Renderer, SpriteRenderer,
// MeshRenderer, Sprite, Material, TextMesh and an orthographic Camera. Nothing is drawn; the values that are
// read back are kept. Camera conversions use Screen (1920x1080), orthographicSize, aspect and the camera's position.
namespace UnityEngine
{
    public class Renderer : Component
    {
        // Nothing reads these back: enabled is dropped, and no renderer has a material.
        public bool enabled { set { } }
        public Material sharedMaterial => null;
        public int sortingLayerID, sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class MeshRenderer : Renderer { }

    // `size` is the drawn size in world units (Unity's sliced/tiled size); bounds follow it and the scale.
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size = new Vector2(1, 1);
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.localScale;
                return new Bounds { size = new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), 0) };
            }
        }
    }

    public class Sprite : Object
    {
        internal Sprite(string name) { _name = name; }
    }

    // Keeps its name only: no shader runs, so the values set are dropped.
    public class Material : Object
    {
        public Material(Material source) { if (!(source is null)) _name = source._name; }
        public void SetFloat(string name, float value) { }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera, on an active object, tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.cameras)
                    if (!c.destroyed && c.enabled && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (orthographicSize * aspect) * Screen.width / 2f + Screen.width / 2f,
                               (p.y - c.y) / orthographicSize * Screen.height / 2f + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / (Screen.width / 2f) * orthographicSize * aspect,
                               c.y + (p.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, c.z + p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    }
}
