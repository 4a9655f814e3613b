// Scene building helpers for the player's code-built scenes (the Unity scene files are not among the sources).
using UnityEngine;

namespace Player
{
    public static class SceneKit
    {
        public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, int layer = 0, string tag = "Untagged", bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            go.layer = layer;
            go.tag = tag;
            if (!active) go.SetActive(false);
            return go;
        }

        public static T Add<T>(this GameObject go) where T : Component => go.AddComponent<T>();
    }
}
