// Stand-in for the engine's Resources and prefabs. The engine builds a prefab from its asset file;
// here a prefab is built from the view data that ships with the game (Resources/Views.json beside
// the program): for each prefab name, the components on its root, which prefab each prefab-typed
// field holds, which children start inactive, and which handler each button or input calls. Every
// other widget-typed field (UILabel, UIButton, Transform, GameObject, a panel's component, ...) gets
// a child object of its own, built the same way (a panel's child by the view that "views" names for
// the field, with that view's components first, or else by the view named after its component type,
// if there is one, with that view's components), unless the root holds a component of that type,
// which the field then points at (unless the view wires or moves the field's child); a button that no field holds gets a child named after it, calling
// the root's component that has the handler; an array field gets the number of children that
// "counts" gives it, a list field the number that "lists" gives it; "refs" points a field (a widget's
// own too, such as an input's label) at the object at that path from the prefab's root; "values" sets a
// plain field (a number, a text) as the prefab saved it; "parents" moves a child under another's; "group" is
// the toggle group of the root's UIToggle. A field marked NonSerialized is left alone, as the
// engine leaves it. A text file there (.txt, .json) loads as a TextAsset, an image (.png, a placeholder) as a texture. Missing art stays blank.
// Not the engine's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        sealed class View
        {
            public List<string> components = new List<string>();
            public Dictionary<string, string> prefabs = new Dictionary<string, string>();
            public List<string> inactive = new List<string>();
            public Dictionary<string, string> clicks = new Dictionary<string, string>();
            public Dictionary<string, string> changes = new Dictionary<string, string>();
            public Dictionary<string, string> parents = new Dictionary<string, string>();
            public Dictionary<string, int> counts = new Dictionary<string, int>();
            public int group;
            public Dictionary<string, int> lists = new Dictionary<string, int>();
            public Dictionary<string, string> views = new Dictionary<string, string>();
            public Dictionary<string, string> refs = new Dictionary<string, string>();
            public Dictionary<string, object> values = new Dictionary<string, object>();
        }

        static Dictionary<string, View> views;
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();
        static readonly List<(MonoBehaviour comp, FieldInfo field, string path)> pendingRefs = new List<(MonoBehaviour, FieldInfo, string)>();

        /// <summary>The view data file; by default Resources/Views.json beside the program.</summary>
        public static string ViewsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources", "Views.json");

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object Load(string path)
        {
            if (views == null) views = JsonConvert.DeserializeObject<Dictionary<string, View>>(File.ReadAllText(ViewsPath));
            var name = Path.GetFileName(path);
            if (loaded.TryGetValue(name, out var prefab)) return prefab;
            if (!views.TryGetValue(name, out var view)) return LoadText(path) ?? LoadImage(name);
            prefab = GameObject.CreateAsset(name);
            loaded[name] = prefab;
            foreach (var typeName in view.components) prefab.AddComponent(FindType(typeName));
            int firstRef = pendingRefs.Count;
            Fill(prefab, view, 0);
            foreach (var (comp, f, refPath) in pendingRefs.Skip(firstRef))
            {
                var target = prefab.transform.Find(refPath);
                f.SetValue(comp, f.FieldType == typeof(GameObject) ? target.gameObject : f.FieldType == typeof(Transform) ? target : (object)target.GetComponent(f.FieldType));
            }
            pendingRefs.RemoveRange(firstRef, pendingRefs.Count - firstRef);
            return prefab;
        }

        /// <summary>A text file beside the view data (path.txt or path.json) as a TextAsset; null when there is none.</summary>
        static Object LoadText(string path)
        {
            var file = new[] { ".txt", ".json" }.Select(e => Path.Combine(Path.GetDirectoryName(ViewsPath), path + e)).FirstOrDefault(File.Exists);
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }

        /// <summary>A placeholder image beside the view data (name.png) as a texture; null when there is none.</summary>
        static Texture2D LoadImage(string name)
        {
            var file = Path.Combine(Path.GetDirectoryName(ViewsPath), name + ".png");
            if (!File.Exists(file)) return null;
            var texture = new Texture2D(0, 0);
            texture.LoadImage(File.ReadAllBytes(file));
            return texture;
        }

        static void Fill(GameObject go, View view, int depth)
        {
            foreach (var comp in go.GetComponents<MonoBehaviour>())
            {
                for (var type = comp.GetType(); type != null && type != typeof(Object); type = type.BaseType)
                {
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // A stand-in widget's own fields are left alone but for a ref, such as an input's label.
                        if (type.Assembly == typeof(Resources).Assembly && !(view != null && view.refs.ContainsKey(f.Name))) continue;
                        if (view != null && view.values.TryGetValue(f.Name, out var fieldValue))
                        {
                            f.SetValue(comp, Convert.ChangeType(fieldValue, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                            continue;
                        }
                        // A list the prefab fills replaces the one the field starts with, as the engine's does.
                        if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || (f.GetValue(comp) != null && !(view != null && view.lists.ContainsKey(f.Name)))) continue;
                        if (view != null && view.prefabs.TryGetValue(f.Name, out var prefabName))
                        {
                            var prefab = (GameObject)Load(prefabName);
                            f.SetValue(comp, f.FieldType == typeof(GameObject) ? prefab : (object)prefab.GetComponent(f.FieldType));
                            continue;
                        }
                        if (view != null && view.refs.TryGetValue(f.Name, out var refPath))
                        {
                            pendingRefs.Add((comp, f, refPath));
                            continue;
                        }
                        if (view != null && view.lists.TryGetValue(f.Name, out var listCount))
                        {
                            var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                            for (int i = 0; i < listCount; i++)
                            {
                                var item = (Component)Child(go, f.Name + i, f.FieldType.GetGenericArguments()[0], view, depth);
                                list.Add(item);
                                if (view.clicks.TryGetValue(f.Name + i, out var itemClick)) Wire(item.gameObject, comp, itemClick);
                            }
                            f.SetValue(comp, list);
                            continue;
                        }
                        if (f.FieldType.IsArray && view != null && view.counts.TryGetValue(f.Name, out var count))
                        {
                            var items = Array.CreateInstance(f.FieldType.GetElementType(), count);
                            views.TryGetValue(f.FieldType.GetElementType().Name, out var itemView);
                            for (int i = 0; i < count; i++)
                            {
                                var item = new GameObject(f.Name + i);
                                item.transform.SetParent(go.transform, false);
                                items.SetValue(item.AddComponent(f.FieldType.GetElementType()), i);
                                Fill(item, itemView, depth + 1);
                            }
                            f.SetValue(comp, items);
                            continue;
                        }
                        if (depth > 3 || !(f.FieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract))) continue;
                        if (f.FieldType != typeof(Transform) && typeof(Component).IsAssignableFrom(f.FieldType) && go.GetComponent(f.FieldType) != null
                            && !(view != null && (view.clicks.ContainsKey(f.Name) || view.parents.ContainsKey(f.Name))))
                        {
                            f.SetValue(comp, go.GetComponent(f.FieldType));
                            continue;
                        }
                        var value = Child(go, f.Name, f.FieldType, view, depth);
                        f.SetValue(comp, value);
                        var child = value is Component c ? c.gameObject : (GameObject)value;
                        if (view != null && view.clicks.TryGetValue(f.Name, out var click)) Wire(child, comp, click);
                        if (view != null && view.changes.TryGetValue(f.Name, out var change) && value is UIInput input) { input.changeTarget = comp; input.changeMethod = change; }
                    }
                }
            }
            if (view == null) return;
            foreach (var click in view.clicks.Where(c => c.Key == "" || go.transform.Find(c.Key) == null))
            {
                // "" is the root; a button that no field holds, such as an exit button, gets a child of its own.
                var button = click.Key == "" ? go : new GameObject(click.Key);
                if (button != go) button.transform.SetParent(go.transform, false);
                var components = go.GetComponents<MonoBehaviour>();
                Wire(button, components.LastOrDefault(m => m.GetType().GetMethod(click.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) ?? components.Last(), click.Value);
            }
            if (view.group != 0) go.GetComponent<UIToggle>().group = view.group;
            foreach (var move in view.parents) go.transform.Find(move.Key).SetParent(go.transform.Find(move.Value), false);
        }

        /// <summary>A child object for a field of that type, built by its view.</summary>
        static object Child(GameObject go, string name, Type fieldType, View view, int depth)
        {
            var child = new GameObject(name);
            child.transform.SetParent(go.transform, false);
            if (view != null && view.inactive.Contains(name)) child.SetActive(false);
            View childView = null;
            if (view != null && view.views.TryGetValue(name, out var viewName))
            {
                childView = views[viewName];
                foreach (var type in childView.components) child.AddComponent(FindType(type));
            }
            object value = fieldType == typeof(GameObject) ? child : fieldType == typeof(Transform) ? child.transform : (object)(child.GetComponent(fieldType) ?? child.AddComponent(fieldType));
            if (childView == null && value is MonoBehaviour && views.TryGetValue(fieldType.Name, out childView))
                foreach (var typeName in childView.components)
                    if (child.GetComponent(FindType(typeName)) == null) child.AddComponent(FindType(typeName));
            Fill(child, childView, depth + 1);
            return value;
        }

        static void Wire(GameObject clickable, MonoBehaviour target, string method)
        {
            var button = clickable.GetComponent<UIButton>() ?? clickable.AddComponent<UIButton>();
            var toggle = clickable.GetComponent<UIToggle>();
            if (toggle != null) { toggle.clickTarget = target; toggle.clickMethod = method; }
            else { button.clickTarget = target; button.clickMethod = method; }
        }

        static Type FindType(string name)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null) throw new ArgumentException("No component type named " + name);
            return type;
        }
    }
}
