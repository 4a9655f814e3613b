// The player's typed commands: they stand in for the touches and clicks of a Unity player (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Turns each text line into one simulated input or one query, and advances the scene with
    /// Engine.Frame in fixed steps of Dt; queries and failures are written as single lines to the
    /// output rather than thrown.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// One frame is 1/60 s, so "wait 0.5" runs Math.Round(0.5 * 60) = 30 frames, and a drag (30
        /// steps plus three extra frames) lasts 33 frames.
        /// </summary>
        const float Dt = 1f / 60f;
        /// <summary>
        /// Numbers are parsed and printed with the invariant culture, so "1.5" means one and a half
        /// whatever the machine's locale.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            // The quit flag is tested before each read, so once a frame asks to quit, no further
            // line is taken from the input.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
                if (!Execute(line, output)) break;
        }

        // Runs one command line; false when the player should stop (quit or Application.Quit()).
        public static bool Execute(string line, TextWriter output)
        {
            line = line.Trim();
            // Skipped lines still return the quit state, so a quit raised during an earlier frame
            // also ends the loop at a blank or comment line.
            if (line.Length == 0 || line.StartsWith("#")) return !Engine.QuitRequested;
            int sp = line.IndexOf(' ');
            // Only the first space splits the line: "slide Menu/Volume 0.5" gives cmd "slide" and
            // rest "Menu/Volume 0.5", which each command parses for itself.
            string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                switch (cmd)
                {
                    case "quit": return false;
                    case "scene":
                        // A name unknown to Scenes and a load that fails print the same line, and
                        // no frame runs in either case.
                        if (!Scenes.Has(Unquote(rest)) || !Engine.LoadScene(Unquote(rest))) output.WriteLine("unknown scene: " + Unquote(rest));
                        else Engine.Frame(Dt);   // its first frame, as the Unity player shows it before any input
                        break;
                    case "wait":
                        if (!Nums(rest, 1, out _, out var s)) { output.WriteLine("usage: wait SECONDS"); break; }
                        // The head word is discarded, so "wait 2" runs 120 frames; a wait under
                        // half a frame, or a negative one, rounds to zero or less and runs none.
                        Frames((int)Math.Round(s[0] * 60));
                        break;
                    case "click": Click(Unquote(rest), output); break;
                    case "slide":
                        {
                            if (!Nums(rest, 1, out var p, out var v)) { output.WriteLine("usage: slide PATH VALUE"); break; }
                            var sl = Get<Slider>(p, output);
                            // The value is set with no frame run afterwards, unlike mouse, which
                            // always runs one.
                            if (sl != null) sl.value = v[0];
                            break;
                        }
                    case "down": case "up": Pointer(Unquote(rest), cmd == "down", output); break;
                    case "drag":
                        // The four numbers are world coordinates; Drag turns them into screen
                        // points through the main camera on every step.
                        if (!Nums(rest, 4, out var dp, out var d)) { output.WriteLine("usage: drag PATH X1 Y1 X2 Y2"); break; }
                        Drag(dp, new Vector2(d[0], d[1]), new Vector2(d[2], d[3]), output);
                        break;
                    case "axis":
                        if (!Nums(rest, 1, out var axis, out var a)) { output.WriteLine("usage: axis NAME VALUE"); break; }
                        Input.SetAxisRaw(axis, a[0]);
                        break;
                    case "mouse":
                        {
                            // Only down, move and up are accepted, each with X and Y in world
                            // units; move leaves button 0 as it was.
                            if (!Nums(rest, 2, out var what, out var m) || (what != "down" && what != "move" && what != "up")) { output.WriteLine("usage: mouse down|move|up X Y"); break; }
                            Input.SetMousePosition(ToScreen(new Vector3(m[0], m[1], 0)));
                            if (what != "move") Input.SetMouseButton(0, what == "down");
                            // One frame runs, so scripts that read the mouse see the new position
                            // and button within this same command.
                            Engine.Frame(Dt);
                            break;
                        }
                    case "show": Show(output); break;
                    case "tree": Tree(Unquote(rest), output); break;
                    case "where": Where(Unquote(rest), output); break;
                    default: output.WriteLine("unknown command: " + cmd); break;
                }
            }
            catch (Exception e)
            {
                // Any exception from a command, including one raised inside the frames it runs, is
                // printed as "error: Type: message", and the run carries on with the next line.
                output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
            // A quit requested by a script during an otherwise successful command still ends the
            // run here.
            return !Engine.QuitRequested;
        }

        static void Frames(int n)
        {
            // Stops early when a frame requests a quit, so the rest of a long wait is dropped.
            for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame(Dt);
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            // Quotes are removed only when a pair encloses the whole string; a single '"' (length
            // 1) and "a\"b" stay as they are.
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        // Splits "PATH n1 .. nk": the last k words are numbers, the rest (quoted or not) is the path.
        static bool Nums(string rest, int k, out string head, out float[] nums)
        {
            head = null; nums = new float[k];
            var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Fewer than k words, or any of the last k that is not a number, fails with head left
            // null.
            if (words.Length < k) return false;
            for (int i = 0; i < k; i++)
                if (!float.TryParse(words[words.Length - k + i], NumberStyles.Float, Inv, out nums[i])) return false;
            string h = rest.TrimEnd();
            // Each pass drops the text after the last space and trims, so spaces inside the path
            // survive: "\"My Slider\" 0.5" with k = 1 leaves "\"My Slider\"", which Unquote turns
            // into "My Slider". With exactly k words the head ends up as "".
            for (int i = 0; i < k; i++) { int j = h.LastIndexOf(' '); h = j < 0 ? "" : h.Substring(0, j).TrimEnd(); }
            head = Unquote(h);
            return true;
        }

        // PATH = names from a scene root joined by '/'; active objects win over inactive ones of the same name.
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            // OrderBy is stable, so roots of equal activity keep the order of Engine.Roots.
            var roots = Engine.Roots.Where(r => r != null && r.name == names[0]).OrderBy(r => r.activeSelf ? 0 : 1);
            foreach (var r in roots)
            {
                // The search backtracks: if the first root named names[0] has no matching chain
                // below it, the next root of that name is tried, so "A/B" can resolve under a
                // later, inactive "A".
                var hit = Walk(r.transform, names, 1);
                if (hit != null) return hit.gameObject;
            }
            return null;
        }

        static Transform Walk(Transform t, string[] names, int i)
        {
            // A path of one name returns the root itself; an empty segment, as in "A//B", only
            // matches a child whose name is empty.
            if (i == names.Length) return t;
            // Children are tried depth first, active ones before inactive ones, otherwise in
            // sibling order.
            var kids = Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.name == names[i]).OrderBy(c => c.gameObject.activeSelf ? 0 : 1);
            foreach (var c in kids)
            {
                var hit = Walk(c, names, i + 1);
                if (hit != null) return hit;
            }
            return null;
        }

        static GameObject Found(string path, TextWriter output)
        {
            var go = Find(path);
            // Found and Get print the reason and return null, so their callers only need a null
            // check.
            if (go == null) output.WriteLine("no object: " + path);
            return go;
        }

        static T Get<T>(string path, TextWriter output) where T : Component
        {
            var go = Found(path, output);
            if (go == null) return null;
            var c = go.GetComponent<T>();
            if (c == null) output.WriteLine("no " + typeof(T).Name + " on: " + path);
            return c;
        }

        static void Click(string path, TextWriter output)
        {
            var go = Find(path);
            if (go == null)
            {
                // An IMGUI button drawn by OnGUI (e.g. DebugModeShop's "Unlock level").
                if (!Engine.GuiLabels.Contains(path)) Engine.Frame(Dt);
                // A label not yet drawn gets one frame to appear before the second check; after
                // the GUI click one more frame runs, which an object click never does.
                if (!Engine.GuiLabels.Contains(path)) { output.WriteLine("no object or GUI button: " + path); return; }
                Engine.ClickGui(path);
                Engine.Frame(Dt);
                return;
            }
            // Object clicks check activity in the hierarchy first, then the interactable flag of
            // any Selectable, so a disabled Button or Toggle reports instead of firing.
            if (!go.activeInHierarchy) { output.WriteLine("not active: " + path); return; }
            var sel = go.GetComponent<Selectable>();
            if (sel != null && !sel.interactable) { output.WriteLine("not interactable: " + path); return; }
            // IAP button comes first, then Toggle, then Button: an object with several of these
            // runs only the first one found.
            var iap = go.GetComponent<IAPButton>();
            if (iap != null) { iap.PurchaseProduct(); return; }
            var tg = go.GetComponent<Toggle>();
            // Each click sets the opposite value through isOn, so it flips the toggle exactly
            // once.
            if (tg != null) { tg.isOn = !tg.isOn; return; }
            var b = go.GetComponent<Button>();
            if (b != null) { b.onClick.Invoke(); return; }
            output.WriteLine("nothing to click on: " + path);
        }

        /// <summary>
        /// For an object with a RectTransform, the transform position is used directly as a screen
        /// point; any other object is projected through the main camera.
        /// </summary>
        static Vector3 ScreenPoint(GameObject go) =>
            go.GetComponent<RectTransform>() != null ? go.transform.position : ToScreen(go.transform.position);

        /// <summary>
        /// Without a main camera, the world point is passed through unchanged.
        /// </summary>
        static Vector3 ToScreen(Vector3 world) => Camera.main != null ? Camera.main.WorldToScreenPoint(world) : world;

        /// <summary>
        /// Every MonoBehaviour implementing T is returned in component order, so an EventTrigger on
        /// the object receives the pointer calls just as a script would.
        /// </summary>
        static List<T> Handlers<T>(GameObject go) where T : class => go.GetComponents<MonoBehaviour>().OfType<T>().ToList();

        /// <summary>
        /// EventSystem.current is the EventSystem the scene created.
        /// </summary>
        static PointerEventData Event(Vector2 screen) => new PointerEventData(EventSystem.current) { position = screen };

        // Pointer input reaches only an active object, as a touch does.
        static GameObject Active(string path, TextWriter output)
        {
            var go = Found(path, output);
            if (go != null && !go.activeInHierarchy) { output.WriteLine("not active: " + path); go = null; }
            return go;
        }

        static void Pointer(string path, bool down, TextWriter output)
        {
            // Each of down and up sends one event at the object's screen point and runs no frame;
            // it reports when the object has no handler of that kind.
            var go = Active(path, output);
            if (go == null) return;
            var ev = Event(ScreenPoint(go));
            int n = 0;
            if (down) foreach (var h in Handlers<IPointerDownHandler>(go)) { h.OnPointerDown(ev); n++; }
            else foreach (var h in Handlers<IPointerUpHandler>(go)) { h.OnPointerUp(ev); n++; }
            if (n == 0) output.WriteLine("no pointer " + (down ? "down" : "up") + " handler on: " + path);
        }

        static void Drag(string path, Vector2 from, Vector2 to, TextWriter output)
        {
            var go = Active(path, output);
            if (go == null) return;
            // Each step's world point becomes a screen point in that frame, so the pointer ends on (X2, Y2)
            // even when the camera follows or zooms during the drag.
            var ev = Event(ToScreen(from));
            // The order is pointer down, a frame, begin drag, a frame, 30 drag steps with a frame
            // each, end drag, a frame; the same event object is reused, so handlers see its
            // position move.
            foreach (var h in Handlers<IPointerDownHandler>(go)) h.OnPointerDown(ev);
            Engine.Frame(Dt);
            foreach (var h in Handlers<IBeginDragHandler>(go)) h.OnBeginDrag(ev);
            Engine.Frame(Dt);
            const int steps = 30;
            for (int i = 1; i <= steps; i++)
            {
                // Step i lies i/30 of the way along: from (0, 0) to (3, 0), step 1 is at (0.1, 0)
                // and step 30 exactly at (3, 0).
                ev.position = ToScreen(Vector2.Lerp(from, to, i / (float)steps));
                foreach (var h in Handlers<IDragHandler>(go)) h.OnDrag(ev);
                Engine.Frame(Dt);
            }
            foreach (var h in Handlers<IEndDragHandler>(go)) h.OnEndDrag(ev);
            Engine.Frame(Dt);
        }

        static string TextOf(GameObject go)
        {
            // Text wins over TMP_Text, which wins over TextMesh; disabled Text and TMP_Text are
            // skipped, but TextMesh is read whether enabled or not. Null means none of the three
            // exists.
            var t = go.GetComponent<Text>();
            if (t != null && t.enabled) return t.text;
            var tmp = go.GetComponent<TMP_Text>();
            if (tmp != null && tmp.enabled) return tmp.text;
            var tm = go.GetComponent<TextMesh>();
            return tm?.text;
        }

        /// <summary>
        /// Null becomes empty, and "A\r\nB" becomes "A | B", so every text fits on one output line.
        /// </summary>
        static string Flat(string s) => (s ?? "").Replace("\r", "").Replace("\n", " | ");

        static void Show(TextWriter output)
        {
            void Visit(Transform t, string path)
            {
                // An object that is inactive in itself hides its whole subtree; each printed path
                // joins names from the root with '/', the form Find accepts.
                if (!t.gameObject.activeSelf) return;
                var s = TextOf(t.gameObject);
                if (s != null) output.WriteLine(path + ": " + Flat(s));
                for (int i = 0; i < t.childCount; i++) Visit(t.GetChild(i), path + "/" + t.GetChild(i).name);
            }
            foreach (var r in Engine.Roots.ToList()) if (r != null) Visit(r.transform, r.name);
        }

        static void Tree(string path, TextWriter output)
        {
            // An empty path lists every root; otherwise only the one found object is listed,
            // inactive or not, with all its children.
            var tops = path.Length == 0 ? Engine.Roots.Where(r => r != null).ToList() : new List<GameObject> { Find(path) };
            if (tops[0] == null) { output.WriteLine("no object: " + path); return; }
            void Visit(GameObject go, int depth)
            {
                // Each level indents by two more spaces and carries the object's Marks.
                output.WriteLine(new string(' ', depth * 2) + go.name + Marks(go));
                for (int i = 0; i < go.transform.childCount; i++) Visit(go.transform.GetChild(i).gameObject, depth + 1);
            }
            foreach (var t in tops) Visit(t, 0);
        }

        /// <summary>
        /// At most two decimals, and none for whole numbers: 3 prints "3", 1.256 prints "1.26".
        /// </summary>
        static string F(float v) => v.ToString("0.##", Inv);

        static void Where(string path, TextWriter output)
        {
            var go = Found(path, output);
            // Prints world x and y only; z is left out.
            if (go != null) output.WriteLine(path + ": " + F(go.transform.position.x) + " " + F(go.transform.position.y));
        }

        // Short notes on what an object is: inactive/disabled, widget state, image and text.
        static string Marks(GameObject go)
        {
            var m = new List<string>();
            if (!go.activeSelf) m.Add("(inactive)");
            var sel = go.GetComponent<Selectable>();
            if (sel != null && !sel.interactable) m.Add("(disabled)");
            var iap = go.GetComponent<IAPButton>();
            var tg = go.GetComponent<Toggle>();
            var sl = go.GetComponent<Slider>();
            // Only one widget mark is given, by the precedence IAP, Toggle, Slider, Button; a
            // Slider at 0.5 shows "[Slider 0.5]".
            if (iap != null) m.Add("[IAP " + iap.productId + "]");
            else if (tg != null) m.Add(tg.isOn ? "[Toggle on]" : "[Toggle off]");
            else if (sl != null) m.Add("[Slider " + F(sl.value) + "]");
            else if (go.GetComponent<Button>() != null) m.Add("[Button]");
            var img = go.GetComponent<Image>();
            if (img != null)
            {
                var sp = img.overrideSprite;
                if (sp != null) m.Add("img=" + sp.name);
                // Fill appears only below 1, and tint only when red, green or blue differs from 1;
                // alpha is never shown.
                if (img.fillAmount < 1) m.Add("fill=" + F(img.fillAmount));
                var c = img.color;
                if (c.r != 1 || c.g != 1 || c.b != 1) m.Add("tint=" + F(c.r) + "," + F(c.g) + "," + F(c.b));
            }
            var s = TextOf(go);
            if (s != null) m.Add("\"" + Flat(s) + "\"");
            // Marks follow one leading space, e.g. " (inactive) [Button] \"Play\"", or the result
            // is empty.
            return m.Count == 0 ? "" : " " + string.Join(" ", m);
        }
    }
}
