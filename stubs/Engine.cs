// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour,
// Transform) and its frame loop. Not Unity: a plain host that runs the game's scripts here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(Alive(a), Alive(b));
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        static Object Alive(Object o)
        {
            return (o is null || o.destroyed) ? null : o;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject is copied in this stub: a component passed in gives null to Clone,
            // whereas Unity copies the component's object and returns the copied component.
            GameObject copy = Host.Clone(original as GameObject);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Host.Activate(copy);
            return copy as T;
        }

        /// <summary>
        /// Destroying calls neither OnDisable nor OnDestroy in this stub, though Unity calls them
        /// on each script before removal.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is not null) Host.destroyQueue.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            Host.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component).gameObject;
            go.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        public Transform transform;
        /// <summary>
        /// activeSelf is a writable field here, so setting it directly skips activation; in Unity
        /// it is read-only and changes only through SetActive.
        /// </summary>
        public bool activeSelf = true;
        public int layer;
        public string tag = "Untagged";
        internal bool keptOnLoad;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
            if (Host.building) Host.built.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Deactivating calls no OnDisable in this stub, unlike Unity; only a change to active
        /// wakes components.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Host.Activate(this);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that was never defined gives null here, whereas Unity throws.
            return Host.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Host.Attach(component, this);
            if (activeInHierarchy && !Host.building) component.Activated();
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>
        /// Here messages also reach scripts on inactive objects, which Unity does not send to, and
        /// a missing receiver goes to Debug.Log where Unity logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                received |= Host.Call(b, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.Log("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }

        // Called when the object becomes active: Awake and OnEnable for scripts, playOnAwake for sounds.
        internal virtual void Activated() { }

        internal Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal override void Activated()
        {
            if (!awoken)
            {
                awoken = true;
                Host.Call(this, "Awake", null);
            }
            if (enabled) Host.Call(this, "OnEnable", null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = this };
            Host.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, time = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke()
        {
            Host.invokes.RemoveAll(i => i.owner == (object)this);
        }
    }

    public class YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone;
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitFor;
        internal float until;
        internal bool done;

        internal bool Ready(bool endOfFrame)
        {
            if (endOfFrame) return waitFor is WaitForEndOfFrame;
            if (waitFor is WaitForSeconds) return Time.time >= until;
            if (waitFor is AsyncOperation op) return op.isDone;
            if (waitFor is Coroutine inner) return inner.done;
            // Any other yielded value, such as a number, never resumes here, whereas Unity waits
            // one frame; and a yield null from a coroutine started in Update resumes in the same
            // frame, not the next one as in Unity.
            return waitFor == null;
        }

        internal void Step()
        {
            // Only destruction stops a coroutine here; Unity also stops an object's coroutines
            // when it is deactivated.
            if (owner.destroyed || !routine.MoveNext())
            {
                done = true;
                return;
            }
            waitFor = routine.Current;
            if (waitFor is WaitForSeconds w) until = Time.time + w.seconds;
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            if (parentTransform is not null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent is not null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            // Scale plays no part in position here, while Unity scales localPosition by the
            // parent's scale before rotating it.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public int childCount { get { return children.Count; } }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public Transform Find(string n)
        {
            // Only a direct child's name matches here; Unity's Find also takes a path with
            // slashes.
            return children.FirstOrDefault(c => c.name == n);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// The host's side of the stand-in, for the start and the tests: scenes, frames, input,
    /// contacts and a reset of the whole engine.
    /// </summary>
    public static class Host
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static bool building;
        internal static List<GameObject> built = new List<GameObject>();
        static List<(string name, Action build)> scenes = new List<(string, Action)>();
        static List<(int index, AsyncOperation op)> pendingLoads = new List<(int, AsyncOperation)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static List<Touch> touches = new List<Touch>();
        public static Vector3 mousePosition;
        public static bool quit;
        internal static double time;
        internal static int loadedLevel;

        /// <summary>Clears every object, scene, input and setting; PlayerPrefs go to the given file.</summary>
        public static void Reset(string prefsPath = "PlayerPrefs.txt")
        {
            foreach (GameObject g in objects.ToArray()) DestroyNow(g);
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            pendingLoads.Clear();
            keys.Clear();
            lastKeys.Clear();
            axes.Clear();
            touches.Clear();
            mousePosition = Vector3.zero;
            quit = false;
            time = 0;
            loadedLevel = 0;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.systemLanguage = SystemLanguage.English;
            VR.VRSettings.enabled = false;
            VR.InputTracking.rotations.Clear();
            Purchasing.UnityPurchasing.paidByTest = false;
            GUI.boxes.Clear();
            PlayerPrefs.Open(prefsPath);
        }

        /// <summary>The object of that name, an active one first.</summary>
        public static GameObject Find(string name)
        {
            return objects.Where(g => g.name == name).OrderBy(g => !g.activeInHierarchy).FirstOrDefault();
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes.Add((name, build));
        }

        internal static int SceneIndex(string name)
        {
            return scenes.FindIndex(s => s.name == name);
        }

        internal static AsyncOperation RequestLoad(int index)
        {
            AsyncOperation op = new AsyncOperation();
            pendingLoads.Add((index, op));
            return op;
        }

        /// <summary>Opens a registered scene now, as the first scene: the builder runs, then Awake.</summary>
        public static void LoadScene(string name)
        {
            LoadScene(SceneIndex(name), false);
        }

        /// <summary>Roots not kept on load go, the builder runs, Awake follows, then OnLevelWasLoaded after a game's load.</summary>
        static void LoadScene(int index, bool byGame)
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray()) DestroyNow(g);
            building = true;
            built.Clear();
            scenes[index].build();
            building = false;
            loadedLevel = index;
            foreach (GameObject g in built.Where(g => g.transform.parent == null).ToArray()) Activate(g);
            if (!byGame) return;
            foreach (MonoBehaviour b in Behaviours()) Call(b, "OnLevelWasLoaded", index);
        }

        /// <summary>Holds the keys for one frame, then releases them.</summary>
        public static void Press(params KeyCode[] pressed)
        {
            keys.UnionWith(pressed);
            Frame();
            keys.ExceptWith(pressed);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds * 60f) && !quit; i++) Frame();
        }

        /// <summary>A physics contact: OnTriggerEnter when either collider is a trigger, else OnCollisionEnter, to both.</summary>
        public static void Contact(GameObject a, GameObject b)
        {
            Collider ca = a.GetComponent<Collider>();
            Collider cb = b.GetComponent<Collider>();
            if (ca.isTrigger || cb.isTrigger)
            {
                a.SendMessage("OnTriggerEnter", cb, SendMessageOptions.DontRequireReceiver);
                b.SendMessage("OnTriggerEnter", ca, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                a.SendMessage("OnCollisionEnter", new Collision { collider = cb }, SendMessageOptions.DontRequireReceiver);
                b.SendMessage("OnCollisionEnter", new Collision { collider = ca }, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static void Frame()
        {
            time += Time.deltaTime;
            foreach ((int index, AsyncOperation op) in pendingLoads.ToArray())
            {
                pendingLoads.RemoveAt(0);
                LoadScene(index, true);
                op.isDone = true;
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started).ToArray())
            {
                b.started = true;
                Call(b, "Start", null);
            }
            Each("Update");
            foreach (Invocation i in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                if (i.repeat > 0f) i.time += i.repeat;
                else invokes.Remove(i);
                if (i.owner.destroyed) invokes.Remove(i);
                else Call(i.owner, i.method, null);
            }
            StepCoroutines(false);
            Each("LateUpdate");
            Each("OnGUI");
            StepCoroutines(true);
            foreach (var d in destroyQueue.Where(d => d.time <= Time.time).ToArray())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            lastKeys = new HashSet<KeyCode>(keys);
        }

        static void Each(string method)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToArray())
            {
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, method, null);
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready(endOfFrame)) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => b.enabled && b.awoken).ToArray();
        }

        /// <summary>Calls a script's own method by name, with or without its one argument.</summary>
        internal static bool Call(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m;
            if (!methods.TryGetValue((b.GetType(), name), out m))
            {
                m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == name);
                methods[(b.GetType(), name)] = m;
            }
            if (m == null) return false;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
            return true;
        }

        internal static void Attach(Component c, GameObject go)
        {
            c.gameObject = go;
            go.components.Add(c);
        }

        /// <summary>Awake (once) and OnEnable for every component of an object that is now active.</summary>
        internal static void Activate(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) c.Activated();
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            obj.destroyed = true;
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject go = (GameObject)obj;
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component part in go.components) part.destroyed = true;
            go.transform.SetParent(null, false);
            objects.Remove(go);
        }

        /// <summary>A deep copy of an object and its children, references inside it pointing at the copies.</summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = building;
            building = false;
            GameObject copy = CloneTree(original, null, map);
            building = wasBuilding;
            if (building) built.Add(copy);
            copy.name = original.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(c, Remap(f.GetValue(c), map));
                    }
                }
            }
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            object mapped;
            return value != null && map.TryGetValue(value, out mapped) ? mapped : value;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(original.name) { activeSelf = original.activeSelf, layer = original.layer, tag = original.tag };
            go.transform.SetParent(parent, false);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, private and unserialized ones too, whereas
                // Unity's Instantiate copies only serialized fields.
                Component copy = c.Copy();
                if (copy is MonoBehaviour b) b.awoken = b.started = false;
                Attach(copy, go);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }
    }
}
