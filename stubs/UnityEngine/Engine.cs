// Stand-in for Unity's player loop: the scene registry and loading, the object lifecycle in
// Unity's order, coroutines, destruction at the end of the frame, cloning for Instantiate, the
// frame loop (stepped by tests, real time for the start command) and the program's output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public const int DontDestroyScene = -1;
        public const float FrameDelta = 1f / 60f;

        static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static readonly object s_OutputLock = new object();
        static int s_BuildingScene = int.MinValue;
        static bool s_BuildingAsset;
        static int s_PendingScene = -1;
        static AsyncOperation s_PendingOperation;
        static bool s_QuitRequested;

        internal static int s_CurrentScene = -1;
        internal static int s_Frame;
        internal static float s_Time, s_UnscaledTime, s_TimeScale = 1f;

        /// <summary>Each line the program shows; standard output unless a test takes it.</summary>
        public static Action<string> Output = line => { Console.Out.WriteLine(line); Console.Out.Flush(); };
        /// <summary>Runs once per frame after the scripts' Update (tweens and device stand-ins).</summary>
        public static event Action FrameUpdate;
        /// <summary>Runs at the end of each frame, after the text lines (device stand-ins).</summary>
        /// <summary>Runs when a run starts, before its first scene loads (device stand-ins).</summary>
        public static event Action RunStarted;
        /// <summary>Runs when a run ends; the host decides what follows (exit, or a test's next run).</summary>
        public static event Action RunEnded;
        public static bool Running { get; private set; }

        public static void Print(string line)
        {
            lock (s_OutputLock) Output(line);
        }

        // ---------------------------------------------------------------- scenes and assets

        /// <summary>Registers a scene under the next build index; build makes its objects.</summary>
        public static void RegisterScene(string name, Action build) => s_Scenes.Add(new KeyValuePair<string, Action>(name, build));

        public static int SceneIndex(string name) => s_Scenes.FindIndex(s => s.Key == name);
        public static string SceneName(int index) => index >= 0 && index < s_Scenes.Count ? s_Scenes[index].Key : "";

        /// <summary>Builds an asset (a prefab): its objects are never awake and belong to no scene.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            bool was = s_BuildingAsset;
            s_BuildingAsset = true;
            try { return build(); }
            finally { s_BuildingAsset = was; }
        }

        internal static void RequestScene(int index, AsyncOperation op)
        {
            if (index < 0 || index >= s_Scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            s_PendingScene = index;
            s_PendingOperation = op;
        }

        static void LoadPendingScene()
        {
            int index = s_PendingScene;
            AsyncOperation op = s_PendingOperation;
            s_PendingScene = -1;
            s_PendingOperation = null;
            foreach (GameObject go in s_Objects.ToArray())
                if (go.m_Scene != DontDestroyScene && go.transform.parent == null) DestroyNow(go);
            s_CurrentScene = index;
            Print("[scene] " + s_Scenes[index].Key);
            int first = s_Objects.Count;
            s_BuildingScene = index;
            try { s_Scenes[index].Value(); }
            finally { s_BuildingScene = int.MinValue; }
            foreach (GameObject go in s_Objects.Skip(first).Where(g => g.transform.parent == null).ToArray())
                Activate(go);
            if (op != null) op.m_Done = true;
        }

        // ---------------------------------------------------------------- runs

        /// <summary>Starts a run at the given scene; it loads within the first frame.</summary>
        public static void Boot(int scene = 0)
        {
            Running = true;
            s_QuitRequested = false;
            s_Frame = 0;
            s_Time = s_UnscaledTime = 0f;
            s_TimeScale = 1f;
            Input.Reset();
            s_Shown.Clear();
            Guard(RunStarted);
            s_PendingScene = scene;
            LoadPendingScene();
        }

        /// <summary>Ends the run as an unload of everything: OnDisable and OnDestroy run, OnApplicationQuit does not (tests).</summary>
        public static void End()
        {
            foreach (GameObject go in s_Objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            Kill();
        }

        /// <summary>Ends the run as Android ends an app: every object goes, no callbacks run.</summary>
        public static void Kill()
        {
            foreach (GameObject go in s_Objects.ToArray()) MarkDestroyed(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_PendingScene = -1;
            EndRun();
        }

        static void EndRun()
        {
            if (!Running) return;
            Running = false;
            RunEnded?.Invoke();
        }

        internal static void RequestQuit() => s_QuitRequested = true;

        /// <summary>Steps whole frames with the fixed delta and no sleeping (tests).</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && Running; i++) Frame();
        }

        /// <summary>Steps frames until the given game time has passed (tests).</summary>

        /// <summary>Runs frames in real time at 60 a second until the run ends.</summary>
        public static void RunRealtime()
        {
            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            while (Running)
            {
                Frame();
                next += FrameDelta * 1000.0;
                double wait = next - clock.Elapsed.TotalMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
                else if (wait < -250) next = clock.Elapsed.TotalMilliseconds;
            }
        }

        static void Frame()
        {
            s_Frame++;
            s_UnscaledTime += FrameDelta;
            s_Time += FrameDelta * s_TimeScale;
            ConsoleInput.Apply();
            Input.BeginFrame();

            // The fixed step runs exactly once per frame here, so FixedUpdate, triggers and
            // WaitForFixedUpdate share the frame's delta. Unity runs the fixed step zero or more
            // times per frame to keep its own fixed timestep.
            ForEachScript("FixedUpdate");
            Physics.DetectTriggers();
            ResumeCoroutines(Coroutine.Kind.Fixed);

            // Start runs after the fixed step here, so a script that is new this frame gets its
            // first FixedUpdate a frame later. In Unity, Start comes before that frame's
            // FixedUpdate.
            foreach (MonoBehaviour mb in Scripts().ToArray())
            {
                if (mb.m_Started || !mb.m_OnEnabled || mb.m_Destroyed) continue;
                mb.m_Started = true;
                object result = Call(mb, "Start");
                if (result is IEnumerator routine) StartCoroutine(mb, routine, null);
            }
            ForEachScript("Update");
            ResumeCoroutines(Coroutine.Kind.Frame);
            Guard(FrameUpdate);
            ForEachScript("LateUpdate");
            ProcessDestroys();
            // OnGUI gets the frame's key events and then one Repaint, with no Layout event before
            // each and no mouse events. Unity sends a Layout event ahead of every event and
            // delivers mouse events to OnGUI too.
            foreach (Event e in Input.KeyEvents().Concat(new[] { new Event(EventType.Repaint, KeyCode.None) }))
            {
                Event.current = e;
                ForEachScript("OnGUI");
            }
            ResumeCoroutines(Coroutine.Kind.EndOfFrame);
            ShowTexts();
            if (s_PendingScene >= 0) LoadPendingScene();
            if (s_QuitRequested) Quit();
        }

        static void Guard(Action hooks)
        {
            if (hooks == null) return;
            foreach (Action a in hooks.GetInvocationList().Cast<Action>())
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Quit()
        {
            foreach (MonoBehaviour mb in Scripts().ToArray()) if (mb.m_Awoken) Call(mb, "OnApplicationQuit");
            foreach (GameObject go in s_Objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            EndRun();
        }

        // ---------------------------------------------------------------- objects

        internal static void Register(GameObject go)
        {
            if (s_BuildingAsset) { go.m_IsAsset = true; return; }
            go.m_Scene = s_BuildingScene != int.MinValue ? s_BuildingScene : s_CurrentScene;
            s_Objects.Add(go);
        }

        static bool Building => s_BuildingScene != int.MinValue;

        public static IEnumerable<GameObject> LiveObjects() => s_Objects.Where(g => !g.m_Destroyed).ToArray();

        internal static IEnumerable<Component> LiveComponents(Type type, bool includeInactive) =>
            LiveObjects().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.m_Components).Where(c => !c.m_Destroyed && type.IsInstanceOfType(c));

        static IEnumerable<MonoBehaviour> Scripts() =>
            s_Objects.SelectMany(g => g.m_Components).OfType<MonoBehaviour>().Where(m => !m.m_Destroyed);

        /// <summary>The path of names from the root, separated by '/'.</summary>
        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        internal static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            string[] parts = path.Split('/');
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (rooted && go.transform.parent != null) continue;
                if (parts.Length == 1) { if (go.name == path) return go; continue; }
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 1; i >= 0 && match; i--, t = t?.parent)
                    match = t != null && t.name == parts[i];
                if (match && (!rooted || t == null)) return go;
            }
            return null;
        }

        internal static Transform TransformOf(Object o) => o is GameObject g ? g.transform : ((Component)o).transform;

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : (target as Component)?.gameObject;
            if (go == null || go.m_IsAsset) return;
            foreach (GameObject member in Hierarchy(go.transform.root.gameObject)) member.m_Scene = DontDestroyScene;
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.m_Children.ToArray())
                foreach (GameObject g in Hierarchy(child.gameObject)) yield return g;
        }

        // ---------------------------------------------------------------- lifecycle

        static bool Live(GameObject go) => !go.m_IsAsset && !go.m_Destroyed && !Building;

        internal static void ComponentAdded(Component c)
        {
            foreach (RequireComponent rc in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                if (c.gameObject.GetComponent(rc.m_Type0) == null) c.gameObject.AddComponent(rc.m_Type0);
            if (c is MonoBehaviour mb && Live(c.gameObject) && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            StopCoroutines(mb, c => true);
            if (!mb.m_OnEnabled) return;
            mb.m_OnEnabled = false;
            Call(mb, "OnDisable");
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Behaviour b in go.m_Components.OfType<Behaviour>().ToArray())
            {
                if (b.m_Destroyed || !go.activeInHierarchy) continue;
                if (b is MonoBehaviour mb) Wake(mb);
                else b.Activated();
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToArray()) Sleep(mb);
            foreach (Transform child in go.transform.m_Children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_ActiveSelf == value) return;
            bool was = go.activeInHierarchy;
            go.m_ActiveSelf = value;
            if (!Live(go)) return;
            if (!was && go.activeInHierarchy) Activate(go);
            else if (was && !go.activeInHierarchy) Deactivate(go);
        }

        internal static void ParentChanged(GameObject go, bool wasActive)
        {
            if (!Live(go)) return;
            if (!wasActive && go.activeInHierarchy) Activate(go);
            else if (wasActive && !go.activeInHierarchy) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !Live(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Wake(mb);
            else if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
        }

        /// <summary>As Unity's behaviour lists: a script enabled during a pass gets it from the next pass on.</summary>
        static void ForEachScript(string method)
        {
            foreach (MonoBehaviour mb in Scripts().Where(m => m.m_Started && m.m_OnEnabled).ToArray())
                if (mb.m_OnEnabled && !mb.m_Destroyed) Call(mb, method);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out MethodInfo m)) return m;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                s_Methods[key] = m;
                return m;
            }
        }

        /// <summary>Calls a message method if the script has it; an exception is logged and the frame goes on.</summary>
        internal static object Call(MonoBehaviour mb, string method, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), method);
            if (m == null) return null;
            try
            {
                object[] a = m.GetParameters().Length == 0 ? null : args;
                return m.Invoke(mb, a);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // ---------------------------------------------------------------- destruction

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, s_Time + t));
        }

        static void ProcessDestroys()
        {
            var due = s_Destroys.Where(d => d.Value <= s_Time + 1e-6f).ToArray();
            foreach (var d in due) s_Destroys.Remove(d);
            foreach (var d in due) DestroyNow(d.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                GameObject[] all = Hierarchy(go).ToArray();
                bool live = !go.m_IsAsset;
                foreach (GameObject g in all)
                    foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (!live) break;
                        Sleep(mb);
                        if (mb.m_Awoken) Call(mb, "OnDestroy");
                    }
                go.transform.parent?.m_Children.Remove(go.transform);
                foreach (GameObject g in all) MarkDestroyed(g);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && !c.gameObject.m_IsAsset)
                {
                    Sleep(mb);
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                }
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            foreach (Component c in g.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            }
            g.m_Destroyed = true;
            s_Objects.Remove(g);
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform;
            t.m_LocalPosition = source.transform.position;
            t.m_LocalRotation = source.transform.rotation;
            t.m_LocalScale = source.transform.localScale;
            // With a parent, the copy keeps the original's world position, rotation and scale.
            // Unity's Instantiate(original, parent) has instantiateInWorldSpace false and places
            // the copy relative to the parent instead.
            if (parent != null) t.SetParent(parent, true);
            if (Live(copy) && copy.activeInHierarchy) Activate(copy);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.m_LocalPosition = source.transform.m_LocalPosition;
            copy.transform.m_LocalRotation = source.transform.m_LocalRotation;
            copy.transform.m_LocalScale = source.transform.m_LocalScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(copy);
                copy.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.m_Children.ToArray())
            {
                if (child.m_Destroyed) continue;
                GameObject cc = CopyHierarchy(child.gameObject, map);
                cc.transform.AttachTo(copy.transform);
            }
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            // A list of lists, a list of arrays or an array of lists passes these checks and is
            // copied by Clone. Unity's serializer skips such nested collections, so they would not
            // survive an Instantiate there.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t) && !t.IsGenericType;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in list) n.Add(CopyValue(e, map));
                return n;
            }
            object copy = t.IsValueType ? v : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
            CopyFields(v, copy, map);
            return copy;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.Owner == (object)owner && which(c)).ToArray())
            {
                c.Done = true;
                s_Coroutines.Remove(c);
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                if (c.Stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.Done) return;
                if (!moved) { c.Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.Stack.Push(nested); continue; }
                c.WaitFor(y);
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.Done = true;
            s_Coroutines.Remove(c);
        }

        static void ResumeCoroutines(Coroutine.Kind phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.Done && c.Ready(phase)) Advance(c);
        }

        // ---------------------------------------------------------------- output

        /// <summary>What each text component last showed.</summary>
        static readonly Dictionary<Component, string> s_Shown = new Dictionary<Component, string>();

        static void ShowTexts()
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (!(c is IShownText t) || c.m_Destroyed) continue;
                    string text = t.ShownText ?? "";
                    if (s_Shown.TryGetValue(c, out string last) ? last == text : text.Length == 0) continue;
                    s_Shown[c] = text;
                    Print("[text] " + PathOf(go) + " = " + text.Replace("\r", "").Replace("\n", "\\n"));
                }
            }
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Renderer r in go.m_Components.OfType<Renderer>())
                {
                    if (r.m_Destroyed || !r.enabled || r.sharedMaterial == null) continue;
                    string name = r.sharedMaterial.mainTexture == null ? "" : r.sharedMaterial.mainTexture.name;
                    if (s_Shown.TryGetValue(r, out string last) && last != name) Print("[texture] " + PathOf(go) + " = " + name);
                    s_Shown[r] = name;
                }
            }
            foreach (Component gone in s_Shown.Keys.Where(k => k.m_Destroyed).ToArray()) s_Shown.Remove(gone);
        }
    }

    /// <summary>A component whose text the program shows as a [text] line when it changes.</summary>
    public interface IShownText
    {
        string ShownText { get; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone => m_Done;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Kind { Frame, Fixed, EndOfFrame }

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        Kind m_Phase;
        int m_Frame;
        float m_Until = float.NegativeInfinity;
        object m_Other;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            Owner = owner;
            Root = root;
            MethodName = methodName;
            Stack.Push(root);
        }

        internal void WaitFor(object y)
        {
            m_Frame = Engine.s_Frame;
            m_Phase = Kind.Frame;
            m_Until = float.NegativeInfinity;
            m_Other = null;
            if (y is WaitForSeconds s) m_Until = Engine.s_Time + s.m_Seconds;
            else if (y is WaitForEndOfFrame) m_Phase = Kind.EndOfFrame;
            else if (y is WaitForFixedUpdate) m_Phase = Kind.Fixed;
            else if (y is Coroutine || y is AsyncOperation || y is WWW) m_Other = y;
        }

        internal bool Ready(Kind phase)
        {
            if (phase != m_Phase) return false;
            if (phase != Kind.EndOfFrame && Engine.s_Frame <= m_Frame) return false;
            if (Engine.s_Time + 1e-6f < m_Until) return false;
            switch (m_Other)
            {
                case Coroutine c: return c.Done;
                case AsyncOperation op: return op.isDone;
                case WWW w: return w.isDone;
            }
            return true;
        }
    }
}
