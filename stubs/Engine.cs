// Stand-in for the Unity engine's core: objects, components and their life cycle, coroutines,
// the transform hierarchy, Instantiate, scenes, time, input, screen, PlayerPrefs, Resources,
// and the Host class through which the start (example/) and the tests play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Unlike Unity, whose ToString adds the type in brackets after the name, this gives the
        /// bare name.
        /// </summary>
        public override string ToString() => name;

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null, null, true);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, null, null, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, position, rotation, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, position, rotation, true);

        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy && !g.IsPrefab).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        [SerializeField] private bool m_IsActive = true;
        public int layer;
        internal bool keep, prefab;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        internal bool IsPrefab => transform.root.gameObject.prefab;
        public bool activeSelf => m_IsActive;
        public bool activeInHierarchy => m_IsActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_IsActive == value) return;
            bool was = activeInHierarchy;
            m_IsActive = value;
            if (was != activeInHierarchy) Engine.Propagate(this, !was);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            // The name is copied once here, so renaming the GameObject later leaves its components
            // with the old name; after Instantiate, for example, they lack "(Clone)". In Unity a
            // component's name always reads its GameObject's.
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (activeInHierarchy && !Engine.deferAwake && !IsPrefab) Engine.Wake(c as MonoBehaviour);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => !(c as Object).destroyed);
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Engine.Walk(this, g => includeInactive || g.activeSelf || g == this, g => list.AddRange(g.components.OfType<T>()));
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// Unlike Unity, which by default logs an error when no component has the method, this
        /// skips such components silently, and it finds only parameterless methods.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToList()) Engine.Call(mb, methodName);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        // As in Unity, a destroyed component's transform can't be read.
        public Transform transform => destroyed ? throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed") : gameObject.transform;
        internal virtual void EngineUpdate(float deltaTime) { }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                    Engine.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this, frame = Engine.frame };
            // Unlike Unity, which logs an error and starts nothing on an inactive object, this
            // quietly returns a Coroutine already marked done.
            if (!gameObject.activeInHierarchy) { c.done = true; return c; }
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines.Where(c => c.routine == routine)) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done, endOfFrame;
        internal int frame;
        internal double resumeAt;
        internal Coroutine waitFor;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class Transform : Component
    {
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        private Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 position
        {
            // There is no scale: world position and rotation combine only the parents' rotations
            // and positions, unlike Unity's Transform.
            get => m_Parent == null ? m_LocalPosition : m_Parent.rotation * m_LocalPosition + m_Parent.position;
            set => m_LocalPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;
        public Transform root => m_Parent == null ? this : m_Parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            m_Parent?.children.Remove(this);
            m_Parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (was != gameObject.activeInHierarchy && !gameObject.IsPrefab) Engine.Propagate(gameObject, !was);
        }
        public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
    }

    public enum KeyCode { None, Escape, LeftArrow, RightArrow, DownArrow, C }

    public static class Time
    {
        public static float time => (float)Engine.time;
        /// <summary>
        /// Each Step advances a fixed 1/60 s, and Application.targetFrameRate has no effect, where
        /// Unity measures real frame time.
        /// </summary>
        public static float deltaTime => Engine.DeltaTime;
    }

    public static class Input
    {
        internal static bool pressed, wasPressed, nextPressed;
        internal static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        internal static Vector3 pointer;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Vector3 mousePosition => pointer;
        /// <summary>
        /// Only button 0 is modelled, driven by the single pointer Host sets; any other button
        /// always reads false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed && !wasPressed;
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && !pressed && wasPressed;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// The size stays fixed at 1080 by 1920 unless Host.Reset passes others, rather than
        /// reflecting a real display.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public enum SystemLanguage { English, Russian, Portuguese, Chinese, ChineseSimplified, ChineseTraditional, French, Unknown }

    public static class Application
    {
        public static bool isEditor => false;
        public static int targetFrameRate;
        public static string persistentDataPath { get; internal set; } = "data";
        public static SystemLanguage systemLanguage
        {
            // Read from the LANG environment variable rather than the device. An unset variable,
            // or any language other than the four listed prefixes, gives English, where Unity
            // reports the actual language or Unknown.
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                if (lang.StartsWith("ru")) return SystemLanguage.Russian;
                if (lang.StartsWith("pt")) return SystemLanguage.Portuguese;
                if (lang.StartsWith("zh")) return SystemLanguage.Chinese;
                if (lang.StartsWith("fr")) return SystemLanguage.French;
                return SystemLanguage.English;
            }
        }
        /// <summary>
        /// This only prints: no browser opens.
        /// </summary>
        public static void OpenURL(string url) => Host.Print("open url: " + url);
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Reports the memory the .NET runtime says is available to it, in MiB, not the device's
        /// RAM as Unity does.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public static class QualitySettings
    {
        /// <summary>
        /// This only prints the level; no setting changes.
        /// </summary>
        public static void SetQualityLevel(int index) => Host.Print("quality: " + index);
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Print("log: " + message);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != File)
                {
                    loadedFrom = File;
                    values = new Dictionary<string, string>();
                    if (System.IO.File.Exists(File))
                        foreach (var line in System.IO.File.ReadAllLines(File))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return values;
            }
        }

        /// <summary>
        /// Every set rewrites the whole file, one key, tab and value per line, whereas Unity writes
        /// PlayerPrefs to disk only on PlayerPrefs.Save or on quit.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        internal static void Forget() => values = null;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Only prefabs registered through Host and files in a Resources folder beside the program
        /// load. Any such file comes back as a TextAsset holding its text, whatever its type;
        /// anything else gives null.
        /// </summary>
        public static Object Load(string path)
        {
            if (prefabs.TryGetValue(path, out var prefab)) return prefab;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = path, text = System.IO.File.ReadAllText(file) };
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    // Engine internals: object lists, life cycle calls, Instantiate's copy, destruction, the frame.
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(double at, Action action)> scheduled = new List<(double, Action)>();
        internal static bool deferAwake;
        internal static int frame;
        internal static double time;
        internal const float DeltaTime = 1f / 60f;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Call(MonoBehaviour mb, string name)
        {
            if (!methods.TryGetValue((mb.GetType(), name), out var m))
            {
                for (var t = mb.GetType(); m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(mb.GetType(), name)] = m;
            }
            if (m == null) return;
            try
            {
                var result = m.Invoke(mb, null);
                if (result is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Host.Print("error: " + ex.InnerException);
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb == null || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void Walk(GameObject g, Func<GameObject, bool> enter, Action<GameObject> visit)
        {
            if (!enter(g)) return;
            visit(g);
            foreach (var child in g.transform.children.ToList()) Walk(child.gameObject, enter, visit);
        }

        // Called when g's activeInHierarchy changed: wakes or sends OnDisable down the active tree.
        internal static void Propagate(GameObject g, bool nowActive)
        {
            if (g.IsPrefab) return;
            Walk(g, x => x == g || x.activeSelf, x =>
            {
                foreach (var mb in x.components.OfType<MonoBehaviour>().ToList())
                {
                    if (nowActive) Wake(mb);
                    else
                    {
                        if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
                        foreach (var c in coroutines.Where(c => c.owner == mb)) c.done = true;
                    }
                }
            });
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool world)
        {
            if (original is TextAsset t) return new TextAsset { name = t.name, text = t.text };
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool defer = deferAwake;
            deferAwake = true;
            var copy = CopyTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (world)
            {
                copy.transform.position = position ?? source.transform.position;
                copy.transform.rotation = rotation ?? source.transform.rotation;
            }
            deferAwake = defer;
            if (!defer && copy.activeInHierarchy && !copy.IsPrefab) Propagate(copy, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
                if (!(c is Transform) && !c.destroyed) map[c] = copy.AddComponent(c.GetType());
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Instantiate copies only public or SerializeField fields holding primitives,
                    // enums, strings, engine objects, UnityEngine structs, and arrays or Lists of
                    // these. Unlike Unity, fields of custom [Serializable] classes or structs keep
                    // whatever the new component's constructor gave them.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && (t.Namespace ?? "").StartsWith("UnityEngine"));
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(MapValue(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(MapValue(item, map));
                    return list;
                default: return value;
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            // A Transform reaches this point and destroys its whole GameObject, where Unity
            // refuses to destroy a Transform and logs an error.
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null)
            {
                obj.destroyed = true;
                return;
            }
            var all = new List<GameObject>();
            Walk(go, x => true, all.Add);
            foreach (var x in all)
                foreach (var mb in x.components.OfType<MonoBehaviour>().ToList())
                    if (mb.awoken && mb.enabled && x.activeInHierarchy) Call(mb, "OnDisable");
            foreach (var x in all)
                foreach (var mb in x.components.OfType<MonoBehaviour>().ToList())
                    if (mb.awoken) Call(mb, "OnDestroy");
            go.transform.parent?.children.Remove(go.transform);
            foreach (var x in all)
            {
                x.destroyed = true;
                foreach (var comp in x.components) comp.destroyed = true;
                objects.Remove(x);
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void Advance(Coroutine c)
        {
            if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            c.frame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception ex) { Host.Print("error: " + ex); more = false; }
            if (!more) { c.done = true; return; }
            c.waitFor = null;
            c.resumeAt = 0;
            switch (c.routine.Current)
            {
                case WaitForSeconds w: c.resumeAt = time + w.seconds - 1e-6; break;
                case WaitForEndOfFrame _: c.endOfFrame = true; break;
                case Coroutine other: c.waitFor = other; break;
                case IEnumerator nested: c.waitFor = c.owner.StartCoroutine(nested); break;
            }
        }

        internal static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.IsPrefab;
    }

    public static class Host
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static int activeScene = -1, pendingScene = -1;
        public static readonly List<string> Printed = new List<string>();
        public static bool QuitRequested;
        public static bool Echo = true;

        public static void Print(string line)
        {
            Printed.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        public static void Reset(string dataPath, int width = 1080, int height = 1920)
        {
            foreach (var g in Engine.objects)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.coroutines.Clear();
            Engine.destroyQueue.Clear();
            Engine.scheduled.Clear();
            Resources.prefabs.Clear();
            scenes.Clear();
            activeScene = pendingScene = -1;
            Engine.frame = 0;
            Engine.time = 0;
            Printed.Clear();
            QuitRequested = false;
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Forget();
            Screen.width = width;
            Screen.height = height;
            Input.pressed = Input.wasPressed = Input.nextPressed = false;
            Input.keys.Clear();
            Input.nextKeys.Clear();
            AudioListener.volume = 1f;
        }

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));
        public static void RegisterPrefab(string name, GameObject prefab) => Resources.prefabs[name] = prefab;

        public static GameObject NewPrefab(string name) => new GameObject(name) { prefab = true };

        public static void LoadFirstScene() => Load(0);

        public static List<GameObject> Roots() => Engine.objects.Where(g => g.transform.parent == null && !g.IsPrefab && !g.destroyed).ToList();

        internal static void RequestLoad(int index) => pendingScene = index;
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static int ActiveScene => activeScene;
        internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : null;

        static void Load(int index)
        {
            foreach (var g in Engine.objects.Where(g => g.transform.parent == null && !g.keep && !g.prefab).ToList()) Engine.DestroyNow(g);
            activeScene = index;
            int first = Engine.objects.Count;
            Engine.deferAwake = true;
            try { scenes[index].build(); }
            finally { Engine.deferAwake = false; }
            foreach (var g in Engine.objects.Skip(first).Where(g => g.transform.parent == null && g.activeInHierarchy && !g.prefab).ToList())
                Engine.Propagate(g, true);
        }

        public static void SetPointer(Vector2 position, bool pressed)
        {
            Input.pointer = new Vector3(position.x, position.y, 0f);
            Input.nextPressed = pressed;
        }

        public static void PressKey(KeyCode key) => Input.nextKeys.Add(key);

        public static void Schedule(float delaySeconds, Action action) => Engine.scheduled.Add((Engine.time + delaySeconds - 1e-6, action));

        public static void Step()
        {
            Engine.frame++;
            Engine.time = Engine.frame / 60.0;
            Input.wasPressed = Input.pressed;
            Input.pressed = Input.nextPressed;
            Input.keys.Clear();
            Input.keys.UnionWith(Input.nextKeys);
            Input.nextKeys.Clear();

            var snapshot = Engine.behaviours.ToList();
            foreach (var mb in snapshot)
                if (Engine.Runs(mb) && !mb.started) { mb.started = true; Engine.Call(mb, "Start"); }
            foreach (var g in Engine.objects.Where(g => g.activeInHierarchy && !g.IsPrefab).ToList())
                foreach (var c in g.components.ToList()) c.EngineUpdate(Engine.DeltaTime);
            foreach (var mb in snapshot)
                if (Engine.Runs(mb) && mb.started) Engine.Call(mb, "Update");

            foreach (var c in Engine.coroutines.ToList())
                if (!c.done && !c.endOfFrame && c.frame < Engine.frame && Engine.time >= c.resumeAt && (c.waitFor == null || c.waitFor.done))
                    Engine.Advance(c);
            foreach (var s in Engine.scheduled.Where(s => s.at <= Engine.time).ToList())
            {
                Engine.scheduled.Remove(s);
                s.action();
            }
            foreach (var c in Engine.coroutines.Where(c => c.endOfFrame && !c.done).ToList())
            {
                c.endOfFrame = false;
                Engine.Advance(c);
            }
            Engine.coroutines.RemoveAll(c => c.done);

            while (Engine.destroyQueue.Count > 0)
            {
                var o = Engine.destroyQueue[0];
                Engine.destroyQueue.RemoveAt(0);
                Engine.DestroyNow(o);
            }
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                Load(index);
            }
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// An unknown name gives index −1, which Step never loads, so nothing happens and nothing
        /// is printed, unlike Unity, which logs an error.
        /// </summary>
        public static void LoadScene(string sceneName) => Host.RequestLoad(Host.SceneIndex(sceneName));
        /// <summary>
        /// The mode is ignored: an Additive load still destroys every root object not kept, as a
        /// Single load does.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Host.RequestLoad(sceneBuildIndex);
        /// <summary>
        /// Before the first load, this reports build index −1 and a null name.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { buildIndex = Host.ActiveScene, name = Host.SceneName(Host.ActiveScene) };
    }
}
