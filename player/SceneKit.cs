// Scene building helpers for the player's code-built scenes (the Unity scene files are not among the sources).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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

        // A UI object (layer 5, with a RectTransform).
        public static GameObject UI(string name, GameObject parent, float x = 0, float y = 0, bool active = true)
        {
            var go = Obj(name, parent, x, y, 5, active: active);
            go.Add<RectTransform>();
            return go;
        }

        public static TextMeshProUGUI Tmp(GameObject go, string text)
        {
            var t = go.Add<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        // A button calling onClick, with a "Text" child reading its name (or label; none when label is null).
        public static Button Btn(GameObject parent, string name, float x, float y, UnityEngine.Events.UnityAction onClick, string label = "")
        {
            var go = UI(name, parent, x, y);
            go.Add<Image>();
            var b = go.Add<Button>();
            b.onClick.AddListener(onClick);
            if (label != null) Tmp(UI("Text", go), label == "" ? name : label);
            return b;
        }

        // "Scroll View/Viewport/Content", scrolling vertically.
        public static ScrollRect ScrollView(GameObject parent)
        {
            var view = UI("Scroll View", parent);
            var viewport = UI("Viewport", view);
            var content = UI("Content", viewport);
            var scroll = view.Add<ScrollRect>();
            scroll.viewport = viewport.GetComponent<RectTransform>();
            scroll.content = content.GetComponent<RectTransform>();
            scroll.horizontal = false;
            return scroll;
        }
    }
}
