// Stand-in for Unity's prefab serialization: Instantiate's deep copy, and prefab descriptions
// (JSON, Assets/Resources/<path>.prefab beside the game) loaded by Resources.Load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Prefab
    {
        /// <summary>While true, new GameObjects are templates: not in the scene, no lifecycle.</summary>
        [ThreadStatic] internal static bool Building;
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();
        static readonly object Skip = new object();

        internal static void MakeLive(GameObject go)
        {
            SetLive(go);
            if (go.transform.parent == null) GameObject.roots.Add(go);
            Lifecycle.Refresh(go);
        }

        static void SetLive(GameObject go)
        {
            go.live = true;
            foreach (Transform c in go.transform.children) SetLive(c.gameObject);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            // Only a GameObject or a Component can be copied, and any other object fails this
            // cast, while Unity's Instantiate copies any UnityEngine.Object, such as a
            // ScriptableObject.
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasBuilding = Building;
            Building = true;
            GameObject copy;
            try
            {
                copy = CopyTree(src, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                }
            }
            finally
            {
                Building = wasBuilding;
            }
            copy.name = src.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent);
            else if (!Building) MakeLive(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name);
            if (!src.activeSelf) dst.SetActive(false);
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.components.Skip(1))
            {
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.gameObject = dst;
                dst.components.Add(d);
                map[c] = d;
            }
            foreach (Transform child in src.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(dst.transform);
            }
            return dst;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v = Convert(f.GetValue(src), map);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object Convert(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            Type type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) result.SetValue(Convert(array.GetValue(i), map), i);
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) result.Add(Convert(item, map));
                return result;
            }
            if (type.IsSerializable)
            {
                object result = Activator.CreateInstance(type, true);
                CopyFields(value, result, map);
                return result;
            }
            return Skip;
        }

        // ---- Resources.Load ----

        internal static GameObject Load(string path)
        {
            path = path.Replace('\\', '/');
            if (loaded.TryGetValue(path, out GameObject cached)) return cached;
            string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path + ".prefab");
            if (!File.Exists(file)) return null;
            bool wasBuilding = Building;
            Building = true;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    List<(GameObject, JsonElement)> nodes = new List<(GameObject, JsonElement)>();
                    GameObject root = Build(doc.RootElement, null, nodes);
                    foreach ((GameObject go, JsonElement desc) in nodes) ApplyFields(go, desc, root);
                    BindAll(root);
                    foreach ((GameObject go, JsonElement desc) in nodes) WireClick(go, desc);
                    loaded[path] = root;
                    return root;
                }
            }
            finally
            {
                Building = wasBuilding;
            }
        }

        static GameObject Build(JsonElement desc, Transform parent, List<(GameObject, JsonElement)> nodes)
        {
            GameObject go = new GameObject(desc.GetProperty("name").GetString());
            if (parent != null) go.transform.SetParent(parent);
            nodes.Add((go, desc));
            if (desc.TryGetProperty("active", out JsonElement active) && !active.GetBoolean()) go.SetActive(false);
            if (desc.TryGetProperty("components", out JsonElement comps))
            {
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type t = FindType(c.GetString()) ?? throw new InvalidOperationException("no component type " + c.GetString());
                    // A component type listed twice on one node gives a single component, while a
                    // Unity prefab can hold several components of the same type.
                    if (go.GetComponent(t) == null) go.AddComponent(t);
                }
            }
            if (desc.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement c in children.EnumerateArray()) Build(c, go.transform, nodes);
            }
            return go;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) return types[name] = t;
            }
            return null;
        }

        /// <summary>Fields a description sets to null on purpose: binding leaves them null.</summary>
        static readonly HashSet<(Component, FieldInfo)> keptNull = new HashSet<(Component, FieldInfo)>();

        /// <summary>"fields": values for the fields or properties of the node's components;
        /// for an object reference, a path from the prefab root (a sprite or texture: its name).</summary>
        static void ApplyFields(GameObject go, JsonElement desc, GameObject root)
        {
            if (!desc.TryGetProperty("fields", out JsonElement fields)) return;
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                bool set = false;
                foreach (Component c in go.components)
                {
                    FieldInfo f = c.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    PropertyInfo prop = f == null ? c.GetType().GetProperty(p.Name) : null;
                    Type type = f?.FieldType ?? prop?.PropertyType;
                    if (type == null || (prop != null && !prop.CanWrite)) continue;
                    object value = p.Value.ValueKind == JsonValueKind.Null ? null : FromJson(p.Value, type, root);
                    // A field the description sets to null is remembered, so BindAll below does
                    // not fill it in by name.
                    if (value == null && f != null) keptNull.Add((c, f));
                    if (f != null) f.SetValue(c, value);
                    else prop.SetValue(c, value);
                    set = true;
                    break;
                }
                if (!set) throw new InvalidOperationException(go.name + " has no field " + p.Name);
            }
        }

        static object FromJson(JsonElement v, Type type, GameObject root)
        {
            if (type == typeof(Sprite)) return new Sprite(v.GetString());
            if (type == typeof(Texture)) return new Texture(v.GetString());
            if (type == typeof(GameObject)) return v.GetString() == "" ? root : root.transform.Find(v.GetString()).gameObject;
            if (typeof(Component).IsAssignableFrom(type))
            {
                Transform t = v.GetString() == "" ? root.transform : root.transform.Find(v.GetString());
                return t.GetComponent(type) ?? t.gameObject.AddComponent(type);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = v.EnumerateArray().Select(e => FromJson(e, item, root)).ToList();
                return ToCollection(type, item, items);
            }
            if (type.IsEnum) return Enum.ToObject(type, v.GetInt32());
            return JsonSerializer.Deserialize(v.GetRawText(), type, new JsonSerializerOptions { IncludeFields = true });
        }

        static object ToCollection(Type type, Type item, List<object> items)
        {
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(item, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            IList list = (IList)Activator.CreateInstance(type);
            foreach (object o in items) list.Add(o);
            return list;
        }

        /// <summary>Binds each script's unset object fields to the descendants named like them,
        /// creating a blank child (placeholder art) where the description has none.</summary>
        static void BindAll(GameObject root)
        {
            Queue<Component> work = new Queue<Component>();
            Action<GameObject> enqueue = null;
            enqueue = go =>
            {
                foreach (Component c in go.components) work.Enqueue(c);
                foreach (Transform t in go.transform.children) enqueue(t.gameObject);
            };
            enqueue(root);
            while (work.Count > 0)
            {
                Component c = work.Dequeue();
                if (c.GetType().Assembly == typeof(Object).Assembly) continue;
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    Type type = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(type))
                    {
                        // Unity leaves an unassigned reference null, while here a descendant of
                        // that name fills it, or a new blank child is made, unless the description
                        // set the field to null.
                        if ((Object)f.GetValue(c) == null && !keptNull.Contains((c, f))) f.SetValue(c, Bind(c.gameObject, f.Name, type, work, true));
                        continue;
                    }
                    Type item = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                    if (item == null || !typeof(Object).IsAssignableFrom(item)) continue;
                    IList current = (IList)f.GetValue(c);
                    if (current != null && current.Count > 0) continue;
                    List<object> items = new List<object>();
                    for (int i = 0; ; i++)
                    {
                        // A list or array field is filled from descendants named after the field
                        // with _0, _1 and so on, stopping at the first number with no match, and
                        // here no blank child is made for a missing one.
                        object o = Bind(c.gameObject, f.Name + "_" + i, item, work, false);
                        if (o == null) break;
                        items.Add(o);
                    }
                    f.SetValue(c, ToCollection(type, item, items));
                }
            }
        }

        static object Bind(GameObject owner, string name, Type type, Queue<Component> work, bool create)
        {
            Transform found = FindDescendant(owner.transform, name);
            if (type == typeof(Sprite)) return found != null || create ? new Sprite(name) : null;
            if (type == typeof(Texture)) return found != null || create ? new Texture(name) : null;
            if (found == null)
            {
                if (!create || type.IsAbstract || type.IsInterface || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) return null;
                found = new GameObject(name).transform;
                found.SetParent(owner.transform);
            }
            if (type == typeof(GameObject)) return found.gameObject;
            Component comp = found.GetComponent(type);
            if (comp == null && !type.IsAbstract)
            {
                comp = found.gameObject.AddComponent(type);
                work.Enqueue(comp);
            }
            return comp;
        }

        static Transform FindDescendant(Transform t, string name)
        {
            Queue<Transform> queue = new Queue<Transform>(t.children);
            while (queue.Count > 0)
            {
                Transform c = queue.Dequeue();
                if (c.name == name) return c;
                foreach (Transform cc in c.children) queue.Enqueue(cc);
            }
            return null;
        }

        /// <summary>"onClick": "Type.Method" wires the button to that method of the nearest ancestor that has it.</summary>
        static void WireClick(GameObject go, JsonElement desc)
        {
            if (!desc.TryGetProperty("onClick", out JsonElement click)) return;
            string[] parts = click.GetString().Split('.');
            Type type = FindType(parts[0]);
            Component target = null;
            for (Transform t = go.transform; t != null && target == null; t = t.parent) target = t.GetComponent(type);
            Button button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
            // The listener's target is the nearest ancestor with that component type, while a
            // Unity button's saved call names its target object directly.
            button.onClick.AddPersistentListener(target, parts[1]);
        }
    }
}
