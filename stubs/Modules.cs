// Stand-in for Unity's modules that the scripts call: time, input, application, PlayerPrefs,
// scene loading, a plain physics with no simulation, and plain rendering, sound and UI that
// print what they would show or play. Not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Escape, R, Alpha0, Alpha9, LeftShift, Mouse0, JoystickButton1,
        Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
        Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
        Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14,
        Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, OSXEditor, LinuxEditor, LinuxPlayer, Android, IPhonePlayer }

    public enum SystemLanguage { English, Russian }

    public static class Time
    {
        /// <summary>
        /// Fixed at one sixtieth of a second, while Unity reports the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get { return (float)Host.time; } }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        public static int touchCount { get { return Host.touches.Count; } }
        public static Vector3 mousePosition { get { return Host.mousePosition; } }

        public static bool GetKey(KeyCode key) { return Host.keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Host.keys.Contains(key) && !Host.lastKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !Host.keys.Contains(key) && Host.lastKeys.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static Touch GetTouch(int index) { return Host.touches[index]; }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis the host has not set gives 0 here. Unity throws an ArgumentException for an
            // axis that is not set up.
            return Host.axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are writable fixed fields here, while Unity has read-only properties that report
        /// the real window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Application
    {
        /// <summary>
        /// A writable field fixed to LinuxPlayer, while Unity reports the platform that is actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        public static bool isEditor
        {
            get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; }
        }

        public static int loadedLevel { get { return Host.loadedLevel; } }

        public static void LoadLevel(int index)
        {
            Host.RequestLoad(index);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.quit = true;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static int graphicsMemorySize { get { return 0; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message ?? "Null");
        }
    }

    /// <summary>Kept in a plain file of "key TAB value" lines, in the working folder unless the host names another.</summary>
    public static class PlayerPrefs
    {
        static string path = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        internal static void Open(string file)
        {
            path = file;
            values = null;
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(path)
                        ? File.ReadAllLines(path).Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(path, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    // Physics, with no simulation: bodies keep what the scripts and the host set.
    public enum ForceMode { VelocityChange }

    public enum ConfigurableJointMotion { Locked, Limited, Free }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public float drag;
        public Vector3 velocity;

        /// <summary>The only mode that the scripts use: a change of velocity.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity = velocity + force;
        }
    }

    public class ConstantForce : Behaviour { }

    /// <summary>A sphere collider.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class Collision
    {
        public Collider collider;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
    }

    public class CharacterJoint : Joint { }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion, yMotion, zMotion;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest active collider whose sphere the ray enters within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // The center is rotated but not scaled, and the radius ignores scale. A Unity
                // SphereCollider scales both.
                Vector3 toCenter = c.transform.position + c.transform.rotation * c.center - origin;
                float along = Vector3.Dot(toCenter, d);
                float offSquared = toCenter.sqrMagnitude - along * along;
                if (offSquared > c.radius * c.radius) continue;
                float distance = along - Mathf.Sqrt(c.radius * c.radius - offSquared);
                if (distance < 0f || distance > maxDistance) continue;
                maxDistance = distance;
                hitInfo = new RaycastHit { collider = c };
            }
            return hitInfo.collider != null;
        }
    }

    public static class LayerMask
    {
        static Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };

        /// <summary>Built-in layers by name; a project layer gets the next free index from 8 when first named.</summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            // An unknown name is registered as a new layer here, while Unity returns -1 for an
            // undefined layer name.
            if (!layers.TryGetValue(layerName, out layer)) layers[layerName] = layer = 8 + layers.Count - 5;
            return layer;
        }
    }

    // Rendering, sound and UI: plain holders that print what would be seen or heard.
    public class Texture : Object { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((position.x * 2f / Screen.width - 1f) * tan * Screen.width / Screen.height, (position.y * 2f / Screen.height - 1f) * tan, 1f);
            // The ray starts at the camera's position, while Unity starts it on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Animation : Behaviour
    {
        public void Play(string animation)
        {
            Debug.Log("[animation] " + name + ": " + animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            // The fade length is ignored and the clip switches at once, while Unity blends over
            // fadeLength seconds.
            Play(animation);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        /// <summary>
        /// This stub never clears the flag, while Unity's read-only isPlaying turns false when the
        /// clip ends.
        /// </summary>
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Debug.Log("[sound] " + (clip == null ? name : clip.name));
        }

        internal override void Activated()
        {
            if (playOnAwake && enabled && clip != null) Play();
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public static class Resources
    {
        /// <summary>No art ships with the game: every asset loads as a blank placeholder of its name.</summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            // Unity returns null when no asset exists at the path, but here a new object always
            // comes back.
            return new T { name = path };
        }
    }

    public static class GUI
    {
        internal static Dictionary<Rect, string> boxes = new Dictionary<Rect, string>();

        /// <summary>True in the frame that the left button goes down inside the rect (GUI space: y from the top).</summary>
        public static bool Button(Rect position, string text)
        {
            // Unity's GUI.Button reports the click when the button is released over the rect, but
            // this stub reports it on the press.
            return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }

        public static void Box(Rect position, string text)
        {
            string shown;
            if (!boxes.TryGetValue(position, out shown) || shown != text) Debug.Log("[gui] " + text);
            boxes[position] = text;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>The scene registered by the host under that name loads at the start of the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Host.RequestLoad(Host.SceneIndex(sceneName));
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction listeners;

        public void AddListener(UnityAction call) { listeners += call; }
        public void Invoke() { listeners?.Invoke(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    // Only named by a using directive of the scripts; a namespace needs a type to exist.
    public class EventSystem : Behaviour { }
}
