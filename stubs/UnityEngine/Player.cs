// Stand-in for the Unity player, the screen and the touch input: runs frames on one thread and,
// between frames, carries out text commands (show, click, type, toggle, key, drag, wait, quit).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        const int FrameMillis = 16;

        /// <summary>Runs one frame: Start and Update of the live behaviours, then the destroys asked for.</summary>
        public static void Frame()
        {
            Lifecycle.Frame();
            Input.held.Clear();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Runs frames about 60 times a second, carrying out one command read from input
        /// between two frames, until "quit" or the end of input.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            int waiting = 0;
            while (true)
            {
                Frame();
                Thread.Sleep(FrameMillis);
                if (waiting > 0)
                {
                    waiting--;
                    continue;
                }
                if (lines.TryTake(out string line))
                {
                    if (line.Trim() == "quit") return;
                    waiting = Execute(line, output);
                }
                else if (lines.IsCompleted) return;
            }
        }

        /// <summary>Carries out one command; returns the frames to wait before the next.</summary>
        public static int Execute(string line, TextWriter output)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return 0;
            Lifecycle.StartPending();
            try
            {
                switch (parts[0])
                {
                    case "show":
                        output.Write(Show());
                        return 0;
                    case "wait":
                        return int.Parse(parts[1]);
                    case "key":
                        foreach (string k in parts[1].Split('+')) Input.held.Add((KeyCode)Enum.Parse(typeof(KeyCode), k));
                        return 0;
                    case "click":
                        Click(Find(parts[1]));
                        return 0;
                    case "type":
                        Type(Find(parts[1]), parts.Length > 2 ? parts[2] : "");
                        return 0;
                    case "toggle":
                        GameObject go = Find(parts[1]);
                        if (go.GetComponent<Toggle>() == null) throw new InvalidOperationException("not a toggle: " + parts[1]);
                        Click(go);
                        return 0;
                    case "drag":
                        HedgehogTeam.EasyTouch.EasyTouch.Drag(new Vector2(float.Parse(parts[1]), float.Parse(parts[2])));
                        return 0;
                    default:
                        output.WriteLine("unknown command: " + parts[0]);
                        return 0;
                }
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                output.WriteLine(e.Message);
                return 0;
            }
        }

        /// <summary>Clicks an active object: its Button, or whatever handles pointer clicks on it.</summary>
        public static void Click(GameObject go)
        {
            if (!go.activeInHierarchy) throw new InvalidOperationException("not active: " + go.name);
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                GraphicRaycaster raycaster = t.GetComponent<GraphicRaycaster>();
                if (raycaster != null && !raycaster.enabled) throw new InvalidOperationException("does not take clicks now: " + go.name);
            }
            Vector3 p = go.transform.position;
            PointerEventData data = new PointerEventData { position = new Vector2(p.x + Screen.width / 2f, p.y + Screen.height / 2f), pointerEnter = go };
            // Only handlers on the named object itself get the click, and no raycast picks it,
            // while Unity's event system hits the topmost graphic under the pointer and passes the
            // click up to the nearest ancestor that handles it.
            IPointerClickHandler[] handlers = go.GetComponents<IPointerClickHandler>();
            if (handlers.Length == 0) throw new InvalidOperationException("nothing to click on " + go.name);
            foreach (IPointerClickHandler h in handlers)
            {
                // Disabled behaviours are passed over, as Unity's ExecuteEvents also does, and a
                // handler that is not a Behaviour is called in any case.
                if (!(h is Behaviour b) || b.enabled) h.OnPointerClick(data);
            }
        }

        public static void Type(GameObject go, string text)
        {
            InputField field = go.GetComponent<InputField>() ?? throw new InvalidOperationException("not an input field: " + go.name);
            if (!go.activeInHierarchy || !field.enabled || !field.interactable) throw new InvalidOperationException("cannot type in " + go.name);
            field.text = text;
        }

        /// <summary>The active object at a path from a scene root; a name may hold '/', and
        /// "name#n" picks the n-th active sibling of that name.</summary>
        public static GameObject Find(string path)
        {
            GameObject found = Resolve(GameObject.roots.Where(r => r.activeSelf).Select(r => r.transform).ToList(), path);
            return found ?? throw new InvalidOperationException("no active object " + path);
        }

        static GameObject Resolve(List<Transform> candidates, string path)
        {
            foreach (IGrouping<string, Transform> group in candidates.Where(c => c.gameObject.activeSelf).GroupBy(c => c.name))
            {
                List<Transform> same = group.ToList();
                for (int i = 0; i < same.Count; i++)
                {
                    string name = same.Count > 1 ? group.Key + "#" + i : group.Key;
                    if (path == name || (i == 0 && path == group.Key)) return same[i].gameObject;
                    string prefix = path.StartsWith(name + "/") ? name : i == 0 && path.StartsWith(group.Key + "/") ? group.Key : null;
                    if (prefix == null) continue;
                    GameObject inner = Resolve(same[i].children, path.Substring(prefix.Length + 1));
                    if (inner != null) return inner;
                }
            }
            return null;
        }

        /// <summary>Every active object under the scene roots, indented, with its state.</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            ShowLevel(GameObject.roots.Select(r => r.transform).ToList(), 0, sb);
            return sb.ToString();
        }

        static void ShowLevel(List<Transform> level, int depth, StringBuilder sb)
        {
            foreach (IGrouping<string, Transform> group in level.Where(t => t.gameObject.activeSelf && !t.gameObject.destroyQueued).GroupBy(t => t.name))
            {
                List<Transform> same = group.ToList();
                for (int i = 0; i < same.Count; i++)
                {
                    GameObject go = same[i].gameObject;
                    sb.Append(' ', depth * 2).Append(same.Count > 1 ? go.name + "#" + i : go.name);
                    foreach (Component c in go.components) sb.Append(State(c));
                    sb.Append('\n');
                    ShowLevel(go.transform.children, depth + 1, sb);
                }
            }
        }

        static string State(Component c)
        {
            switch (c)
            {
                case Text t: return " Text \"" + t.text.Replace("\n", "\\n") + "\"";
                case InputField f: return " InputField \"" + f.text + "\"" + (f.enabled && f.interactable ? "" : " (locked)");
                case Toggle t: return " Toggle " + (t.isOn ? "on" : "off");
                case Button b: return " Button" + (b.enabled && b.interactable ? "" : " (disabled)");
                case Image i: return i.sprite == null ? "" : " Image \"" + i.sprite.name + "\"";
                default: return "";
            }
        }
    }
}
